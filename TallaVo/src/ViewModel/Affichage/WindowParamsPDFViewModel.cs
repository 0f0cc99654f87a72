/*
 * Backs the dialog where the user picks a file name and whether the PDF should hold a table, a
 * graph or both. Valider is enabled only when a name is entered and at least one box is checked.
 * It turns the two check boxes into one of the SituationFinancesViewModel creation constants,
 * sends the name with that constant under MessengerManager.PRINT_PDF, then signals the dialog to
 * close. Cancel and a successful send both clear the inputs and send the integer 1 under the
 * "Param PDF closed" token.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ITallaVo.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Windows.Input;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel.Affichage
{
    public class WindowParamsPDFViewModel: AbsTallaVoViewModel
    {
        #region Attributs
        Boolean             isCheckedGraph;
        Boolean             isCheckedTable;

        String              nomFichier;

        String              titleWindow;

        ICommand            valider;
        ICommand            cancel;
        #endregion

        #region Constructeur
        public WindowParamsPDFViewModel()
        {
            // Title is built from the host name, version and localized label, fixed at
            // construction; its setter raises no notification.
            TitleWindow = Model.Plugins.HostProvider.NAME + " " + Model.Plugins.HostProvider.VERSION + " - " + TallaVo.Languages.lang.NewPdfFile;
            IsCheckedGraph = false;
            IsCheckedTable = false;

            NomFichier = String.Empty;

            // CanSendInfos is the command's CanExecute; with the WPF RelayCommand it is
            // re-evaluated whenever WPF's CommandManager requeries.
            Valider = new RelayCommand(() => SendInfos(), () => CanSendInfos());
            Cancel = new RelayCommand(() => Annuler());
        }
        #endregion

        #region Redefinitions
        //overrides from parent
        public override Boolean CanCreatePDF
        {
            // This dialog only gathers PDF options and produces no PDF itself, hence the empty
            // CreatePDF.
            get { return false; }
        }
        #endregion

        #region Proprietes-WrappersMessages
        public Boolean IsCheckedTable
        {
            get
            {
                return this.isCheckedTable;
            }
            set
            {
                this.isCheckedTable = value;
                // The notification lets the bound check box follow the resets done by Annuler and
                // SendInfos.
                RaisePropertyChanged("IsCheckedTable");
            }
        }

        public Boolean IsCheckedGraph
        {
            get
            {
                return this.isCheckedGraph;
            }
            set
            {
                this.isCheckedGraph = value;
                RaisePropertyChanged("IsCheckedGraph");
            }
        }

        public String TitleWindow
        {
            get
            {
                return this.titleWindow;
            }
            set
            {
                this.titleWindow = value;
            }
        }

        public String NomFichier
        {
            get
            {
                return this.nomFichier;
            }
            set
            {
                this.nomFichier = value;
                RaisePropertyChanged("NomFichier");
            }
        }

        public ICommand Valider
        {
            get
            {
                return this.valider;
            }
            set
            {
                this.valider = value;
            }
        }

        public ICommand Cancel
        {
            get
            {
                return this.cancel;
            }
            set
            {
                this.cancel = value;
            }
        }
        #endregion

        #region PDF
        public override void CreatePDF(){}
        #endregion

        #region CommanCallBack
        private void Annuler()
        {
            IsCheckedGraph = false;
            IsCheckedTable = false;
            NomFichier = String.Empty;

            // Inputs are cleared first so this instance starts empty if shown again, then the
            // close message is sent.
            Messenger.Default.Send<Int32>(1, "Param PDF closed");
        }

        private void SendInfos()
        {
            // Repeats the CanSendInfos test; when it fails, a localized error is shown instead.
            if(NomFichier != String.Empty && (IsCheckedGraph || IsCheckedTable))
            {
                // Mapping: both boxes give TABLE_AND_GRAPH, graph alone gives ONLY_GRAPH, and the
                // remaining case, table alone, keeps ONLY_TABLE.
                Int32 typeCreation = SituationFinancesViewModel.ONLY_TABLE;
                if(IsCheckedGraph&&IsCheckedTable)
                {
                    typeCreation = SituationFinancesViewModel.TABLE_AND_GRAPH;
                }
                else if(IsCheckedGraph)
                {
                    typeCreation = SituationFinancesViewModel.ONLY_GRAPH;
                }

                // The pair captures the name and type before the fields are reset below, so the
                // receiver of PRINT_PDF still gets the entered values.
                KeyValuePair<String, Int32> kv = new KeyValuePair<String, Int32>(NomFichier, typeCreation);
                Messenger.Default.Send<KeyValuePair<String, Int32>>(kv, MessengerManager.PRINT_PDF);

                // The close signal is sent after the print request.
                Messenger.Default.Send<Int32>(1, "Param PDF closed");

                IsCheckedGraph = false;
                IsCheckedTable = false;
                NomFichier = String.Empty;
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(Languages.lang.ErrorNoFileNameNoInfos);
            }
        }

        private Boolean CanSendInfos()
        {
            // True only for a non-empty name with at least one content box checked.
            Boolean res = false;

            if(NomFichier != String.Empty && (IsCheckedGraph || IsCheckedTable))
            {
                res = true;
            }

            return res;
        }
        #endregion
    }
}
