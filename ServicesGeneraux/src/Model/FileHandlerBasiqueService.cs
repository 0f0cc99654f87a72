using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;


namespace ServicesGeneraux.Model
{
    /// <summary>
    /// Helper for the application's folders and text settings files. Every file name passes through
    /// CheckFileName before use, and every path is joined by plain concatenation, so callers must
    /// pass a path ending in a separator.
    /// </summary>
    public class FileHandlerBasiqueService : Interfaces.IFileHandlerBasiqueService
    {

        public string GetPath()
        {
            //Renvoi le path où se trouve l'application exe
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// nameFolder is sanitised but never used; only path decides what is created. A Paramètres
        /// subfolder is always created inside the new folder.
        /// </summary>
        public void CreationDossier(string nameFolder, string path)
        {
            nameFolder = this.CheckFileName(nameFolder);

            // Si le dossier n'existe pas, alors création du dossier
            if (Directory.Exists(path))
            {
                // Calling this on an existing folder is an error, not a no-op, so callers must
                // check first or catch.
                throw new Exception("Le dossier existe déjà!\r\n" + path);
            }
            else
            {
                DirectoryInfo dossier = Directory.CreateDirectory(path);
                
                // Dossier éxécutant donc création d'un sous-dossier pour les paramètres du logiciel
                dossier = Directory.CreateDirectory(Path.Combine(path, "Paramètres"));
            }
        }

        /// <summary>
        /// Only path is checked and deleted; fileName is sanitised but has no effect. A missing
        /// file is silently ignored.
        /// </summary>
        public void DeleteFile(string fileName, string path)
        {
            fileName = this.CheckFileName(fileName);

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        
        
        /// <summary>
        ///Recherche dans le dossier dossier dossier.path le fichier nameFile et retourne un tableau string[] qui contient les lignes du fichier
        /// </summary>
        public string[] ReadParametresFile(string fileName, string path)
        {

            //Si le dossier existe
            if (Directory.Exists(path))
            {
                // The name is sanitised and ".txt" is added here, so callers pass the bare name.
                fileName = this.CheckFileName(fileName) + ".txt";

                //Recherche du fichier rapport non-signé
                string[] listFichiers = Directory.GetFiles(path, fileName);

                //S'il existe bien qu'1 seul fichier rapport non-signé
                if (listFichiers.Count() == 1)
                {
                    //On lit les infos du fichier rapport non-signé
                    string[] lignesFichierRead = File.ReadAllLines(listFichiers[0]);

                    // On vérifie que le fichier txt est bien un fichier de classe

                    if (lignesFichierRead[0] == "/!\\ Ne pas modifier le fichier: Toute modification peut le corrompre!")
                    {

                        //On retire les lignes d'avertissement pour modif dossier

                        IEnumerable<string> enumString = lignesFichierRead.Skip(1);
                        // Only the first line is dropped, and only when it matches the header text
                        // exactly. A file written without a header comes back whole.
                        lignesFichierRead = enumString.ToArray<string>();
                    }

                    // An empty file throws here, because line 0 is read without a length check.
                    return lignesFichierRead;
                }
            }
            // null, not an empty array, means the folder or the single matching file is missing.
            return null;
        }
        
        
        /// <summary>
        /// Unlike the text writers, this does not check that the folder exists, so a missing folder
        /// makes File.Create throw. An existing PDF is overwritten.
        /// </summary>
        public void WriteFilePDF(string fileName, string html, string path)
        {
            byte[] pdf;
            // The conversion runs before the name is checked, so a bad html string fails before
            // any file is touched.
            PdfManager.ConvertHTMLToPDF(html, out pdf);
            fileName = this.CheckFileName(fileName);
            using (FileStream fileStream = File.Create(path + fileName + ".pdf"))
            {
                fileStream.Write(pdf, 0, pdf.Length);
            }
        }
        
        /// <summary>
        /// Overwrites any existing file with the content alone. Files written this way are returned
        /// unchanged by ReadParametresFile. Nothing happens if the folder is missing.
        /// </summary>
        public void WriteInfosIntoFileWithNoHeader(string fileName, string contentToWrite, string path)
        {
            if (Directory.Exists(path))
            {
                //Création du fichier c
                fileName = this.CheckFileName(fileName);
                // The writer is not in a using block, so an exception while writing leaves the
                // file open until finalisation.
                StreamWriter file = new StreamWriter(path + fileName + ".txt", false);
                
                //Ecriture des informations dans le fichier c
                file.WriteLine(contentToWrite);

                file.Close();
            }
        }
        
        /// <summary>
        /// Overwrites the file with the header line followed by the content, which is the format
        /// ReadParametresFile strips.
        /// </summary>
        public void WriteInfosIntoFile(string fileName, string contentToWrite, string path)
        {
            if (Directory.Exists(path))
            {
                //Création du fichier c
                fileName = this.CheckFileName(fileName);
                contentToWrite = this.CreateHeaderFile() + contentToWrite;
                StreamWriter file = new StreamWriter(path + fileName + ".txt", false);
                
                //Ecriture des informations dans le fichier c
                file.WriteLine(contentToWrite);

                file.Close();
            }
        }

        /// <summary>
        /// Appends to the file. The header is added only when the file does not exist yet, so it
        /// stays the single first line.
        /// </summary>
        public void WriteInfosIntoFileMaJ(string fileName, string contentToWrite, string path)
        {
            if (Directory.Exists(path))
            {

                //Création du fichier c
                fileName = this.CheckFileName(fileName);

                string[] txtFiles = null;

                txtFiles = Directory.GetFiles(path, fileName + ".txt");
                if (txtFiles.Count() == 0)
                {
                    contentToWrite = this.CreateHeaderFile() + contentToWrite;
                }
                
                StreamWriter file = new StreamWriter(path + fileName + ".txt", true);

                //Ecriture des informations dans le fichier c
                file.WriteLine(contentToWrite);
                file.Close();
            }
        }



        /// <summary>
        /// Maps characters that Windows forbids in file names. For example "a/b:c" gives "a-b_c",
        /// and "x&lt;y" gives "xPlus-Petit-Que__y".
        /// </summary>
        private string CheckFileName(string fileNameBrut)
        {
            string fileName = fileNameBrut.Replace('/', '-');
            fileName = fileName.Replace(':', '_');
            fileName = fileName.Replace('\\', '_');
            fileName = fileName.Replace('*', '_');
            fileName = fileName.Replace('?', '_');
            fileName = fileName.Replace('"', '_');
            fileName = fileName.Replace('|', '_');
            if (fileName.Contains('<'))
            {
                // Only the first '<' gets the text inserted before it, but every '<' is replaced.
                // The same holds for '>' below.
                fileName = fileName.Insert(fileName.IndexOf('<'), "Plus-Petit-Que_");
                fileName = fileName.Replace('<', '_');
            }
            if (fileName.Contains('>'))
            {
                fileName = fileName.Insert(fileName.IndexOf('>'), "Plus-Grand-Que_");
                fileName = fileName.Replace('>', '_');
            }
            return fileName;
        }
        
        private string CreateHeaderFile()
        {
            // The text must stay identical to the literal in ReadParametresFile, or the header
            // will no longer be stripped when read.
            return "/!\\ Ne pas modifier le fichier: Toute modification peut le corrompre!" + "\r\n";
        }
    }
}
