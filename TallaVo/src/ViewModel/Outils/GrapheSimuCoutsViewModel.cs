/*
 * Projects an account balance over a financial forecast and summarises simulated incomes and
 * spendings for display. A PREVISION_FINANCIERE_START message comes first: InitPrevisionFinanciere
 * picks the slot count from the forecast length and fills ListeSoldes with the current balance,
 * which is kept in saveSolde. Each LISTE_SIMULATION message then runs GestionOperationsSimulees,
 * which resets the slots, sorts every unused operation into running totals, adds its amounts into
 * slots, and turns the slots into cumulative balances. That method then rebuilds the summary
 * strings and the income and spending tables, and ReformerGraphique refills the chart points from
 * ListeSoldes. A LOGOUT message only resets the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;
using System.Collections.ObjectModel;
using TallaVo.Model.Datas;
using TallaVo.Languages;

namespace TallaVo.ViewModel.Outils
{
    public class GrapheSimuCoutsViewModel : AbsTallaVoViewModel
    {
        #region Attributs
        /// <summary>
        /// Forecast whose DureeMois drives the slot count, where each operation lands and the chart
        /// labels; it stays null until the first forecast message arrives.
        /// </summary>
        private PrevisionFinanciere currentPrevision;
        /// <summary>
        /// Slot count: three 10-day slots for a 1-month forecast, one per month for 3, 6 or 12
        /// months, and otherwise one per whole year.
        /// </summary>
        private int nbPeriodes;
        /// <summary>
        /// Starting balance, kept so that every new simulation can restart slot 0 from it.
        /// </summary>
        private double saveSolde;

        private string coutMensuel;
        private string aEcoMensuel;
        private string soldeFinal;
        private string soldeDeb;
        private string cclSimu;

        private ObservableCollection<OperationSimulee> listeRentrees;
        private ObservableCollection<OperationSimulee> listeSorties;

        /// <summary>
        /// Chart points pairing a slot label with the cumulative balance of that slot.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, double>> valuesGraphique;

        #endregion
        #region Constructeur
        /// <summary>
        /// Registration happens here, so the instance listens for forecasts and simulations from
        /// construction on.
        /// </summary>
        public GrapheSimuCoutsViewModel()
        {
            RegisterMessengers();
            InitGen();
        }
        #endregion
        #region Propriétés
        /** Bouton créer PDF activé (==false, car non implémenté) */
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }
        /** La liste des montants mensuels */
        public List<double> ListeSoldes { get; set; }/** Propriété cclSimu, conclusion simulation */
        public string CclSimu
        {
            get { return cclSimu; }
            set
            {
                cclSimu = value;
                RaisePropertyChanged("CclSimu");
            }
        }
        /** Propriété soldeDeb, montant de base utilisé dans la simulation */
        public string SoldeDeb
        {
            get { return soldeDeb; }
            set
            {
                soldeDeb = value;
                RaisePropertyChanged("SoldeDeb");
            }
        }
        /** Propriété soldeFinal, montant final à la fin de la simulation */
        public string SoldeFinal
        {
            get { return soldeFinal; }
            set
            {
                soldeFinal = value;
                RaisePropertyChanged("SoldeFinal");
            }
        }
        /** Propriété coutMensuel, cout des operations mensuelles */
        public string CoutMensuel
        {
            get { return coutMensuel; }
            set
            {
                coutMensuel = value;
                RaisePropertyChanged("CoutMensuel");
            }
        }
        /** Propriété aEcoMensuel, cout des epargnes programméees */
        public string AEcoMensuel
        {
            get { return aEcoMensuel; }
            set
            {
                aEcoMensuel = value;
                RaisePropertyChanged("AEcoMensuel");
            }
        }
        /** Propriété valuesGraphique, tableau clés-valeurs associées au graphique */
        public ObservableCollection<KeyValuePair<string, double>> ValuesGraphique
        {
            get { return valuesGraphique; }
            set
            {
                valuesGraphique = value;
                RaisePropertyChanged("ValuesGraphique");
            }
        }
        /** Propriété listeSorties, tableau des sorties */
        public ObservableCollection<OperationSimulee> ListeSorties
        {
            get { return listeSorties; }
            set
            {
                listeSorties = value;
                RaisePropertyChanged("ListeSorties");
            }
        }
        /** Propriété listeRentrees, tableau des rentrees */
        public ObservableCollection<OperationSimulee> ListeRentrees
        {
            get { return listeRentrees; }
            set
            {
                listeRentrees = value;
                RaisePropertyChanged("ListeRentrees");
            }
        }
        #endregion
        #region Methodes

        //Enregistrement des differents messagers 
        private void RegisterMessengers()
        {
            // deconnexion d'un utilisateur
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT,
                logout => Logout(logout)
            );
            //demarrage de la previsionfinanciere en cours
            Messenger.Default.Register<PrevisionFinanciere>(this, MessengerManager.PREVISION_FINANCIERE_START,
                prevision => InitPrevisionFinanciere(prevision)
            );
            // envoi de la liste d'opérations à simuler
            Messenger.Default.Register<ObservableCollection<OperationSimulee>>(this, MessengerManager.LISTE_SIMULATION,
                operations => GestionOperationsSimulees(operations)
            );
        }
        
        /* Calcul des montants simulés */
        private void GestionOperationsSimulees(ObservableCollection<OperationSimulee> operations)
        {
            // Before the running sum further down, the slots hold only the amounts that fall in
            // each period. Resetting them here keeps a second simulation from adding onto the
            // balances of the previous one.
            ListeSoldes[0] = saveSolde;
            for (int j = 1; j < ListeSoldes.Count; j++)
            {
                ListeSoldes[j] = 0;
            }

            // Accumulators for the two tables: monthly, quarterly, annual, once-per-forecast and
            // exceptional amounts, split into debits and credits.
            double coutEnMois = 0;

            double coutEnArrondiTrimestre = 0;
            double coutEnArrondiAnnee = 0;

            double aEpargnerEnMois = 0;

            double versementUnSeulMois = 0;

            double coutEnArrondiUneSeuleAnnee = 0;
            double versementUneSeuleAnnee = 0;

            double coutException = 0;
            double versementException = 0;

            foreach (OperationSimulee op in operations)
            {
                // Operations flagged IsUsed are skipped entirely and reach neither the totals nor
                // the slots.
                if (!op.IsUsed)
                {
                    // Period 1 keeps one repetition and periods 3, 6 and 12 keep their own value.
                    // Any other period, including 0 and periods such as 24 or 36, takes the slot
                    // count: a 36-month forecast has 3 slots, so period 36 gives 3.
                    int nbRepetitions = 1;

                    switch (op.Periode)
                    {
                        case 3:
                            nbRepetitions = 3;
                            break;
                        case 6:
                            nbRepetitions = 6;
                            break;
                        case 12:
                            nbRepetitions = 12;
                            break;
                        default:
                            if (op.Periode != 1)
                            {
                                nbRepetitions = ListeSoldes.Count;
                            }
                            break;
                    }

                    // When the repetition count equals the slot count the operation is
                    // once-per-forecast: on a 12-month forecast a yearly cost lands in the one-time
                    // total, not the annual one. A period that only matches the slot count, such
                    // as quarterly over 36 months, stays a repeated operation.
                    if (nbRepetitions != ListeSoldes.Count || (op.Periode != currentPrevision.DureeMois && op.Periode != 0))
                    {
                        if (!op.IsCredite)
                        {
                            if (nbRepetitions == 1)
                            {
                                coutEnMois += op.Montant;
                            }
                            else
                            {
                                if (nbRepetitions == 12)
                                {
                                    coutEnArrondiAnnee += op.Montant;
                                }
                                else if (nbRepetitions == 3)
                                {
                                    coutEnArrondiTrimestre += op.Montant;
                                }

                                // The amount is spread evenly over the repetitions. When the
                                // 2-decimal share times the count falls short of the amount, 0.01
                                // comes off the share. For 100 over 3: 33.33 × 3 = 99.99 < 100, so
                                // the share becomes about 33.3233.
                                double mensualite = op.Montant / nbRepetitions;

                                if (Math.Abs(Math.Round(mensualite, 2)*nbRepetitions) < Math.Abs(op.Montant))
                                {
                                    mensualite = mensualite - 0.01;
                                }

                                // Only non-monthly debits feed the monthly amount to set aside;
                                // monthly debits go to coutEnMois at face value.
                                aEpargnerEnMois += mensualite;
                            }
                        }
                        else
                        {
                            // Credits are spread the same way whatever their period. A monthly
                            // credit has one repetition, so its share is the whole amount.
                            double mensualite = op.Montant / nbRepetitions;

                            if (Math.Abs(Math.Round(mensualite, 2)*nbRepetitions) < Math.Abs(op.Montant))
                            {
                                mensualite = mensualite - 0.01;
                            }

                            versementUnSeulMois += mensualite;
                        }
                    }
                    else
                    {

                        // A period equal to the forecast length means once over the whole
                        // forecast, and period 0 marks an exceptional amount.
                        if(!op.IsCredite)
                        {
                            //cout d'une seule fois pour cette annee
                            if (op.Periode == currentPrevision.DureeMois)
                            {
                                // A once-per-forecast debit counts whole in the one-time total and
                                // is also spread into the monthly saving.
                                coutEnArrondiUneSeuleAnnee += op.Montant;

                                double mensualite = op.Montant / nbRepetitions;

                                if (Math.Abs(Math.Round(mensualite, 2)*nbRepetitions) < Math.Abs(op.Montant))
                                {
                                    mensualite = mensualite - 0.01;
                                }

                                aEpargnerEnMois += mensualite;
                            }
                            else if (op.Periode == 0)
                            {
                                // Exceptional debits are only summed; no monthly share is set
                                // aside for them.
                                coutException += op.Montant;
                            }
                        }
                        else
                        {
                            //cout d'une seule fois pour cette annee
                            if (op.Periode == currentPrevision.DureeMois)
                            {
                                versementUneSeuleAnnee += op.Montant;
                            }
                            else if (op.Periode == 0)
                            {
                                versementException += op.Montant;
                            }
                        }
                    }

                    // Starting slot. Forecasts longer than 12 months always start at slot 0.
                    // Shorter ones, except 1 month, use the month index, so March gives slot 2. An
                    // index past the last slot means the loop below never runs, and the operation
                    // then lands in no slot.
                    int debut = 0;

                    if (currentPrevision.DureeMois <= 12)
                    {
                        if (currentPrevision.DureeMois != 1)
                        {
                            debut = op.DateOperation.Month - 1;
                        }
                        else
                        {
                            // A 1-month forecast picks a 10-day slot from the day: days 1–10 give
                            // slot 0, 11–20 give slot 1, and later days give slot 2. A date on the
                            // 15th therefore lands in slot 1.
                            if (op.DateOperation.Day <= 20)
                            {
                                if (op.DateOperation.Day <= 10)
                                {
                                    debut = 0;
                                }
                                else
                                {
                                    debut = 1;
                                }
                            }
                            else
                            {
                                debut = 2;
                            }
                        }
                    }
                    for (int j = debut; j < ListeSoldes.Count;)
                    {
                        // A yearly slot takes the operation as often as its period fits into
                        // twelve months: 50 monthly adds 600, and 300 quarterly adds 1200. An
                        // exceptional or once-per-forecast operation is added once, in slot debut.
                        if (currentPrevision.DureeMois > 12)
                        {
                            if (op.Periode != currentPrevision.DureeMois && op.Periode != 0)
                            {
                                // The double cast keeps a fractional factor, so a period of 24
                                // adds half the amount to each yearly slot.
                                ListeSoldes[j] += op.Montant * (12 / (double)op.Periode);
                            }
                            else
                            {
                                ListeSoldes[j] += op.Montant;
                                break;
                            }
                            j = j + 1;
                        }
                        else
                        {
                            // Short forecasts step by the repetition count. A quarterly operation
                            // dated January lands in slots 0, 3, 6 and 9 of a 12-month forecast; a
                            // once-per-forecast one stops after its first slot. The 10-day slots
                            // of a 1-month forecast take every operation once.
                            ListeSoldes[j] += op.Montant;
                            if (currentPrevision.DureeMois == 1)
                            {
                                break;
                            }
                            j = j + nbRepetitions;
                        }
                    }
                }
            }

            // Running sum turning period amounts into balances: slots [1000, -200, 50] become
            // [1000, 800, 850]. Slot 0 already holds saveSolde plus its own amounts.
            double aAddition = 0;

            for (int i = 0; i < ListeSoldes.Count; i++)
            {
                ListeSoldes[i] += aAddition;
                aAddition = ListeSoldes[i];
            }

            // Each label joins localized text with the amount rounded to 2 decimals and a fixed
            // euro sign.
            AEcoMensuel = lang.MoneyToSave+" " + Math.Round(aEpargnerEnMois, 2) + " €/" + lang.month;
            CoutMensuel = lang.MoneySpending+" " + Math.Round(coutEnMois, 2) + " €/" + lang.month;
            // The final balance is the last slot after the running sum, so at least one slot must
            // exist.
            SoldeFinal = lang.AmountEnd+" " + Math.Round(ListeSoldes.ElementAt(ListeSoldes.Count - 1), 2) + " €";
            SoldeDeb = lang.AmountStart +" " + Math.Round(saveSolde, 2) + " €";

            // New instances go through the setters, which raise change notifications so that
            // bindings pick up the fresh tables.
            ListeRentrees = new ObservableCollection<OperationSimulee>();
            ListeSorties = new ObservableCollection<OperationSimulee>();

            // The third argument matches the multiplier used in the totals below: 12 for monthly
            // rows, 4 for quarterly rows and 1 otherwise.
            ListeRentrees.Add(new OperationSimulee(lang.UniqueIncome, Math.Round(versementUneSeuleAnnee, 2), 1));
            ListeRentrees.Add(new OperationSimulee(lang.MonthlyIncome, Math.Round(versementUnSeulMois, 2), 12));
            ListeRentrees.Add(new OperationSimulee(lang.ExceptionalIncome, Math.Round(versementException, 2), 1));

            ListeSorties.Add(new OperationSimulee(lang.UniqueSpending, Math.Round(coutEnArrondiUneSeuleAnnee, 2), 1));
            ListeSorties.Add(new OperationSimulee(lang.MonthlySpending, Math.Round(coutEnMois, 2), 12));
            ListeSorties.Add(new OperationSimulee(lang.QuarterlySpending, Math.Round(coutEnArrondiTrimestre, 2), 4));
            ListeSorties.Add(new OperationSimulee(lang.AnnualSpending, Math.Round(coutEnArrondiAnnee, 2), 1));
            ListeSorties.Add(new OperationSimulee(lang.MonthlySaving, Math.Round(aEpargnerEnMois, 2), 12));
            ListeSorties.Add(new OperationSimulee(lang.ExceptionalSpending, Math.Round(coutException, 2), 1));

            // Totals are annualised: monthly amounts count 12 times and quarterly ones 4 times. A
            // cost of 50 monthly plus 300 quarterly gives 600 + 1200 = 1800, whatever the forecast
            // length.
            double totalEncaisse = ((12 * versementUnSeulMois) + versementUneSeuleAnnee + versementException);
            double totalSortis = (coutEnArrondiUneSeuleAnnee + coutEnMois * 12 + coutEnArrondiTrimestre * 4 + coutEnArrondiAnnee + coutException);

            ListeRentrees.Add(new OperationSimulee(lang.Total, Math.Round(totalEncaisse, 2), 1));
            ListeSorties.Add(new OperationSimulee(lang.Total, Math.Round(totalSortis, 2), 1));

            // The comparison uses rounded values, so an equal start and end adds a zero profit
            // row. Profit joins the incomes table and a deficit joins the spendings table, each as
            // a positive difference.
            if (Math.Round(ListeSoldes.ElementAt(ListeSoldes.Count - 1), 2) >= Math.Round(saveSolde, 2))
            {
                double bilanFinal = Math.Round(ListeSoldes.ElementAt(ListeSoldes.Count - 1), 2) - Math.Round(saveSolde, 2);

                ListeRentrees.Add(new OperationSimulee(lang.GlobalProfit, bilanFinal, 1));
            }
            else
            {
                double bilanFinal = Math.Round(saveSolde, 2) - Math.Round(ListeSoldes.ElementAt(ListeSoldes.Count - 1), 2);

                ListeSorties.Add(new OperationSimulee(lang.GlobalDeficit, bilanFinal, 1));
            }
            CclSimu = SoldeDeb + "\n\n" + SoldeFinal;
            // The chart is refilled last, from the finished cumulative slots.
            ReformerGraphique();
        }
        
        /* Initialisation d'une Prevision Financiere envoyée par le messenger*/
        private void InitPrevisionFinanciere(PrevisionFinanciere prevision)
        {
            // Resetting first gives an empty ListeSoldes, so the slots added below do not append
            // to those of an earlier forecast.
            InitGen();
            currentPrevision = prevision;
            // Lengths outside 1, 3, 6 and 12 use integer division: 24 months gives 2 yearly slots
            // and 18 gives 1. Other lengths under 12, such as 2, give no slot.
            switch (prevision.DureeMois)
            {
                case 1:
                    nbPeriodes = 3;
                    break;
                case 3:
                    nbPeriodes = 3;
                    break;
                case 6:
                    nbPeriodes = 6;
                    break;
                case 12:
                    nbPeriodes = 12;
                    break;
                default:
                    nbPeriodes = prevision.DureeMois / 12;
                    break;
            }
            for (int i = 0; i < nbPeriodes; i++)
            {
                // Each slot starts at the current balance, so until a simulation arrives the chart
                // shows a flat line.
                ListeSoldes.Add(prevision.CompteConcerne.SoldeActu);
            }
            saveSolde = prevision.CompteConcerne.SoldeActu;
            ReformerGraphique();
        }
        // Deconnexion
        private void Logout(int logout)
        {
            // Only the collections are reset; currentPrevision, nbPeriodes and saveSolde keep
            // their values.
            InitGen();
        }
        // Initialisation des données de l'onglet
        private void InitGen()
        {
            // ListeSoldes is a plain list with no change notification. The other collections go
            // through their setters, so the view rebinds to the new empty instances.
            ListeSoldes = new List<double>();
            ListeRentrees = new ObservableCollection<OperationSimulee>();
            ListeSorties = new ObservableCollection<OperationSimulee>();
            ValuesGraphique = new ObservableCollection<KeyValuePair<string,double>>();
        }
        
        // Mise a jour des données du Graphique
        private void ReformerGraphique()
        {
            // The same collection is cleared and refilled, relying on its own change events.
            ValuesGraphique.Clear();
            // Slot labels read month N, or year N when the forecast exceeds 12 months, counting
            // from 1.
            string period = lang.month+" ";
            if (currentPrevision.DureeMois > 12)
            {
                period = lang.year+" ";
            }
            int i =0;
            foreach (double montant in ListeSoldes)
            {
                if (currentPrevision.DureeMois != 1)
                {
                    ValuesGraphique.Add(new KeyValuePair<string, double>(period + (i + 1), montant));
                }
                else
                {
                    // A 1-month forecast labels its three slots by day count: 10, 20 and 30 days.
                    ValuesGraphique.Add(new KeyValuePair<string, double>(((i+1)*10) + " "+lang.days, montant));
                }
                i += 1;
            }
        }        
        #endregion

        #region PDF
        // Aucun PDF pour cet onglet
        public override void CreatePDF()
        {
        }
        #endregion
    }
}
