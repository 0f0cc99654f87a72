/*
 * Wraps the standard Windows file, folder and colour dialogs and the shell launcher behind
 * ILoadHandlerService. Each picker shows a modal dialog and returns a string: the chosen path, or
 * a fallback when nothing is chosen. The fallbacks are an empty string for folders, a default
 * profile image path for images, null for PDFs and a fixed colour code for colours.
 * CreateCodeCouleur turns colours into a "#AARRGGBB" hex string. OpenPDF hands a path to the
 * operating system and replaces any failure with a French message that contains the path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Drawing;
using System.Diagnostics;


namespace ServicesGeneraux.Model
{
    public class LoadHandlerService : Interfaces.ILoadHandlerService
    {
        public string ChoisirFolder()
        {
            string path = string.Empty;

            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            DialogResult result = folderBrowserDialog.ShowDialog();

            // Success is judged by SelectedPath alone: text that is not whitespace is returned,
            // otherwise the empty string set above.
            if (!string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
            {
                path = folderBrowserDialog.SelectedPath;
            }
            return path;
        }
        
        public string ChargerImage()
        {

            
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Ouvrir une image";
            dlg.DefaultExt = ".jpg"; // Default file extension
            // Filter entries are label|pattern pairs, and each extension is its own entry, so the
            // user browses one type at a time.
            dlg.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                return dlg.FileName;

            }
            else return AppDomain.CurrentDomain.BaseDirectory + @"Images\profil.png";
        }



        public string ChargerPDF()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Charger un PDF";
            dlg.DefaultExt = ".pdf"; // Default file extension
            dlg.Filter = "PDF Files (*.pdf)|*.pdf"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                return dlg.FileName;

            }
            else return null;
        }



        /// <summary>
        /// Ouvre une fenetre pour permettre de choisir une couleur. Retourne la couleur au format Html: "AARRGGBB" (Aplha, Red, Green, Blue)
        /// </summary>
        public string ChoisirCouleur()
        {
            ColorDialog dlg = new ColorDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return CreateCodeCouleur(dlg.Color);
            }
            else
            {
                // Cancelling yields this fixed fallback in the same #AARRGGBB form that
                // CreateCodeCouleur produces.
                return "#FFF5FEFF";
            }
        }


        public void OpenPDF(string path)
        {
            try
            {
                Process.Start(path);
            }
            catch (Exception)
            {
                // The caught exception is replaced, not wrapped, so callers see only this message
                // and the path that could not be opened.
                throw new Exception("Impossible d'ouvrir le PDF souhaité." +
                                    "\nVérifiez qu'il se trouve bien à cet emplacement:" +
                                    "\n" + path);
            }
        }

        private string CreateCodeCouleur(Color color)
        {
            // Each 0–255 channel is split into two hex digits: the high digit is value / 16 and
            // the low digit is value % 16, so R = 200 gives 12 and 8, which is "C8".
            int aDiv = color.A / 16;
            int rDiv = color.R / 16;
            int gDiv = color.G / 16;
            int bDiv = color.B / 16;

            int aMod = color.A % 16;
            int rMod = color.R % 16;
            int gMod = color.G % 16;
            int bMod = color.B % 16;

            // Digits are listed as alpha, red, green, then blue, with the high digit first, which
            // gives the #AARRGGBB layout.
            List<int> listChiffres = new List<int>();
            listChiffres.Add(aDiv);
            listChiffres.Add(aMod);
            listChiffres.Add(rDiv);
            listChiffres.Add(rMod);
            listChiffres.Add(gDiv);
            listChiffres.Add(gMod);
            listChiffres.Add(bDiv);
            listChiffres.Add(bMod);

            String valueChiffre = "";
            String code = "#";
            foreach (int chiffre in listChiffres)
            {

                valueChiffre = chiffre + "";
                // Digits 0–9 keep their decimal text and only 10–15 are mapped to A–F, so A=255,
                // R=128, G=0, B=10 produces "#FF80000A".
                switch (chiffre)
                {
                    case 10:
                        valueChiffre = ("A");
                        break;
                    case 11:
                        valueChiffre = ("B");
                        break;
                    case 12:
                        valueChiffre = ("C");
                        break;
                    case 13:
                        valueChiffre = ("D");
                        break;
                    case 14:
                        valueChiffre = ("E");
                        break;
                    case 15:
                        valueChiffre = ("F");
                        break;
                }
                code = code + valueChiffre;
            }
            return code;
        }
    }

}
