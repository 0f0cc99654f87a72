/*
 * Lists one year's bin collections with running totals and a cost summary, and exports that list
 * as a PDF built from HTML. A messenger message sent with the DETAILS_LEVEE_INIT token loads the
 * available years and selects the first one. The Rechercher command reads the collections for
 * DatePesee, sorts them by date, numbers them, adds up their weights, and fills ListePesees and
 * CoutGlobal. CreatePDF renders whatever ListePesees holds, so it shows the result of the last
 * search, or an empty table if no search has run yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ServicesGeneraux.Model;
using System.Windows.Input;
using ITallaVo.Services.Interfaces;

namespace TallaVo.ViewModel.Affichage
{
    public class DetailsLeveePoubelleViewModel : AbsTallaVoViewModel
    {

        #region Attributs

        /// <summary>
        /// The selected year, taken from the values in ListeAnnees; it is the year passed to the
        /// XML reads and shown in the PDF title.
        /// </summary>
        private int datePesee;
        private List<int> listeAnnees;
        /// <summary>
        /// Display text built by RechercherListePesee in the form "supplements + tax = total €".
        /// </summary>
        private String coutGlobal;
        /// <summary>
        /// Starts empty so the view and CreatePDF can read it before any search has run.
        /// </summary>
        private ObservableCollection<LeveePoubelle> listePesees = new ObservableCollection<LeveePoubelle>();

        #endregion

        #region Commandes

        #endregion

        #region Constructeurs

        public DetailsLeveePoubelleViewModel()
            : base()
        {
            // Registers first so the year list can be loaded as soon as the init message arrives.
            this.RegisterMessenger();
            Rechercher = new RelayCommand(this.RechercherListePesee);
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Always true, so PDF export is offered for this view whatever its content.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Getters & Setters

        public int DatePesee
        {
            get { return datePesee; }
            set
            {
                datePesee = value;
                base.RaisePropertyChanged("DatePesee");
            }
        }

        public List<int> ListeAnnees
        {
            get { return listeAnnees; }
            set
            {
                listeAnnees = value;
                base.RaisePropertyChanged("ListeAnnees");
            }
        }

        public String CoutGlobal
        {
            get { return coutGlobal; }
            set
            {
                coutGlobal = value;
                base.RaisePropertyChanged("CoutGlobal");
            }
        }

        public ObservableCollection<LeveePoubelle> ListePesees
        {
            get { return listePesees; }
            set
            {
                listePesees = value;
                base.RaisePropertyChanged("ListePesees");
            }
        }

        /// <summary>
        /// Bound by the view; it runs RechercherListePesee for the current DatePesee.
        /// </summary>
        public ICommand Rechercher { get; set; }

        #endregion

        #region Details of Methods

        private void RegisterMessenger()
        {
            // The int carried by the message is ignored; only the token triggers the reload of the
            // years.
            Messenger.Default.Register<int>(this, MessengerManager.DETAILS_LEVEE_INIT, value => this.InitAnneesPesees());
        }

        private void InitAnneesPesees()
        {
            this.ListeAnnees = ViewModelLocator.ServiceFileXMLHandler.ReadYearsOfLeveesPoubelles();

            // If no year is returned, DatePesee keeps its previous value.
            if (this.ListeAnnees.Count > 0)
            {
                this.DatePesee = this.ListeAnnees.ElementAt(0);
            }
        }

        private void RechercherListePesee()
        {
            // Sets a new collection through the property instead of clearing the old one, so
            // bindings receive one PropertyChanged and the rows from a previous year are dropped.
            this.ListePesees = new ObservableCollection<LeveePoubelle>();

            List<LeveePoubelle> listePeseesRecup = ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(this.DatePesee);

            // The running counters below depend on date order, so sorting must come before the
            // loop.
            listePeseesRecup = TriPeseesParDate(listePeseesRecup);

            // The yearly municipal tax is added once to the total, not per collection.
            double taxeCommunaleFinale = ViewModelLocator.ServiceFileXMLHandler.ReadTaxeCommunaleLeveesPoubelles(this.DatePesee);
            double sommeCouts = 0.0;

            if (listePeseesRecup != null && listePeseesRecup.Count > 0)
            {
                // Numbering starts at 1. For example, entries of 10 kg and 15 kg get NbPassages 1
                // and 2 and KgTotal 10 and 25.
                int nbPesees = 1;
                double kgTotalFinal = 0.0;

                foreach (LeveePoubelle levee in listePeseesRecup)
                {

                    kgTotalFinal += levee.NbKg;

                    //L'objet est utilisé uniquement à l'affichage, on peut donc modifier les valeurs
                    levee.NbPassages = nbPesees;
                    levee.KgTotal = kgTotalFinal;

                    sommeCouts += levee.CoutLevee;

                    this.ListePesees.Add(levee);
                    nbPesees++;
                }
            }

            // Only the supplement sum and the grand total are rounded to two decimals; the tax is
            // printed as read. With costs 1.5 and 2.25 and a tax of 100 the text reads "3.75 + 100
            // = 103.75 €". With no collections the total equals the tax alone.
            this.CoutGlobal = "Suppléments + taxe communale: " + Math.Round(sommeCouts, 2) + " + " + taxeCommunaleFinale + " = " + Math.Round(sommeCouts + taxeCommunaleFinale, 2) + " €";
        }

        /// <summary>
        /// Insertion sort by DateLevee that returns a new list and leaves the input untouched; a
        /// null input gives an empty list.
        /// </summary>
        private List<LeveePoubelle> TriPeseesParDate(List<LeveePoubelle> listePeseesRecup)
        {
            List<LeveePoubelle> listeFinale = new List<LeveePoubelle>();

            int i;

            if (listePeseesRecup != null)
            {
                foreach (LeveePoubelle levee in listePeseesRecup)
                {
                    i = 0;
                    // Moves past every entry dated on or before the new one, so entries with the
                    // same date keep their input order.
                    while (i < listeFinale.Count && levee.DateLevee >= listeFinale.ElementAt(i).DateLevee)
                    {
                        i++;
                    }

                    if (0 == listeFinale.Count)
                    {
                        listeFinale.Add(levee);
                    }
                    else
                    {
                        // Sorting dates 5, 3, 5: [5]; then 3 stops at i=0 and is inserted at the
                        // front, giving [3,5]; then 5 reaches i=2, equal to Count, but 5>5 is
                        // false, so it goes on to Insert(2), which appends, giving [3,5,5].
                        if (i == listeFinale.Count && levee.DateLevee > listeFinale.ElementAt(i - 1).DateLevee)
                        {
                            listeFinale.Add(levee);
                        }
                        else
                        {
                            // Both paths insert at index i; that is also valid when i equals
                            // Count.
                            if (i == 0)
                            {
                                listeFinale.Insert(i, levee);
                            }
                            else
                            {
                                listeFinale.Insert(i, levee);
                            }
                        }
                    }

                }
            }

            return listeFinale;
        }

        /// <summary>
        /// Each HtmlBuilder call takes the HTML built so far and returns it extended, so every
        /// result is assigned back before the next step.
        /// </summary>
        public override void CreatePDF()
        {
            String retourHtml = HtmlBuilder.StartPageHtml("");

            String titreAnnee = HtmlBuilder.AddBaliseFont("Résultat du détails des levées annuelles de " + datePesee, 4);
            titreAnnee = HtmlBuilder.AddBaliseUnderlined(titreAnnee);
            titreAnnee = HtmlBuilder.AddBaliseBold(titreAnnee);
            titreAnnee = HtmlBuilder.AddBaliseCenter(titreAnnee);

            // The header row gives five columns; each row in the loop below must add exactly five
            // cells in the same order.
            String tableau = HtmlBuilder.StartTable();

            //Construction de la première ligne
            tableau = HtmlBuilder.StartNewLineTable(tableau);

            tableau = HtmlBuilder.StartNewCellTable(tableau);
            tableau += HtmlBuilder.AddBaliseUnderlined("Numéro");
            tableau = HtmlBuilder.EndNewCellTable(tableau);

            tableau = HtmlBuilder.StartNewCellTable(tableau);
            tableau += HtmlBuilder.AddBaliseUnderlined("Date");
            tableau = HtmlBuilder.EndNewCellTable(tableau);

            tableau = HtmlBuilder.StartNewCellTable(tableau);
            tableau += HtmlBuilder.AddBaliseUnderlined("Pesée");
            tableau = HtmlBuilder.EndNewCellTable(tableau);

            tableau = HtmlBuilder.StartNewCellTable(tableau);
            tableau += HtmlBuilder.AddBaliseUnderlined("Kg Total");
            tableau = HtmlBuilder.EndNewCellTable(tableau);

            tableau = HtmlBuilder.StartNewCellTable(tableau);
            tableau += HtmlBuilder.AddBaliseUnderlined("Coût");
            tableau = HtmlBuilder.EndNewCellTable(tableau);

            tableau = HtmlBuilder.EndNewLineTable(tableau);

            // Uses the values set in RechercherListePesee (numbering, running kilograms), so a
            // search must run first for the table to have rows.
            foreach (LeveePoubelle levee in this.ListePesees)
            {
                tableau = HtmlBuilder.StartNewLineTable(tableau);

                tableau = HtmlBuilder.StartNewCellTable(tableau);
                tableau += levee.NbPassages;
                tableau = HtmlBuilder.EndNewCellTable(tableau);

                tableau = HtmlBuilder.StartNewCellTable(tableau);
                // Day and month are not zero-padded, for example 3/7/2021.
                tableau += levee.DateLevee.Day + "/" + levee.DateLevee.Month + "/" + levee.DateLevee.Year;
                tableau = HtmlBuilder.EndNewCellTable(tableau);

                tableau = HtmlBuilder.StartNewCellTable(tableau);
                tableau += levee.NbKg + "Kg";
                tableau = HtmlBuilder.EndNewCellTable(tableau);

                tableau = HtmlBuilder.StartNewCellTable(tableau);
                tableau += levee.KgTotal + "Kg";
                tableau = HtmlBuilder.EndNewCellTable(tableau);

                tableau = HtmlBuilder.StartNewCellTable(tableau);
                tableau += levee.CoutLevee + "€";
                tableau = HtmlBuilder.EndNewCellTable(tableau);

                tableau = HtmlBuilder.EndNewLineTable(tableau);
            }

            tableau = HtmlBuilder.EndTable(tableau);

            String dateActuelleHtml = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

            String contenu = titreAnnee;
            contenu = HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += tableau;
            contenu = HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += dateActuelleHtml;

            retourHtml += contenu;

            retourHtml = HtmlBuilder.EndPageHtml(retourHtml);

            //Ecriture dans un fichier
            String nomFichier = string.Empty;
            // The default name suggested to the user includes the current date and time.
            nomFichier = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde du détails des levées", "DetailsLevees_" + DateTime.Now);
            // An empty or cancelled name writes nothing and only shows an error; otherwise the
            // file is written to the current user's output folder and that folder path is shown.
            if (!String.IsNullOrEmpty(nomFichier))
            {
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(nomFichier, retourHtml, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }

        #endregion
    }
}
