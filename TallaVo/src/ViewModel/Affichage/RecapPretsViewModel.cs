/*
 * Keeps a display list of the loans still in progress, plus two summary lines (total monthly
 * payment and total amount borrowed), in step with loan messages from the MvvmLight Messenger, and
 * exports them as a PDF. An ALL_PRETS message rebuilds the list from a dictionary, keeping only
 * loans whose IsEnCours is true. PRET_UPDATED edits or removes the one row found by NomPret, and
 * NEW_PRET appends a row. Each of these handlers ends by recomputing the two summary strings from
 * the current list. CreatePDF renders the same list and summaries into HTML, asks the user for a
 * file name and writes the PDF into the current user's output folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ServicesGeneraux.Model;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel.Affichage
{
    public class RecapPretsViewModel: ITallaVo.Interfaces.AbsTallaVoViewModel
    {
        #region Attributs
        /// <summary>
        /// Rows shown on screen, one PretAffiche per loan in progress. It stays null until the
        /// first ALL_PRETS message, so AddPret and MaJPret rely on that message having arrived
        /// first.
        /// </summary>
        private ObservableCollection<PretAffiche> listePretsAffichees;

        /// <summary>
        /// Summary texts bound to the view, rebuilt by BuildMsgsGlobaux after every change to the
        /// list.
        /// </summary>
        private string              msgMensualiteGlobale;
        private string              msgPretGlobal;

        /// <summary>
        /// Image path taken from ImagesManager.IMG_PROFIT in the constructor.
        /// </summary>
        private string              uriCpteBancaire;
        #endregion

        #region Constructeur
        public RecapPretsViewModel()
        {
            UriCpteBancaire = ITallaVo.Model.Managers.ImagesManager.IMG_PROFIT;

            // The summaries show zero until the first loan message triggers BuildMsgsGlobaux.
            MsgMensualiteGlobale = "Mensualité globale: 0 €";
            MsgPretGlobal = "Prêt global: 0 €";

            // Subscribes this instance to the three loan messages; until ALL_PRETS arrives the
            // list is still null.
            RegisterMessages();
        }
        #endregion

        #region Redefinitions
        //overrides from parent
        public override Boolean CanCreatePDF
        {
            // Reports that this view model produces a PDF, through CreatePDF below.
            get { return true; }
        }
        #endregion

        #region Proprietes-WrappersMessages
        public ObservableCollection<PretAffiche> ListePretsAffichees
        {
            get
            {
                return this.listePretsAffichees;
            }
            set
            {
                this.listePretsAffichees = value;
                // Replacing the whole collection, as MaJAllPrets does, needs this notification so
                // the view binds to the new instance; single adds and removes are reported by the
                // ObservableCollection itself.
                RaisePropertyChanged("ListePretsAffichees");
            }
        }

        public String UriCpteBancaire
        {
            get
            {
                return this.uriCpteBancaire;
            }
            set
            {
                // No change notification is raised here; the value is only set in the constructor.
                this.uriCpteBancaire = value;
            }
        }

        public String MsgPretGlobal
        {
            get
            {
                return this.msgPretGlobal;
            }
            set
            {
                this.msgPretGlobal = value;
                RaisePropertyChanged("MsgPretGlobal");
            }
        }

        public String MsgMensualiteGlobale
        {
            get
            {
                return this.msgMensualiteGlobale;
            }
            set
            {
                this.msgMensualiteGlobale= value;
                RaisePropertyChanged("MsgMensualiteGlobale");
            }
        }
        #endregion

        #region MessagesReceiver
        /// <summary>
        /// Each registration pairs a payload type with a MessengerManager token, so only messages
        /// sent with the same type and token reach these handlers.
        /// </summary>
        private void RegisterMessages()
        {
            //ALL PRETS
            Messenger.Default.Register<Dictionary<string, PretFinancier>>(this, MessengerManager.ALL_PRETS, (allPrets) => MaJAllPrets(allPrets));

            //PRET updated
            Messenger.Default.Register<PretFinancier>(this, MessengerManager.PRET_UPDATED, (pret) => MaJPret(pret));

            //NEW PRET
            Messenger.Default.Register<PretFinancier>(this, MessengerManager.NEW_PRET, (pret) => AddPret(pret));
        }

        /// <summary>
        /// Appends a row for a newly created loan without checking IsEnCours or whether a row with
        /// the same NomPret already exists, then refreshes the summaries.
        /// </summary>
        private void AddPret(PretFinancier pret)
        {
            ListePretsAffichees.Add(new PretAffiche(pret));

            BuildMsgsGlobaux();
        }

        private void MaJPret(PretFinancier pret)
        {
            // Linear search for the first row whose NomPret equals the updated loan's; i ends at
            // Count when none matches.
            Int32 i = 0;
            //Je cherche mon pret dans la liste des prets affichés
            while (i<ListePretsAffichees.Count && ListePretsAffichees.ElementAt(i).NomPret != pret.NomPret)
            {
                i++;
            }

            // A loan with no matching row is ignored, even if it is in progress, so updates never
            // add rows.
            if(i < ListePretsAffichees.Count && ListePretsAffichees.ElementAt(i).NomPret == pret.NomPret)
            {
                // An in-progress loan has its row edited in place; a loan no longer in progress
                // loses its row.
                if(pret.IsEnCours)
                {
                    ListePretsAffichees.ElementAt(i).MontantVerse = pret.MontantVerse;
                    // The displayed amount is the raw number followed by the euro sign, with no
                    // rounding or explicit format.
                    ListePretsAffichees.ElementAt(i).MontantVerseAffiche = pret.MontantVerse + " €";

                    ListePretsAffichees.ElementAt(i).NbMensualitesPayees = pret.NbMensualitesPayees;
                    ListePretsAffichees.ElementAt(i).RatioMensualitesPayeesAffichee = pret.NbMensualitesPayees + "/" + pret.DureeNbMois + " mensualités payées";

                    // Projected total is the amount already paid plus the theoretical monthly
                    // payment times the remaining months. For example, 1200 paid, 300 per month
                    // and 24 months with 4 paid gives 1200 + 300 × 20 = 7200 €.
                    ListePretsAffichees.ElementAt(i).MontantGlobalAffiche = (pret.MontantVerse + (pret.MensualiteTh * (pret.DureeNbMois - pret.NbMensualitesPayees))) + " €";
                }
                else
                {
                    // RemoveAt on the ObservableCollection notifies the view of the removal.
                    ListePretsAffichees.RemoveAt(i);
                }

                //Pas oublier de calculer mensualite globale et le pret global
                BuildMsgsGlobaux();
            }
        }

        /// <summary>
        /// Replaces the whole list with a fresh collection, so rows of loans that left the
        /// dictionary or stopped being in progress do not linger.
        /// </summary>
        private void MaJAllPrets(Dictionary<string, PretFinancier> allPrets)
        {
            ListePretsAffichees = new ObservableCollection<PretAffiche>();

            //Je garde  les prets en cours
            foreach (PretFinancier pret in allPrets.Values)
            {
                // Only loans still in progress are kept; the dictionary keys are not used.
                if (pret.IsEnCours)
                {
                    ListePretsAffichees.Add(new PretAffiche(pret));
                }
            }

            //Je passe pas les attributs d'affichage
            BuildMsgsGlobaux();
        }

        /// <summary>
        /// Sums MensualiteTh and MontantEmprunt over the current rows and writes them into the two
        /// summary strings; an empty list yields 0 in both. For example, rows with monthly payments
        /// 300 and 450 give "Mensualité globale: 750 €".
        /// </summary>
        private void BuildMsgsGlobaux()
        {
            Double mensualiteGlobal = 0;
            Double pretGlobal = 0;

            //Calul des valeurs globals
            foreach (PretAffiche pretAffiche in ListePretsAffichees)
            {
                mensualiteGlobal += pretAffiche.MensualiteTh;
                pretGlobal += pretAffiche.MontantEmprunt;
            }

            // Values are concatenated with no explicit format, so the current culture decides the
            // decimal separator.
            MsgMensualiteGlobale = "Mensualité globale: " + mensualiteGlobal + " €";
            MsgPretGlobal = "Prêt global: " + pretGlobal + " €";
        }
        #endregion

        #region PDF
        /// <summary>
        /// Builds the export as one HTML string through HtmlBuilder. Each call takes the HTML built
        /// so far and returns it extended or wrapped, so the start and end calls must stay paired
        /// in this order.
        /// </summary>
        public override void CreatePDF()
        {
            String pageHtml = ServicesGeneraux.Model.HtmlBuilder.StartPageHtml("");

            // Title is set in font size 4, then underlined, bolded and centered, each wrapper
            // applied around the previous result.
            String titreHtml = ServicesGeneraux.Model.HtmlBuilder.AddBaliseFont("Liste des prêts en cours", 4, String.Empty, String.Empty);
            titreHtml = ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined(titreHtml);
            titreHtml = ServicesGeneraux.Model.HtmlBuilder.AddBaliseBold(titreHtml);
            titreHtml = ServicesGeneraux.Model.HtmlBuilder.AddBaliseCenter(titreHtml);

            // The summary paragraphs reuse the strings already on screen, so they reflect the last
            // BuildMsgsGlobaux run.
            String paragrapheGlobal = ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph(MsgPretGlobal);
            paragrapheGlobal += ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph(MsgMensualiteGlobale);

            // Header row with seven underlined captions; each data row below must add its cells in
            // the same order to line up.
            String tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartTable(String.Empty);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Nom");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Commencé le");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Mensualité");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Montant versé");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Montant emprunté");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Montant global");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
            tableauHtml += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Mensualités payées");
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableauHtml);
            // One row per displayed loan, so only loans in progress appear.
            foreach (PretAffiche pret in ListePretsAffichees)
            {
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                tableauHtml += pret.NomPret;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                // Start date written as day/month/year without zero padding.
                tableauHtml += pret.DatePret.Day + "/" + pret.DatePret.Month + "/" + pret.DatePret.Year;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                tableauHtml += pret.MensualiteThAffichee;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                tableauHtml += pret.MontantVerseAffiche;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                tableauHtml += pret.MontantPretAffiche;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                tableauHtml += pret.MontantGlobalAffiche;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableauHtml);
                // Raw paid/total count, without the wording used on screen.
                tableauHtml += pret.NbMensualitesPayees + "/" + pret.DureeNbMois;
                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableauHtml);

                tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableauHtml);
            }
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.EndTable(tableauHtml);
            // The whole table is centered after it is closed.
            tableauHtml = ServicesGeneraux.Model.HtmlBuilder.AddBaliseCenter(tableauHtml);


            // Footer stamped with the current time in the default DateTime format.
            String msgFichierCree = ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

            // Page body order is title, summaries, table, then timestamp, separated by new-line
            // tags.
            String contenu = titreHtml;
            contenu = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += paragrapheGlobal;
            contenu = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += tableauHtml;
            contenu = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += msgFichierCree;
            pageHtml += contenu;
            pageHtml = ServicesGeneraux.Model.HtmlBuilder.EndPageHtml(pageHtml);



            String fileName = String.Empty;
            // The default name proposed to the user is Prets_ followed by the current time; an
            // empty or null answer counts as no name given.
            fileName = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde des prêts en cours", "Prets_" + DateTime.Now);
            if (!String.IsNullOrEmpty(fileName))
            {
                // The PDF goes into the current user's FolderOutput from the IHostProvider
                // service, the same folder reported in the confirmation.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(fileName, pageHtml, ServiceProvider.GetService<ITallaVo.Services.Interfaces.IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<ITallaVo.Services.Interfaces.IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                // Nothing is written when no name was entered.
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }
        #endregion
    }
}
