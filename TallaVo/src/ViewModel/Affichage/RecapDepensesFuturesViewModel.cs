/*
 * Builds a month-by-month savings plan for planned spendings and exposes it to a WPF view through
 * MVVM Light bindings and commands. Choosing a start month sets DateDeb, and Search simulates each
 * planned spending over the twelve months from today, keeping only the month whose number matches
 * DateDeb's as display rows whose saving and balance are strings ending in " €". Results go to
 * SpendingManager.ALL_SPENDING_DATAS and out through the Messenger. UpdateSelection credits ticked
 * rows, saves them and broadcasts RELOAD_SPENDING, which this class itself handles by resetting
 * the start month and searching again. Several methods parse the " €" text back, so the formatting
 * and parsing must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using GalaSoft.MvvmLight.Messaging;
using ServicesGeneraux.Interfaces;

namespace TallaVo.ViewModel.Affichage
{
    public class RecapDepensesFuturesViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Replaced by a new collection on each search rather than cleared, which is why the setter
        /// raises the change notification.
        /// </summary>
        private ObservableCollection<DepensePrevueAffichee> listeDepenses;
        private DateTime dateDeb;
        private DateTime dateFin;
        private string msgDepensesMonth;
        private string startPeriod;
        private string endPeriod;
        /// <summary>
        /// Maps the month names shown in the combo boxes to month numbers 1 to 12.
        /// </summary>
        private Dictionary<string, int> allMois;
        private ICommand search;
        private ICommand updateSelection;
        
        public RecapDepensesFuturesViewModel()
        {
            //Commands
            Search = new RelayCommand(ExecuteSearch);
            UpdateSelection = new RelayCommand(ExecuteUpdateSelection);

            //ComboBox data
            AllMois = new Dictionary<String,int>();
            // Names are added in calendar order because InitGen and ExecuteSearchNextMonth pick a
            // key by position, month number minus one.
            AllMois.Add("Janvier", 1);
            AllMois.Add("Février", 2);
            AllMois.Add("Mars", 3);
            AllMois.Add("Avril", 4);
            AllMois.Add("Mai", 5);
            AllMois.Add("Juin", 6);
            AllMois.Add("Juillet", 7);
            AllMois.Add("Août", 8);
            AllMois.Add("Septembre", 9);
            AllMois.Add("Octobre", 10);
            AllMois.Add("Novembre", 11);
            AllMois.Add("Décembre", 12);

            // Must run after AllMois is filled, since the StartPeriod and EndPeriod setters look
            // names up in it.
            InitGen();
            // Registering in the constructor means reload messages reach this instance for as long
            // as the Messenger holds it.
            RegisterMessengers();
        }

        public Dictionary<String, int> AllMois
        {
            get
            {
                return allMois;
            }
            set
            {
                allMois = value;
            }
        }

        public ObservableCollection<DepensePrevueAffichee> ListeDepenses
        {
            get
            {
                return listeDepenses;
            }
            set
            {
                listeDepenses = value;
                RaisePropertyChanged("ListeDepenses");
            }
        }

        public DateTime DateFin
        {
            get
            {
                return dateFin;
            }
            set
            {
                dateFin = value;
                RaisePropertyChanged("DateFin");
            }
        }

        public DateTime DateDeb
        {
            get
            {
                return dateDeb;
            }
            set
            {
                dateDeb = value;
                RaisePropertyChanged("DateDeb");
            }
        }

        public string EndPeriod
        {
            get
            {
                return endPeriod;
            }
            set
            {
                endPeriod = value;
                Int32 endMonth = 1;
                AllMois.TryGetValue(value, out endMonth);
                // Going to the first of the chosen month, adding one month and then stepping back
                // a day gives that month's last day in the current year: "Avril" gives the 1st of
                // May minus one day, the 30th of April.
                DateFin = new DateTime(DateTime.Now.Year, endMonth, 1).AddMonths(1);
                DateFin = DateFin.AddDays(-1);
                RaisePropertyChanged("EndPeriod");
            }
        }

        public string StartPeriod
        {
            get
            {
                return startPeriod;
            }
            set
            {
                startPeriod = value;
                Int32 startMonth = 1;
                AllMois.TryGetValue(value, out startMonth);
                // Keeps today's day of month, clamped to the chosen month's length: on the 31st,
                // "Avril" gives the 30th; on the 15th it gives the 15th.
                DateDeb = new DateTime(DateTime.Now.Year, startMonth, Math.Min(DateTime.Now.Day, DateTime.DaysInMonth(DateTime.Now.Year, startMonth)));
                RaisePropertyChanged("StartPeriod");
            }
        }

        public string MsgDepensesMonth
        {
            get
            {
                return msgDepensesMonth;
            }
            set
            {
                msgDepensesMonth = value;
                RaisePropertyChanged("MsgDepensesMonth");
            }
        }


        public ICommand Search
        {
            get
            {
                return search;
            }
            set
            {
                search = value;
            }
        }

        public ICommand UpdateSelection
        {
            get
            {
                return updateSelection;
            }
            set
            {
                updateSelection = value;
            }
        }

        #region Override Function
        /// <summary>
        /// This screen offers no PDF export, so the overrides only report that and do nothing.
        /// </summary>
        public override bool CanCreatePDF
        {
            get { return false; }
        }

        public override void CreatePDF()
        {
        }
        #endregion

        #region private stuff

        private void RegisterMessengers()
        {
            // The token limits the handler to RELOAD_SPENDING Int32 messages and the payload is
            // ignored; ExecuteUpdateSelection sends exactly this message, so saving a selection
            // re-runs the search here.
            Messenger.Default.Register<Int32>(this, MessengerManager.RELOAD_SPENDING, (valueReload) => ExecuteSearchNextMonth());
        }

        private void ExecuteSearchNextMonth()
        {
            // Whatever month was selected, a reload falls back to the current month before
            // searching.
            StartPeriod = allMois.Keys.ElementAt(DateTime.Now.Month-1);
            ExecuteSearch();
        }

        private void InitGen()
        {
            StartPeriod = allMois.Keys.ElementAt(DateTime.Now.Month - 1);
            // Defaults to the month after the current one, capped at December: in March index 3
            // gives "Avril"; in December Math.Min keeps index 11, "Décembre", since index 12 would
            // be out of range.
            EndPeriod = allMois.Keys.ElementAt(Math.Min(DateTime.Now.Month, 11));
            MsgDepensesMonth = string.Empty;
        }

        private Double CalculTotalDepenses()
        {
            Double totalDepenses = 0;
            String montantMensuel;
            foreach (DepensePrevueAffichee depense in ListeDepenses)
            {
                // Drops the two-character " €" suffix that ExecuteSearch appends, leaving the
                // number; Double.Parse uses the current culture, the same one that formatted it.
                montantMensuel = depense.SpendingMonthly.Remove(depense.SpendingMonthly.Length - 2);
                totalDepenses += Double.Parse(montantMensuel);
            }

            return totalDepenses;
        }

        private void ExecuteUpdateSelection()
        {
            // Nothing is changed unless the user answers Ok.
            CustomDialogResults resultMessageBox = ViewModelLocator.ServiceMessageBox.ShowOkCancel("Aucune opération bancaire ne sera effectuée.\n" +
                                        "Seules les épargnes du mois seront effectuées pour les dépenses prévues choisies.\n" +
                                        "Continuer?",
                                        "Mise à jour des dépenses prévues.",
                                        CustomDialogIcons.Question
                );

            if (CustomDialogResults.Ok == resultMessageBox)
            {
                for (int i = 0; i < ListeDepenses.Count; i++)
                {
                    // Only rows the user ticked are credited.
                    if (ListeDepenses.ElementAt(i).MustBeUpdated)
                    {
                        //Mise à jour dépense choisie
                        String montantToUpdate = ListeDepenses.ElementAt(i).SpendingMonthly.Remove(ListeDepenses.ElementAt(i).SpendingMonthly.Length-2);
                        // Adds the displayed monthly saving to the stored balance: a row showing
                        // "100 €" with CurrentAmount 50 is saved with 150.
                        ListeDepenses.ElementAt(i).CurrentAmount += Double.Parse(montantToUpdate);

                        // Each credited row is persisted before the reload message goes out, so
                        // the re-run search reads the new balances.
                        SpendingManager.UpdateSpending(ListeDepenses.ElementAt(i));
                    }
                }
                //Envoi Message
                Messenger.Default.Send(1, MessengerManager.RELOAD_SPENDING);
            }
        }

        #region SEARCH
        /// <summary>
        /// For each planned spending, runs a twelve-month simulation from today's month with a
        /// running balance, and turns the month matching DateDeb into one display row.
        /// </summary>
        private void ExecuteSearch()
        {
            double totalDepenses = 0;

            //Nouvelle Liste à afficher
            ListeDepenses = new ObservableCollection<DepensePrevueAffichee>();

            //Lecture de toutes les dépenses
            Dictionary<String, DepensePrevue> allOfficialSpending = SpendingManager.ReadAllSpendings();

            //On calcule les listes par catégorie
            foreach (DepensePrevue depense in allOfficialSpending.Values)
            {
                //Skip la première (aucune dépense prevue de selectionée)
                if (depense.NomDepense != SpendingManager.CHOOSE_SPENDING)
                {
                    // Months between occurrences, by integer division: CountByYears 4 gives 3, 12
                    // gives 1, 5 gives 2.
                    int intervalleMois = 12 / depense.CountByYears;
                    // Simulated balance: it only drops in occurrence months below; the stored
                    // spending is not touched.
                    double current = depense.CurrentAmount;
                    // Next occurrence, carried across iterations because the simulated months only
                    // move forward.
                    DateTime dateOcc = depense.DateFirstTime;

                    // i counts months from today; each simulated date keeps today's day and time.
                    for (int i = 0; i < 12; i++)
                    {
                        //Une occurence par mois
                        DateTime dateCurrent = DateTime.Now.AddMonths(i);

                        // No saving is computed for the month holding LastSpending.
                        Boolean isLastSpendingMonth = (depense.LastSpending.Month == dateCurrent.Month) && (depense.LastSpending.Year == dateCurrent.Year);
                        // A month matches when its distance from DateFirstTime's month is a
                        // multiple of the interval; C# % keeps the sign and -3 % 3 is 0, so with
                        // first month 5 and interval 3 the months 2, 5, 8 and 11 all match.
                        Boolean isMonthToApply = ((dateCurrent.Month - depense.DateFirstTime.Month) % intervalleMois) == 0;

                        //Montante épargne
                        Double montantEpargne = 0;

                        //On ajuste la premiere occurence
                        while (new DateTime(dateOcc.Year, dateOcc.Month, 1) <= dateCurrent)
                        {
                            // Moves the next occurrence forward, one interval at a time, until it
                            // falls after the simulated month.
                            dateOcc = dateOcc.AddMonths(intervalleMois);
                        }

                        //Calcul Occurences pour le mois
                        //Nombre de mois restant avant la fin POUR le mois en cours
                        double nbMoisRestants = Math.Max(Math.Min(intervalleMois, (dateOcc.Year - dateCurrent.Year) * 12 + (dateOcc.Month - dateCurrent.Month)), 1);

                        // nbMoisRestants counts months to the next occurrence, held between 1 and
                        // the interval: interval 3, simulated May and next occurrence July give 2.
                        if (!isLastSpendingMonth)
                        {
                            // A balance at or below zero spreads the whole ExpectedAmount over the
                            // remaining months; a positive balance short of it spreads only the
                            // gap, e.g. 300 expected, 100 held and 2 months left give 100 a month.
                            if (current < 0)
                            {
                                //Déjà des débits importants, sans avoir épargné
                                montantEpargne = depense.ExpectedAmount / nbMoisRestants;
                            }
                            else if (current == 0)
                            {
                                //Première fois sans dépense perso
                                montantEpargne = depense.ExpectedAmount / nbMoisRestants;
                            }
                            else if ((current > 0) && (current < depense.ExpectedAmount))
                            {
                                //Pas assez d'epargne
                                montantEpargne = (depense.ExpectedAmount - current) / nbMoisRestants;
                            }
                            else if (isMonthToApply)
                            {
                                //Positive et assez d'epargne pour le mois en cours, on épargne que le temporaire
                                if ((current - depense.ExpectedAmount) >= 0)
                                {
                                    // The balance already covers the spending, so an occurrence
                                    // month saves one interval's share, e.g. 300 every 3 months
                                    // gives 100; other covered months save 0.
                                    montantEpargne = (depense.ExpectedAmount) / intervalleMois;
                                }
                            }
                        }

                        // Affichage
                        if (dateCurrent.Month == DateDeb.Month)
                        {
                            // Only the simulated month whose month number equals DateDeb's yields
                            // a row, so each spending gives at most one; DateDeb's year is not
                            // compared.
                            DepensePrevueAffichee depensePrevueAffichee = new DepensePrevueAffichee(depense);

                            // Total needed for the month of current epargne
                            depensePrevueAffichee.SpendingMonthly = Math.Round(montantEpargne, 2) + " €";

                            // Current amount
                            // Seul le texte montre le solde simulé du mois, ramené à 0 : CurrentAmount
                            // garde le solde enregistré, auquel s'ajoutent les épargnes.
                            double currentAffiche;
                            // A zero or negative simulated balance is shown as 0.
                            if (current > 0)
                            {
                                // Already epargned
                                currentAffiche = Math.Max(0, current);
                            }
                            else
                            {
                                // In debus 
                                currentAffiche = 0;
                            }
                            // This text and SpendingMonthly are formatted with the current culture
                            // and end in " €", the suffix the parsing code strips.
                            depensePrevueAffichee.CurrentAmountAffiche = currentAffiche + " €";

                            // Prochaine date de dépense
                            depensePrevueAffichee.DateFirstTime = dateOcc;

                            // Date occurence en cours
                            depensePrevueAffichee.CurrentOccurence = dateCurrent;

                            // Ajout à la liste affichée
                            ListeDepenses.Add(depensePrevueAffichee);

                            // Total needed
                            totalDepenses += Math.Round(montantEpargne, 2);
                        }

                        //On enleve la depense si c'est le bon mois
                        if (isMonthToApply)
                        {
                            // The debit comes after the row is built, so a row shows the balance
                            // before that month's spending and later months see the reduced one.
                            current = current - depense.ExpectedAmount;
                        }
                    }
                }
            }

            // The total sums the rounded amounts, matching the figures shown on the rows.
            MsgDepensesMonth = "Total de l'épargne sur la période: " + totalDepenses + " €";
            // Only a search on the current month publishes the total, so browsing other months
            // leaves receivers' figure unchanged.
            if (DateDeb.Month == DateTime.Now.Month)
            {
                //Envoi Message
                Messenger.Default.Send(totalDepenses, MessengerManager.SEND_TOTAL_AMOUNT_SPENDING);
            }

            // The same collection instance is shared with SpendingManager and the message
            // receivers; the next search replaces it instead of changing it.
            SpendingManager.ALL_SPENDING_DATAS = ListeDepenses;
            //Envoi Message
            Messenger.Default.Send(ListeDepenses, MessengerManager.SEND_SPENDING_DATAS);
        }
        #endregion
        #endregion
    }
}
