/*
 * Manages the connected user's three sets of saved bank operation templates (financial, automatic
 * and internal) and lets the user delete them one at a time. On a USER_CONNECTED message it reads
 * each set from the XML file service into a dictionary keyed by template name, puts a null-valued
 * placeholder entry first, then rebuilds the string lists the combos bind to. NEW_TEMPLATE_*
 * messages replace a whole set. A delete command maps the selected combo index back to a
 * dictionary key, removes that entry and rewrites the set's file from what remains. It then
 * refreshes the list, sends the deleted name by message and shows a confirmation that a dispatcher
 * timer clears a few seconds later.
 */
using TallaVo.Languages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace TallaVo.ViewModel.Profil
{
    public class GestionTemplateBancaireViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Messenger registration happens here, so an instance hears USER_CONNECTED only if it is
        /// built before that message is sent, because the MvvmLight Messenger does not replay
        /// messages.
        /// </summary>
        public GestionTemplateBancaireViewModel()
        {
            RegisterMessengers();
            InitCommands();
            MsgConfirm = string.Empty;
        }

        #region FRAMEWORK

        /// <summary>
        /// Returns false on every call, so this view reports that it cannot produce a PDF.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }

        public override void CreatePDF()
        {

        }

        #endregion
        #region VARIABLES

        /// <summary>
        /// Key of the placeholder entry that HandleNewUser puts first in each dictionary with a
        /// null value. That is why the delete commands refuse index 0 and the rewrite loops skip
        /// null values. A stored template with this exact name would make Add throw in
        /// HandleNewUser.
        /// </summary>
        private static string CHOIX_TEMPLATE = "Choisir un template...";

        #endregion
        #region DECLARATION

        /// <summary>
        /// Replaced on each StartTimerMsgConfirm call and null until the first confirmation.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;          // time d'affichage du message d'information

        /// <summary>
        /// Keys are template names. Their enumeration order must match the combo lists, because a
        /// delete turns the selected combo index into a key with ElementAt.
        /// </summary>
        private Dictionary<string, TemplateOperationBancaire> listeTemplateOpeBanc; // Liste des templates d'operation financiere de l'utilisateur connecté
        private Dictionary<string, TemplateOperationBancaireAuto> listeTemplateOpeBancAuto; // Liste des templates d'operation bancaire auto de l'utilisateur connecté
        private Dictionary<string, OperationBancaireInterne> listeTemplateOpeBancInterne; // Liste des templates d'operation Interne de l'utilisateur connecté

        /// <summary>
        /// Key lists for the combos. The MaJ methods rebuild them as new collections, because Add
        /// and Remove on the dictionaries raise no change notice.
        /// </summary>
        private ObservableCollection<string> templateOpeBanc;
        private ObservableCollection<string> templateOpeBancAuto;
        private ObservableCollection<string> templateOpeBancInterne;

        /// <summary>
        /// Each index is a position shared by a combo list and its dictionary; 0 is the placeholder
        /// after HandleNewUser.
        /// </summary>
        private int indexTemplateOperationInterne;//template sélectionné
        private int indexTemplateOperationAuto;//template sélectionné
        private int indexTemplateOperation;//template sélectionné

        /// <summary>
        /// Set to 5 by StartTimerMsgConfirm and lowered by one per tick; the tick after it reaches
        /// 0 clears the message.
        /// </summary>
        private int decompteTimerMsgConfirm;        /// Durée en nb de secondes pour l'affichage d'un msg de confirmation  
        /// <summary>
        /// Each delete command sets its own value before showing the confirmation (610 internal,
        /// 405 auto, 200 financial); nothing else in this class reads it.
        /// </summary>
        private int topMsgConfirm;
        private string msgConfirm;
        #endregion
        #region PROPRIETES

        /// <summary>
        /// The setter notifies only when the whole dictionary is reassigned; entries added or
        /// removed later do not notify, so the MaJ methods must run after any change.
        /// </summary>
        public Dictionary<string, TemplateOperationBancaire> ListeTemplateOpeBanc
        {
            get
            {
                return listeTemplateOpeBanc;
            }

            set
            {
                listeTemplateOpeBanc = value;
                RaisePropertyChanged(@"ListeTemplateOpeBanc");
            }
        }
        public Dictionary<string, TemplateOperationBancaireAuto> ListeTemplateOpeBancAuto
        {
            get
            {
                return listeTemplateOpeBancAuto;
            }

            set
            {
                listeTemplateOpeBancAuto = value;
                RaisePropertyChanged(@"ListeTemplateOpeBancAuto");
            }
        }
        public Dictionary<string, OperationBancaireInterne> ListeTemplateOpeBancInterne
        {
            get
            {
                return listeTemplateOpeBancInterne;
            }

            set
            {
                listeTemplateOpeBancInterne = value;
                RaisePropertyChanged(@"ListeTemplateOpeBancInterne");
            }
        }

        
        public int TopMsgConfirm
        {
            get
            {
                return topMsgConfirm;
            }

            set 
            {
                topMsgConfirm = value;
                RaisePropertyChanged(@"TopMsgConfirm");
            }
        }

        public int IndexTemplateOperationInterne
        {
            get
            {
                return indexTemplateOperationInterne;
            }

            set
            {
                indexTemplateOperationInterne = value;
                RaisePropertyChanged(@"IndexTemplateOperationInterne");
            }
        }
        public int IndexTemplateOperation
        {
            get
            {
                return indexTemplateOperation;
            }

            set
            {
                indexTemplateOperation = value;
                RaisePropertyChanged(@"IndexTemplateOperation");
            }
        }

        public int IndexTemplateOperationAuto
        {
            get
            {
                return indexTemplateOperationAuto;
            }

            set
            {
                indexTemplateOperationAuto = value;
                RaisePropertyChanged(@"IndexTemplateOperationAuto");
            }
        }

        /// <summary>
        /// Set to the confirmation text by the delete commands and reset to an empty string by the
        /// timer once the countdown ends.
        /// </summary>
        public string MsgConfirm
        {
            get
            {
                return msgConfirm;
            }

            set
            {
                msgConfirm = value;
                RaisePropertyChanged(@"MsgConfirm");
            }
        }

        public ObservableCollection<string> TemplateOpeBanc
        {
            get
            {
                return templateOpeBanc;
            }

            set 
            {
                templateOpeBanc = value;
                RaisePropertyChanged(@"TemplateOpeBanc");
            }
        }

        public ObservableCollection<string> TemplateOpeBancAuto
        {
            get
            {
                return templateOpeBancAuto;
            }

            set
            {
                templateOpeBancAuto = value;
                RaisePropertyChanged(@"TemplateOpeBancAuto");
            }
        }

        public ObservableCollection<string> TemplateOpeBancInterne
        {
            get
            {
                return templateOpeBancInterne;
            }

            set
            {
                templateOpeBancInterne = value;
                RaisePropertyChanged(@"TemplateOpeBancInterne");
            }
        }

        /// <summary>
        /// Created once in InitCommands; the public setter lets the bindings see a replaced
        /// command, since the setter raises no property change.
        /// </summary>
        public ICommand DeleteTemplOpeBanc
        {
            get;
            set;
        }
        public ICommand DeleteTemplOpeBancAuto
        {
            get;
            set;
        }
        public ICommand DeleteTemplOpeBancInterne
        {
            get;
            set;
        }

        #endregion
        #region INIT
        /// <summary>
        /// RelayCommand built without a canExecute predicate leaves each command always enabled, so
        /// each Execute method checks the selection itself.
        /// </summary>
        private void InitCommands()
        {
            DeleteTemplOpeBanc = new RelayCommand(ExecuterDeleteTemplateOpeFinanciere);
            DeleteTemplOpeBancAuto = new RelayCommand(ExecuterDeleteTemplateOpeAuto);
            DeleteTemplOpeBancInterne = new RelayCommand(ExecuterDeleteTemplateOpeInterne);
        }

        #endregion
        #region COMMANDES
        /// <summary>
        /// Deletes the selected internal template. The financial and auto variants below follow the
        /// same steps on their own dictionary, file, list, message position and token.
        /// </summary>
        private void ExecuterDeleteTemplateOpeInterne()
        {
            // Index 0 (the placeholder) and any negative index go to the error branch. An index at
            // or past the dictionary count would make ElementAt throw.
            if (IndexTemplateOperationInterne > 0)
            {
                // On retrouve l'object selectionné
                String keyTemplateSelectionne = ListeTemplateOpeBancInterne.ElementAt(IndexTemplateOperationInterne).Key;
                // Supression dans la liste des templates
                ListeTemplateOpeBancInterne.Remove(keyTemplateSelectionne);

                // On enregistre les modifs dans le fichier XML (We delete and write new files)
                ViewModelLocator.ServiceFileXMLHandler.DeleteUserFile(FilesManager.FILETEMPLATEOPESINTERNES);


                // The file was deleted above, so after this loop it holds only the remaining
                // entries. Example: {placeholder, A, B, C} with index 2 removes B, then writes A
                // and C, and the null placeholder is skipped.
                for (int i = 0; i < ListeTemplateOpeBancInterne.Count; i++)
                {
                    OperationBancaireInterne templateToWrite = ListeTemplateOpeBancInterne.ElementAt(i).Value;
                    if (templateToWrite != null)
                    {
                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeInterne(templateToWrite);
                    }

                }

                // Mise à jour du combo des templates
                MaJListeTemplateOpeBancInterne();

                // Affichage d'un msg de confirmation
                TopMsgConfirm = 610;
                // The key was read before Remove, so the message still names the deleted template.
                MsgConfirm = lang.TemplateDeleted + ": " + keyTemplateSelectionne;
                StartTimerMsgConfirm();

                // Only recipients registered for a string message with the DEL_TEMPLATE_OPEINT
                // token receive the deleted name.
                Messenger.Default.Send<String>(keyTemplateSelectionne, MessengerManager.DEL_TEMPLATE_OPEINT);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTemplateSelected);
            }
        }
        private void ExecuterDeleteTemplateOpeAuto()
        {
            // Same guard as the internal delete, using the auto selection index.
            if (IndexTemplateOperationAuto > 0)
            {
                // On retrouve l'object selectionné
                String keyTemplateSelectionne = ListeTemplateOpeBancAuto.ElementAt(IndexTemplateOperationAuto).Key;
                // Supression dans la liste des templates
                ListeTemplateOpeBancAuto.Remove(keyTemplateSelectionne);

                // On enregistre les modifs dans le fichier XML (We delete and write new files)
                ViewModelLocator.ServiceFileXMLHandler.DeleteUserFile(FilesManager.FILETEMPLATEOPESAUTO);


                // Rewrites the auto template file from the dictionary after its deletion, skipping
                // the null placeholder.
                for (int i = 0; i < ListeTemplateOpeBancAuto.Count; i++)
                {
                    TemplateOperationBancaireAuto templateToWrite = ListeTemplateOpeBancAuto.ElementAt(i).Value;
                    if (templateToWrite != null)
                    {
                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeBancaireAuto(templateToWrite);
                    }

                }

                // Mise à jour du combo des templates
                MaJListeTemplateOpeBancAuto();

                // Affichage d'un msg de confirmation
                TopMsgConfirm = 405;
                MsgConfirm = lang.TemplateDeleted + ": " + keyTemplateSelectionne;
                StartTimerMsgConfirm();

                // Uses the DEL_TEMPLATE_OPEAUTO token, so only listeners for auto templates get
                // the name.
                Messenger.Default.Send<String>(keyTemplateSelectionne, MessengerManager.DEL_TEMPLATE_OPEAUTO);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTemplateSelected);
            }
        }
        private void ExecuterDeleteTemplateOpeFinanciere()
        {
            // Same guard as the internal delete, using the financial selection index.
            if (IndexTemplateOperation > 0)
            {
                // On retrouve l'object selectionné
                String keyTemplateSelectionne = ListeTemplateOpeBanc.ElementAt(IndexTemplateOperation).Key;
                // Supression dans la liste des templates
                ListeTemplateOpeBanc.Remove(keyTemplateSelectionne);

                // On enregistre les modifs dans le fichier XML (We delete and write new files)
                ViewModelLocator.ServiceFileXMLHandler.DeleteUserFile(FilesManager.FILETEMPLATEOPESBANCAIRES);

                
                // Rewrites the financial template file from the dictionary after its deletion,
                // skipping the null placeholder.
                for (int i=0; i<ListeTemplateOpeBanc.Count; i++)
                {
                    TemplateOperationBancaire templateToWrite = ListeTemplateOpeBanc.ElementAt(i).Value;
                    if(templateToWrite!=null)
                    {
                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeBancaire(templateToWrite);   
                    }
                
                }
               
                // Mise à jour du combo des templates
                MaJListeTemplateOpeBanc();


                // Affichage d'un msg de confirmation
                TopMsgConfirm = 200;
                MsgConfirm = lang.TemplateDeleted + ": " + keyTemplateSelectionne;
                StartTimerMsgConfirm();

                // Uses the DEL_TEMPLATE_OPE token, so only listeners for financial templates get
                // the name.
                Messenger.Default.Send<String>(keyTemplateSelectionne, MessengerManager.DEL_TEMPLATE_OPE);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTemplateSelected);
            }

        }
        #endregion
    

        #region GESTION DES TEMOINS

        /// <summary>
        /// A new collection is assigned, so bindings see a new reference. Resetting the index to 0
        /// after filling it selects the first entry, which is the placeholder after HandleNewUser.
        /// A null dictionary leaves the list and index unchanged.
        /// </summary>
        private void MaJListeTemplateOpeBancInterne()
        {
            if (this.ListeTemplateOpeBancInterne != null)
            {


                // On reconstruit la liste des opeInt
                this.TemplateOpeBancInterne = new ObservableCollection<String>();
                foreach (string item in this.ListeTemplateOpeBancInterne.Keys)
                {
                    this.TemplateOpeBancInterne.Add(item);
                }
                IndexTemplateOperationInterne = 0;

            }
                
        }

        /// <summary>
        /// Same rebuild for the financial templates.
        /// </summary>
        private void MaJListeTemplateOpeBanc()
        {
            if (this.ListeTemplateOpeBanc != null)
            {
                this.TemplateOpeBanc = new ObservableCollection<String>();
                foreach (string item in this.ListeTemplateOpeBanc.Keys)
                {
                    this.TemplateOpeBanc.Add(item);
                }
                IndexTemplateOperation = 0;
            
                    
            }
                
        }
        /// <summary>
        /// Same rebuild for the auto templates.
        /// </summary>
        private void MaJListeTemplateOpeBancAuto()
        {
            if (this.ListeTemplateOpeBancAuto != null)
            {
                this.TemplateOpeBancAuto = new ObservableCollection<String>();
                foreach (string item in this.ListeTemplateOpeBancAuto.Keys)
                {
                    this.TemplateOpeBancAuto.Add(item);
                }
                IndexTemplateOperationAuto = 0;


            }

        }
        #endregion
        #region MESSENGING

        /// <summary>
        /// The three template messages carry whole dictionaries rather than single entries, so each
        /// handler replaces its set. The User payload is ignored; only the signal matters.
        /// </summary>
        private void RegisterMessengers()
        {
            Messenger.Default.Register<User>(
                 this,
                 MessengerManager.USER_CONNECTED,
                 user => HandleNewUser());

            Messenger.Default.Register<Dictionary<string, TemplateOperationBancaireAuto>>(
                 this,
                 MessengerManager.NEW_TEMPLATE_OPEAUTO,
                 newTemplate => AddTemplateOpeAuto(newTemplate));

            Messenger.Default.Register<Dictionary<string, OperationBancaireInterne>>(
                 this,
                 MessengerManager.NEW_TEMPLATE_OPEINT,
                 newTemplate => AddTemplateOpeInterne(newTemplate));

            Messenger.Default.Register<Dictionary<string, TemplateOperationBancaire>>(
                 this,
                 MessengerManager.NEW_TEMPLATE_OPE,
                 newTemplate => AddTemplateOpe(newTemplate));
        }




        /// <summary>
        /// The setter notifies while the new dictionary is still empty, and the MaJ call publishes
        /// the copied keys. Unlike HandleNewUser, no placeholder is added here, so index 0 stays
        /// undeletable whatever entry sits there. A null newTemplates throws at Count.
        /// </summary>
        private void AddTemplateOpe(Dictionary<string, TemplateOperationBancaire> newTemplates)
        {
            this.ListeTemplateOpeBanc = new Dictionary<string, TemplateOperationBancaire>(); // Vide la liste

            // Keys come from a dictionary, so Add never meets a duplicate in this loop.
            for (int i = 0; i < newTemplates.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                ListeTemplateOpeBanc.Add(newTemplates.ElementAt(i).Key, newTemplates.ElementAt(i).Value);
            }
         
            MaJListeTemplateOpeBanc();    
        }
        /// <summary>
        /// Same copy and rebuild as AddTemplateOpe, for internal templates.
        /// </summary>
        private void AddTemplateOpeInterne(Dictionary<string, OperationBancaireInterne> newTemplates)
        {
            this.ListeTemplateOpeBancInterne = new Dictionary<string, OperationBancaireInterne>(); // Vide la liste

            for (int i = 0; i < newTemplates.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                ListeTemplateOpeBancInterne.Add(newTemplates.ElementAt(i).Key, newTemplates.ElementAt(i).Value);
            }

            MaJListeTemplateOpeBancInterne();
        }
         /// <summary>
         /// Same copy and rebuild as AddTemplateOpe, for auto templates.
         /// </summary>
         private void AddTemplateOpeAuto(Dictionary<string, TemplateOperationBancaireAuto> newTemplates)
        {
            this.ListeTemplateOpeBancAuto = new Dictionary<string, TemplateOperationBancaireAuto>(); // Vide la liste

            for (int i = 0; i < newTemplates.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                ListeTemplateOpeBancAuto.Add(newTemplates.ElementAt(i).Key, newTemplates.ElementAt(i).Value);
            }

            MaJListeTemplateOpeBancAuto();
        }

        /// <summary>
        /// Loads all three template sets for the newly connected user, replacing whatever was held
        /// before.
        /// </summary>
        private void HandleNewUser()
        {
            // LES OPERATIONS FINANCIERES
            Dictionary<string, TemplateOperationBancaire> templatesLus = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancaires();

            this.ListeTemplateOpeBanc = new Dictionary<string, TemplateOperationBancaire>();

            // The placeholder is inserted before the read templates so it takes position 0 in
            // enumeration and in the rebuilt combo.
            this.ListeTemplateOpeBanc.Add(CHOIX_TEMPLATE, null);

            for (int i = 0; i < templatesLus.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                this.ListeTemplateOpeBanc.Add(templatesLus.ElementAt(i).Key, templatesLus.ElementAt(i).Value);
            }
          
            // Reset again by MaJListeTemplateOpeBanc below once the list exists. At this point the
            // combo still shows the old collection.
            IndexTemplateOperation = 0;

            //////////////////////////////////////
            //LES OPE BANCAIRE AUTO
            //////////////////////////////////////
             Dictionary<string, TemplateOperationBancaireAuto> templatesAutoLus = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancairesAuto();

             this.ListeTemplateOpeBancAuto = new Dictionary<string, TemplateOperationBancaireAuto>();

             this.ListeTemplateOpeBancAuto.Add(CHOIX_TEMPLATE, null);

            for (int i = 0; i < templatesAutoLus.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                this.ListeTemplateOpeBancAuto.Add(templatesAutoLus.ElementAt(i).Key, templatesAutoLus.ElementAt(i).Value);
            }

            IndexTemplateOperationAuto = 0;

             //////////////////////////////////////
             //LES OPERATIONS INTERNES
             //////////////////////////////////////
            Dictionary<string, OperationBancaireInterne> templatesInternesLus = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancairesInternes();

            this.ListeTemplateOpeBancInterne = new Dictionary<string, OperationBancaireInterne>();

            this.ListeTemplateOpeBancInterne.Add(CHOIX_TEMPLATE, null);

            for (int i = 0; i < templatesInternesLus.Count; i++)
            {
                // On recopie la liste des templates dans la liste 
                this.ListeTemplateOpeBancInterne.Add(templatesInternesLus.ElementAt(i).Key, templatesInternesLus.ElementAt(i).Value);
            }

            IndexTemplateOperationInterne = 0;

            // The three lists are rebuilt only after all dictionaries are filled; without this
            // step the combos keep the previous user's names.
            MaJListeTemplateOpeBanc();
            MaJListeTemplateOpeBancAuto();
            MaJListeTemplateOpeBancInterne();

            
        }
        #endregion

        #region MSG D'INFORMATION

        /// <summary>
        /// Affichage d'un message pendant x secondes 
        /// </summary>
        private void StartTimerMsgConfirm()
        {
            // Stops a running timer so a second delete restarts the countdown rather than having
            // two timers lower the shared counter.
            StopTimerMsgConfirm();

            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);

            // Trace: ticks 1 to 5 lower it from 5 to 0, and tick 6 stops the timer and clears the
            // text, so the message shows for about six seconds.
            decompteTimerMsgConfirm = 5;

            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread that created the timer, so setting MsgConfirm here updates
        /// the bound view directly.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            #region BODY

            if (decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm--;
            }
            else
            {
                StopTimerMsgConfirm();
                MsgConfirm = string.Empty;
            }

            #endregion
        }

        #endregion
    }
}
