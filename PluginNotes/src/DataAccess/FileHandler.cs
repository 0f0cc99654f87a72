/*
 * Saves and loads the notes as XML, where each Note becomes a Note element holding a Titre element
 * and then a Contenu element, all under a BlocNotes root. WriteFileXMLNotes rewrites every note on
 * each call, and ReadFileXMLNotes builds a new collection from the same file. Both methods build
 * the path in the same way from the user settings folder and FILENOTES, so they must also agree on
 * the element names and on the order of children.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;
using PluginNotes.Model;


namespace PluginNotes.DataAccess
{
    /// <summary>
    /// Persists the notes list to one XML file in the user's settings folder and reads it back.
    /// Failures are wrapped in TallaVoException and never rethrown, so callers cannot tell
    /// whether a write or read succeeded.
    /// </summary>
    public class FileHandler
    {
        public static String FILEERREURS = "ErreursNotes";
        /// <summary>
        /// File name stem shared by both methods; changing it points them at a different file and
        /// leaves notes saved under the old name unread.
        /// </summary>
        public static String FILENOTES = "Notes";

        //Séparateur pour les données encodées
        public static Char CARACTERESEPARATEUR = '[';
        



        #region Notes

        /// <summary>
        /// Replaces the whole file content with the given collection; a null collection writes
        /// nothing and leaves the file as it was.
        /// </summary>
        public void WriteFileXMLNotes(ObservableCollection<Note> blocNotes)
        {
            if (blocNotes != null)
            {
                String path = ITallaVo.Services.FilesManager.GetPathUserParametres() + FILENOTES + ITallaVo.Services.FilesManager.XML_CODE;

                try
                {

                    String nameRootElt = "BlocNotes";
                    // CreateXmlFile gets the folder, the path and the root name before the file is
                    // loaded. SelectSingleNode then needs a root element named BlocNotes;
                    // otherwise node is null and the resulting exception ends in the catch.
                    ITallaVo.Model.ServiceProvider.GetService<ITallaVo.Services.Interfaces.IFileXmlHandlerService>().CreateXmlFile(ITallaVo.Services.FilesManager.GetPathUserParametres(), path, nameRootElt);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    XmlNode node = doc.SelectSingleNode(nameRootElt);

                    if (node.ChildNodes.Count > 0)
                    {
                        // Clearing the root first makes the saved file mirror the collection;
                        // without it each save would append another copy of every note. RemoveAll
                        // also drops any attributes on the root.
                        node.RemoveAll();
                    }
                    foreach (Note note in blocNotes)
                    {
                        XmlElement elementTitre = doc.CreateElement("Titre");
                        XmlElement elementContenu = doc.CreateElement("Contenu");

                        elementTitre.InnerText = note.Titre;
                        elementContenu.InnerText = note.Contenu;
                       

                        // Titre must stay the first child and Contenu the second, because
                        // ReadFileXMLNotes reads the children by position, not by name.
                        XmlElement newNote = doc.CreateElement("Note");
                        newNote.AppendChild(elementTitre);
                        newNote.AppendChild(elementContenu);

                        node.AppendChild(newNote);
                    }
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    ITallaVo.Model.Errors.TallaVoException err = new ITallaVo.Model.Errors.TallaVoException("NCG-001", ex.Message, "Une erreur est survenue lors de l'encodage des notes.", ITallaVo.Services.FilesManager.GetPathUser());
                }
            }
        }
        
         /// <summary>
         /// Returns a new collection on each call. It is empty when ExistsFile reports no file or
         /// when any exception occurs; otherwise it holds one Note per /BlocNotes/Note element, in
         /// document order.
         /// </summary>
         public ObservableCollection<Note> ReadFileXMLNotes()
        {
            try
            {
                String path = ITallaVo.Services.FilesManager.GetPathUserParametres() + FILENOTES + ITallaVo.Services.FilesManager.XML_CODE;

                ObservableCollection<Note> listNotes = new ObservableCollection<Note>();
                if (ITallaVo.Model.ServiceProvider.GetService<ITallaVo.Services.Interfaces.IFileXmlHandlerService>().ExistsFile(ITallaVo.Services.FilesManager.GetPathUserParametres(), path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    
                    //Pour chaque note 
                    foreach (XmlNode node in doc.SelectNodes("/BlocNotes/Note"))
                    {

                        // If a Note element has fewer than two child nodes, Item(1) is null and
                        // the exception sends control to the catch, which also drops the notes
                        // already read.
                        Note loadNote = new Note();             

                            //On récupère les infos concernant une note
                            loadNote.Titre = node.ChildNodes.Item(0).InnerText;
                            loadNote.Contenu= node.ChildNodes.Item(1).InnerText;
                         //Ajout de la note dans la liste des notes

                            listNotes.Add(loadNote);
                        
                    }
                }
                return listNotes;
            }
            catch (Exception ex)
            {
                // NCG-002 marks load failures, as NCG-001 marks write failures.
                ITallaVo.Model.Errors.TallaVoException err = new ITallaVo.Model.Errors.TallaVoException("NCG-002", ex.Message, "Une erreur est survenue lors du chargement des notes.", ITallaVo.Services.FilesManager.GetPathUser());

                return new ObservableCollection<Note>(); //on retourne une liste vide en cas d'erreur.
            }
        }
        #endregion
    }
}
