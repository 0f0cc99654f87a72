using TallaVo.Languages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TallaVo.ViewModel.Encodages
{
    public class EncodageLeveesViewModel : AbsTallaVoViewModel
    {

        #region Attributes
        private int indexToDelete;
        private LeveePoubelle parametresLevee;
        private string pesee;
        private string coutGlobal;
        private ObservableCollection<LeveePoubelle> listePesees;
        private DateTime datePesee;
        #endregion

        #region Constructor

        public EncodageLeveesViewModel()
        {
            //init
            DatePesee   = DateTime.Now;
            Pesee       = string.Empty;
            IndexToDelete = -1;

            //cree les messengers
            RegisterMessenger();

            //creation des commandes
            Ajouter     = new RelayCommand(AjouterPesee);
            Delete      = new RelayCommand(SupprimerPesee);
        }       

        #endregion

        #region Properties

        public override bool CanCreatePDF
        {
	        get 
	        {
                return false;
	        }
        }

        /// <summary>
        /// l'index de levee poubelle a supprimer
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
                RaisePropertyChanged("IndexToDelete");
            }
        }

        /// <summary>
        /// la datePicker
        /// </summary>
        public DateTime DatePesee
        {
            get
            {
                return datePesee;
            }
            set
            {
                datePesee = value;
                RaisePropertyChanged("DatePesee");
            }
        }

        /// <summary>
        /// permet d'affiche le cout TOTAL de supple et taxe à payer + label des couts
        /// </summary>
        public string CoutGlobal
        {
            get
            {
                return coutGlobal; 
            }
            set
            {
                coutGlobal = value;
                RaisePropertyChanged("CoutGlobal");
            }
        }

        /// <summary>
        /// la ligne de textBox pour encoder des levees
        /// </summary>
        public string Pesee
        {
            get
            {
                return pesee; 
            }
            set
            {
                try
                {
                    pesee = value;
                    //si ce n'est pas vide
                    if (pesee != string.Empty)
                    {
                        if (pesee.Contains('.'))
                        {
                            pesee = pesee.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // The dot swap above gives the current culture's decimal separator;
                        // an empty result here skips the check. Negative input is cleared after
                        // the error.
                        if (double.Parse(pesee) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Le nombre de kg doit être positif!");
                            pesee = string.Empty;
                        }
                    }

                    RaisePropertyChanged("Pesee");
                }
                catch (FormatException)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le nombre de kg n'est pas un nombre!");
                    pesee = string.Empty;
                    RaisePropertyChanged("Pesee");
                }
            }
        }

        /// <summary>
        /// la liste des passages
        /// </summary>
        public ObservableCollection<LeveePoubelle> ListePesees
        {
            get
            {
                return listePesees; 
            }
            set
            {
                listePesees = value;
                RaisePropertyChanged("ListePesees");
            }
        }

        public ICommand  Ajouter
        {
            get;
            set;
        }

        public ICommand Delete
        {
            get;
            set;
        }

        #endregion

        #region Public

        //pas de pdf pour cette partie du programme
        public override void CreatePDF()
        {
            
        }

        #endregion

        #region Private

        /// <summary>
        /// creer tous les messengers du viewmodel
        /// </summary>
        private void RegisterMessenger()
        {
            //creer un messenger pour l'initialisation des userSelected au debut
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, (newUser) => InitListePesee());

            //creer un messenger pour l'update de la liste des levees
            Messenger.Default.Register<LeveePoubelle>(this, MessengerManager.LEVEE_POUBELLE, (leveeUser) => InitParametresLevee(leveeUser));

        }

        /// <summary>
        /// determine les parametres des levees des poubelles a calculer
        /// </summary>
        private void InitParametresLevee(LeveePoubelle leveeUser)
        {
            //init les parametres
            parametresLevee = leveeUser;

            //reinitialise la liste des levees			
            InitListePesee(); 
 
            //reecrit le file des levees
            ReecrireFileLevees();
        }

        /// <summary>
        /// permet de reecrire les filesLevee
        /// </summary>
        private void ReecrireFileLevees()
        {
            //une taxe nulle ne remplace jamais celle deja enregistree pour l'annee
            double taxe = parametresLevee.TaxeCommunale;
            if (taxe <= 0)
            {
                taxe = ViewModelLocator.ServiceFileXMLHandler.ReadTaxeCommunaleLeveesPoubelles(DateTime.Now.Year);
            }

            //vide le fichier de l'annee, chaque levee y est reecrite une seule fois
            ViewModelLocator.ServiceFileXMLHandler.DeleteUserFileWithDate(ITallaVo.Services.FilesManager.FILELEVEEPOUBELLE, DateTime.Now.Year);

            //ecrit la taxe communale si >0, ou 0 devant des levees, pour que sa lecture la trouve
            if (taxe > 0 || ListePesees.Count > 0)
            {
                ViewModelLocator.ServiceFileXMLHandler.WriteTaxeCommunaleInFileLeveesPoubelles(taxe, DateTime.Now.Year);
            }

            //ecrit le fichier avec tous les levees a jour
            foreach (var item in ListePesees)
            {
                // Every item is written again into the file emptied above.
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileLeveesPoubelles(item);
            }
        }

        /// <summary>
        /// initialise la liste des pesees pour l'annee en cours
        /// </summary>
        private void InitListePesee()
        {
            // Runs on login without a parameters message, so parametresLevee must already be set
            // before CreateListePesees reads it.
            ListePesees = new ObservableCollection<LeveePoubelle>();

            List<LeveePoubelle> listePeseesRecup = ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(DateTime.Now.Year);

            //tri les pesees par date
            listePeseesRecup = TriPeseesParDate(listePeseesRecup);

            //cree la liste des pesees
            CreateListePesees(listePeseesRecup);
        }

        /// <summary>
        /// initialise la liste des pesees pour l'annee en cours
        /// version appelee en passant par un encodeur pendant la session
        /// </summary>
        private void InitListePesee(LeveePoubelle newLevee)
        {
            ListePesees = new ObservableCollection<LeveePoubelle>();

            List<LeveePoubelle> listePeseesRecup = ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(DateTime.Now.Year);

            //ajoute la nouvelle levee
            listePeseesRecup.Add(newLevee);

            //tri les pesees par date
            listePeseesRecup = TriPeseesParDate(listePeseesRecup);

            //cree la liste des pesees
            CreateListePesees(listePeseesRecup);
        }

        /// <summary>
        /// permet de creer la liste des passages
        /// </summary>
        private void CreateListePesees(List<LeveePoubelle> listePeseesRecup)
        {
            double coutSuppl = 0;
            if (listePeseesRecup != null && listePeseesRecup.Count > 0)
            {
                int iterLevee = 1;
                double totalKg = 0;
                // prevKg only tracks how many kilograms above the allowance have already been
                // charged, so each weighing pays only for its new excess. Example: with a 100 kg
                // allowance, totals of 90, 130 and 150 charge 0, then 30 kg, then 20 kg.
                LeveePoubelle prevKg = new LeveePoubelle();

                foreach (var item in listePeseesRecup)
                {
                    //calcul du nb de kg et du nb de passages
                    totalKg += item.NbKg;
                    item.NbPassages = iterLevee;
                    item.KgTotal = totalKg;

                    //calcul des cout de levées suppl si il y en a
                    if (parametresLevee.DateLevee < item.DateLevee)
                    {
                        item.CoutLevee = 0;
                        if (item.KgTotal > parametresLevee.NbKg)
                        {
                            item.CoutLevee += (item.KgTotal - parametresLevee.NbKg - prevKg.KgTotal) * parametresLevee.PrixKgSuppl;
                        }
                        if (iterLevee > parametresLevee.NbPassages)
                        {
                            // A weighing beyond the allowed number of pickups adds one fixed
                            // pickup charge.
                            item.CoutLevee += parametresLevee.PrixPassageSuppl;
                        }
                        item.CoutLevee = Math.Round(item.CoutLevee, 2);
                    }

                    if (item.KgTotal > parametresLevee.NbKg)
                    {
                        // Brings prevKg up to the current excess (KgTotal minus NbKg). This runs
                        // even for items before the reference date, so excess built up there is
                        // never charged later.
                        prevKg.KgTotal += item.KgTotal - parametresLevee.NbKg - prevKg.KgTotal;                        
                    }

                    coutSuppl += item.CoutLevee;

                    //ajout a la liste
                    ListePesees.Add(item);

                    iterLevee++;
                }
            }
            // Without weighings the line shows 0 plus the tax.
            CoutGlobal = Languages.lang.SupplAndMunicipalTax +" "+ Math.Round(coutSuppl, 2) + " + " + parametresLevee.TaxeCommunale + " = " + Math.Round((coutSuppl + parametresLevee.TaxeCommunale), 2) + " €";
        }

        /// <summary>
        /// permet de trier les pesees par ordre chrono
        /// </summary>
        /// <param name="listePeseesRecup"></param>
        /// <returns></returns>
        private List<LeveePoubelle> TriPeseesParDate(List<LeveePoubelle> listePeseesRecup)
        {
            //on fait une liste qui copie listePesees sans insert la pesees suivante. De cette manière, mémorisation de l'accumulation
            List<LeveePoubelle> peseesTriees = new List<LeveePoubelle>();

            int iter;
            foreach (LeveePoubelle item in listePeseesRecup)
            {
                iter = 0;
                //verif si on depasse
                while (iter < peseesTriees.Count && item.DateLevee >= peseesTriees.ElementAt(iter).DateLevee)
                {
                    iter++;
                }
                //cas liste vide
                if (0 == peseesTriees.Count)
                {
                    peseesTriees.Add(item);
                }     
                //si c'est dernier on ajoute, sinon on insert pour garder l'ordre chrono
                else
                {
                    // After the scan, when iter equals Count the item's date is at least the last
                    // date, so Insert at Count also appends; both branches give the same result.
                    if (iter == peseesTriees.Count && item.DateLevee > peseesTriees.ElementAt(iter-1).DateLevee)
                    {
                        peseesTriees.Add(item);
                    }
                    else
                    {
                        peseesTriees.Insert(iter, item);
                    }     
                }                
            }
            return peseesTriees;
        }

        /// <summary>
        /// supprimer la selection de la datatable
        /// </summary>
        private void SupprimerPesee()
        {
            if (IndexToDelete == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(TallaVo.Languages.lang.ErrorNoCollectionWasteSelected);
            }
            else
            {
                // The costs are recomputed without the removed row before the year's file is
                // rewritten with them.
                List<LeveePoubelle> peseesRestantes = ListePesees.ToList();
                peseesRestantes.RemoveAt(IndexToDelete);
                ListePesees = new ObservableCollection<LeveePoubelle>();
                CreateListePesees(peseesRestantes);
                ReecrireFileLevees();
                IndexToDelete = -1;
            }
        }

        private void AjouterPesee()
        {
            if (Pesee != string.Empty)
            {    
                // Pesee has already been checked by its setter, so the parse here uses the comma
                // form kept there.
                LeveePoubelle leveeUser = new LeveePoubelle(double.Parse(Pesee), DatePesee);
                InitListePesee(leveeUser);                
                ReecrireFileLevees();
                Pesee = string.Empty;
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(TallaVo.Languages.lang.ErrorEmptyTrash);
            }
        }

        #endregion
    }
}
