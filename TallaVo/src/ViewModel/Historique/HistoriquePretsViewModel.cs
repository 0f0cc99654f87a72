/*
 * Keeps the data for a screen listing finished loans, fed by two Messenger channels. A full
 * dictionary on ALL_PRETS rebuilds both the name-to-loan map and the displayed name list, each
 * starting with the placeholder entry. A single PretFinancier on PRET_UPDATED is appended if its
 * name is new and it is not in progress. Setting SelectedPretKey rebuilds the DetailsPret text, so
 * each selection change, including the reset to the first entry after every message, refreshes the
 * details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TallaVo.View.Historique;
using ITallaVo.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using System.Collections.ObjectModel;

namespace TallaVo.ViewModel.Historique {
    ///<summary>
    /// This class contains properties that the HistoriquePretsUC View can bind to.
    ///<para>
    /// It subscribe to the MessageBus to get notified for 'new' PretFinancier 
    ///</para>
    ///</summary>
    public class HistoriquePretsViewModel :AbsTallaVoViewModel{
        /// <summary>
        /// Placeholder entry placed first in both lists; it maps to null in ListePrets, so
        /// selecting it shows the "no data" text.
        /// </summary>
        private static String CHOIX_PRET = "Choisir un prêt...";
        private Dictionary<String, PretFinancier> listePrets;
        private ObservableCollection<String> listePretsAffichees;
        private String selectedPretKey;
        private String detailsPret;

        /// <summary>
        /// Initializes a new instance of the HistoriquePretsViewModel class.
        /// </summary>
        public HistoriquePretsViewModel() {
            // ListePrets is still null at this point, so the details fall to the "no data" branch.
            SelectedPretKey = CHOIX_PRET;
            DetailsPret = String.Empty;
            RegisterMessages();
        }

        /// <summary>
        /// Always false, which matches the empty CreatePDF below.
        /// </summary>
        public override bool CanCreatePDF {
            get
            {
                return false;
            }
        }

        public Dictionary<String, PretFinancier> ListePrets {
            get { return listePrets; }
            set { 
                listePrets = value;
                RaisePropertyChanged("ListePrets");
            }
        }

        public ObservableCollection<String> ListePretsAffichees
        {
            get { return listePretsAffichees; }
            set {
                listePretsAffichees = value;
                RaisePropertyChanged("ListePretsAffichees");
            }
        }

        public String SelectedPretKey {
            get { return selectedPretKey; }
            set { 
                selectedPretKey = value;
                // Details are rebuilt before the change notification, so anything reacting to
                // SelectedPretKey already sees the new DetailsPret.
                AfficherPretHistorise();
                RaisePropertyChanged("SelectedPretKey");
            }
        }

        public String DetailsPret {
            get { return detailsPret; }
            set { 
                detailsPret = value;
                RaisePropertyChanged("DetailsPret");
            }
        }

        private void RegisterMessages() {
            Messenger.Default.Register<Dictionary<String, PretFinancier>>(
                this,
                MessengerManager.ALL_PRETS,
                (prets) => MaJAllPrets(prets)
                );
            Messenger.Default.Register<PretFinancier>(
                this,
                MessengerManager.PRET_UPDATED,
                (pret) => MaJPret(pret)
                );
        }

        private void MaJPret(PretFinancier pret) {
            // A result of -1 means the name is not yet a key; an already listed name leaves both
            // lists unchanged.
            int index = ListePrets.Keys.ToList<String>().IndexOf(pret.NomPret);
            if (index == -1) {
                if (!pret.IsEnCours) {
                    ListePrets.Add(pret.NomPret, pret);
                    ListePretsAffichees.Add(pret.NomPret);
                }
                // Selection returns to the first entry even when an in-progress loan was skipped;
                // e.g. [placeholder, A] plus finished B gives [placeholder, A, B] with the
                // placeholder selected.
                SelectedPretKey = ListePretsAffichees.ElementAt(0);
            }
        }

        private void MaJAllPrets(Dictionary<String, PretFinancier> allPrets) {
            // New instances rather than cleared ones, so each setter raises its own change
            // notification.
            ListePrets = new Dictionary<String, PretFinancier>();
            ListePretsAffichees = new ObservableCollection<String>();
            ListePrets.Add(CHOIX_PRET, null);
            ListePretsAffichees.Add(CHOIX_PRET);

            // Keys come from NomPret, not from the incoming dictionary's keys; two kept loans
            // sharing a NomPret make Dictionary.Add throw ArgumentException.
            foreach (PretFinancier pret in allPrets.Values) {
                if (!pret.IsEnCours) {
                    ListePrets.Add(pret.NomPret, pret);
                    ListePretsAffichees.Add(pret.NomPret);
                }
            }
            SelectedPretKey = ListePretsAffichees.ElementAt(0);
        }

        private void AfficherPretHistorise() {
            PretFinancier pret = null;
            // A null key, an unbuilt map or the placeholder all leave pret null; TryGetValue also
            // leaves it null for an unknown key.
            if (SelectedPretKey != null && ListePrets != null && SelectedPretKey != CHOIX_PRET) {
                ListePrets.TryGetValue(SelectedPretKey, out pret);
            }
            if (pret != null) {
                DetailsPret = "Nom du prêt: " + pret.NomPret;
                DetailsPret += "\nMontant emprunté: " + pret.MontantEmprunt + " €";
                DetailsPret += "\nMontant remboursé: " + pret.MontantVerse + " €";
                DetailsPret += "\nMensualité: " + pret.MensualiteTh + " €";
                // Day, month and year are joined without zero padding.
                DetailsPret += "\nContracté le: " + pret.DatePret.Day +
                    "/" + pret.DatePret.Month + "/" + pret.DatePret.Year;
                DetailsPret +=
                    "\nNombre de mensualités payés: " + pret.NbMensualitesPayees +
                    "/" + pret.DureeNbMois + " mensualités prévues";
            } else {
                DetailsPret = "Aucune donnée à afficher!";
            }

        }

        public override void CreatePDF() {
        }
    }
}
