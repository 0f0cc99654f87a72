/*
 * Drives the notes editor. It loads every note from the XML file at construction, exposes the
 * edited title and content for binding, and keeps ListeNotes and the file in step through the add,
 * modify and delete commands. Setting IndexToDelete copies the chosen note into the edit fields.
 * Each command then checks the fields, changes ListeNotes, rewrites the whole file with
 * FileHandler and calls InitGen to clear the selection and the fields. A "Pdf note" message
 * exports the fields currently being edited as a PDF.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ITallaVo.Model;
using ITallaVo.Services;
using PluginNotes.DataAccess;
using PluginNotes.Model;
using System.Collections.ObjectModel;
using PluginNotes.View;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;
using ServicesGeneraux.Model;

namespace PluginNotes.ViewModel
{
    //Majorité des fonctions implémentées ici.
    public class NotesManagerViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        //Données de la note
        private String titreNotes;
        private String contenu;

        // User info
        private User currentUser;

        private ICommand ajouter;
        private ICommand supprimer;
        private ICommand modifier;
        private ICommand reinitialiser;

        private ObservableCollection<Note> listeNotes; //Liste des Notes 
        /// <summary>
        /// Position of the chosen note in ListeNotes, used by both delete and modify; -1 means no
        /// note is chosen.
        /// </summary>
        private int indexToDelete;       //Index de l'élément de la liste des notes à supprimer

        /// <summary>
        /// InitGen runs before LoadNotes while ListeNotes is still null, which works only because
        /// setting IndexToDelete to -1 skips the list lookup. It also leaves the fields as empty
        /// strings, the value VerifierValeursEncodees tests for.
        /// </summary>
        public NotesManagerViewModel()
        {
            InitGen();

            this.Ajouter = new RelayCommand(AjouterNote);
            this.Supprimer = new RelayCommand(SupprimerNote);
            this.Modifier = new RelayCommand(ModifierNote);
            this.Reinitialiser = new RelayCommand(InitGen);

            LoadNotes(); //récupérer les notes
            RegisterMessenger();
        }

        #region Messenger

        private void RegisterMessenger()
        {

            // The token must match the one used by PluginNotes.PrintPdf exactly, or the export
            // never runs.
            Messenger.Default.Register<int>(this, "Pdf note", (int val) => PrintPdfNote());
        }

        /// <summary>
        /// Builds the page from the current TitreNotes and Contenu, not from a stored note. Line
        /// breaks in the content become &lt;br/&gt;, and the rest of the text goes in unchanged.
        /// The page ends with a line that gives the current time.
        /// </summary>
        private void PrintPdfNote()
        {
            
            //Entête de la page
 	           string htmlPage = HtmlBuilder.StartPageHtml("");
             
                //Titre
                string titre = HtmlBuilder.AddBaliseFont(TitreNotes, 4,string.Empty,string.Empty);
                // The font tag is innermost, then underline and bold, with the centre tag as the
                // outer wrapper.
                titre = HtmlBuilder.AddBaliseUnderlined(titre);
                titre = HtmlBuilder.AddBaliseBold(titre);
                titre = HtmlBuilder.AddBaliseCenter(titre);
                
                //Contenu
                string contenu = Contenu.Replace("\n", "<br/>");
                contenu = HtmlBuilder.AddBaliseParagraph(contenu);

                //Date de création
                string dateCreation = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + System.DateTime.Now);

                //Rassemblage des données
                string htmlArrangement = titre;
                htmlArrangement = HtmlBuilder.AddBaliseNewLine(htmlArrangement);
                htmlArrangement = htmlArrangement + contenu;
                htmlArrangement = HtmlBuilder.AddBaliseNewLine(htmlArrangement);
                htmlArrangement = htmlArrangement + dateCreation;
                
                htmlPage = htmlPage + htmlArrangement ;

            //Fin de page
                htmlPage = HtmlBuilder.EndPageHtml(htmlPage);            

            // le nom du fichier
            String namePdf = String.Empty;

            // The suggested name is "Note_" followed by the current date and time in the current
            // culture's format.
            namePdf = ServiceProvider.GetService<IMessageBoxService>().AskInfosToUser("Nom du fichier: ", "Sauvegarde de la note", "Note_" + System.DateTime.Now);

            // A null or empty answer cancels the export and writes no file; a name made only of
            // spaces still goes through.
            if (!String.IsNullOrEmpty(namePdf))
            {
                ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteFilePDF(namePdf, htmlPage, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ServiceProvider.GetService<IMessageBoxService>().ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }
        #endregion

       //Obtient ou définit le titre de la note
        public String TitreNotes
        {
            get
            {
                return titreNotes;
            }
            set
            {
                titreNotes = value;
                // The name string must match the property name exactly, or bound controls are not
                // refreshed.
                this.RaisePropertyChanged("TitreNotes");
            }
        }


        public String Contenu
        {
            get
            {
                return contenu;
            }
            set
            {
                contenu = value;
                this.RaisePropertyChanged("Contenu");
            }
        }

        #region Commandes
        public ICommand Ajouter
        {
            get
            {
                return ajouter;
            }
            set
            {
                ajouter = value;
            }

        }

        public ICommand Modifier
        {
            get
            {
                return modifier;
            }
            set
            {
                modifier = value;

            }

        }

        public ICommand Supprimer
        {
            get
            {
                return supprimer;
            }
            set
            {
                supprimer = value;

            }

        }

        public ICommand Reinitialiser
        {
            get
            {
                return reinitialiser;
            }
            set
            {
                reinitialiser = value;
            }
        }

        #endregion
        public User CurrentUser
        {
            // Read from the host on every access rather than cached.
            get { return ServiceProvider.GetService<IHostProvider>().CurrentUser(); }
        }
        
        public ObservableCollection<Note> ListeNotes
        {
            get { return listeNotes; }
            set
            {
                listeNotes = value;
                this.RaisePropertyChanged("ListeNotes");
            }
        }

        /// <summary>
        /// Setting a value other than -1 copies that note's title and content into the edit fields;
        /// for example, choosing the third note sets 2 and shows ListeNotes[2]. The value must be a
        /// valid index, or ElementAt throws. Setting -1 leaves the fields unchanged.
        /// </summary>
        public int IndexToDelete
        {
            get
            {
                return indexToDelete;
            }
            set
            {
                indexToDelete = value;

                if (indexToDelete != -1)
                {
                    TitreNotes = ListeNotes.ElementAt(IndexToDelete).Titre;
                    Contenu = ListeNotes.ElementAt(IndexToDelete).Contenu;
                }

                this.RaisePropertyChanged("IndexToDelete");
            }
        }

        /// <summary>
        /// Used at construction, after each successful command and by Reinitialiser, leaving no
        /// note chosen and both fields empty.
        /// </summary>
        private void InitGen()
        {

            IndexToDelete = -1;
           Contenu = String.Empty;
           TitreNotes = String.Empty;

        }

        private void LoadNotes()
        {
            FileHandler handler = new FileHandler();
            // ReadFileXMLNotes returns an empty collection rather than null when the file is
            // missing or fails to load, so the commands can use ListeNotes directly.
            ListeNotes = handler.ReadFileXMLNotes();
        }

        /// <summary>
        /// Success is detected when the message still equals the bare header; any reported empty
        /// field makes it longer. The new note goes at the end of the list, and then the full list
        /// is written out.
        /// </summary>
        private void AjouterNote()
        {
            String message = VerifierValeursEncodees();

            if (message.Equals("Certains champs obligatoires n'ont pas été remplis:\n"))
            {
                Note ajoutNote = new Note(TitreNotes, Contenu);
                ListeNotes.Add(ajoutNote);

                FileHandler handler = new FileHandler();
                handler.WriteFileXMLNotes(ListeNotes);

                InitGen();
            }
            else
            {

                ServiceProvider.GetService<IMessageBoxService>().ShowError(message);
            }
        }

        /// <summary>
        /// Returns the header plus one line per empty field; with both fields empty, it holds the
        /// header, the content line and the title line, in that order. A null field is not equal to
        /// string.Empty and so is not reported.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string requis = "Certains champs obligatoires n'ont pas été remplis:\n";

            if (Contenu == string.Empty)
            {
                requis += "- le contenu de la note est vide\n";
            }
            if (TitreNotes == string.Empty)
            {
                requis += "- le titre de la note est vide\n";
            }
          
            return requis;
        }

        /// <summary>
        /// Removal goes by IndexToDelete alone; the field check only requires that both fields are
        /// non-empty, which they are right after a note is chosen unless the user cleared one.
        /// </summary>
        private void SupprimerNote()
        {
            if (IndexToDelete == -1)
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez une note à supprimer!");
            }
            else
            {
                String message = VerifierValeursEncodees();

                if (message.Equals("Certains champs obligatoires n'ont pas été remplis:\n"))
                {
                    ListeNotes.RemoveAt(IndexToDelete);

                    FileHandler handler = new FileHandler();
                    handler.WriteFileXMLNotes(ListeNotes);

                    InitGen();
                }
                else
                {

                    ServiceProvider.GetService<IMessageBoxService>().ShowError(message);
                }
            }
        }

        /// <summary>
        /// Swaps in a new Note rather than changing the old one, because Note raises no change
        /// notification. The remove and insert pair makes the bound list show the edit. pos keeps
        /// the position, so a note at index 1 of three is removed and reinserted at 1.
        /// </summary>
        private void ModifierNote()
        {
            if (IndexToDelete == -1)
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez une note à modifier!");
            }
            else
            {
                String message = VerifierValeursEncodees();

                if (message.Equals("Certains champs obligatoires n'ont pas été remplis:\n"))
                {
                    Note noteModifiee = new Note(TitreNotes, Contenu);
                    int pos = IndexToDelete;
                    ListeNotes.RemoveAt(IndexToDelete);
                    ListeNotes.Insert(pos, noteModifiee);

                    FileHandler handler = new FileHandler();
                    handler.WriteFileXMLNotes(ListeNotes);

                    InitGen();
                }
                else
                {

                    ServiceProvider.GetService<IMessageBoxService>().ShowError(message);
                }
                
            }
        }

    }
}
