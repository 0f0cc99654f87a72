/*
 * Shows and closes a WindowStats window as this control enters and leaves the visual tree, and on
 * Messenger requests for the AFFICHER_FENETRE_SIMULATION and CLOSE_WINDOW tokens. The window, the
 * open flag and the pass counter are static, so every instance shares them. Closing the window
 * does not clear the flag: only the WINDOWSIMU_CLOSED message, handled by FenetreSimulationClosed,
 * resets it.
 */
using TallaVo.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model.Managers;
using System.Windows;
using System.Windows.Controls;

namespace TallaVo.View.Outils
{
    /// <summary>
    /// Logique d'interaction pour EncodageOperationsSimulees.xaml
    /// </summary>
    public partial class EncodageOperationsSimulees : UserControl
    {
        #region Attributes

        /// <summary>
        /// Set when a window is shown and reset only by FenetreSimulationClosed, so it can stay
        /// true after Close.
        /// </summary>
        private static bool IS_WINDOWS_OPEN = false;
        /// <summary>
        /// Incremented on every OnVisualParentChanged call; while no window is open, an even count
        /// leads to showing one.
        /// </summary>
        private static int NB_PASSAGES_ACTIFS = 0;
        private static WindowStats fenetreSimu;

        #endregion

        #region Properties

        public WindowStats WindowsSimu { get => fenetreSimu; set => fenetreSimu = value; }

        #endregion

        #region Constructor
        public EncodageOperationsSimulees()
        {
            InitializeComponent();

            Messenger.Default.Register<int>(this, MessengerManager.AFFICHER_FENETRE_SIMULATION, x => this.AfficherFenetreSimulation());
            Messenger.Default.Register<int>(this, MessengerManager.CLOSE_WINDOW, x => this.FermerFenetreSimulation());
            Messenger.Default.Register<int>(this, MessengerManager.WINDOWSIMU_CLOSED, x => this.FenetreSimulationClosed());
        }
        #endregion

        /// <summary>
        /// Example: at count 0 with no window, one is shown and the count becomes 1; the next call
        /// with it still open closes it; if it was already closed at count 1, nothing happens, and
        /// the following call at count 2 shows it again.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (IS_WINDOWS_OPEN)
            {
                this.FermerFenetreSimulation();
            }
            else
            {
                if (NB_PASSAGES_ACTIFS % 2 == 0)
                {
                    this.AfficherFenetreSimulation();
                }
            }
            NB_PASSAGES_ACTIFS++;
        }

        private void AfficherFenetreSimulation()
        {
            if (!EncodageOperationsSimulees.IS_WINDOWS_OPEN)
            {
                this.WindowsSimu = new WindowStats();
                this.WindowsSimu.Show();
                EncodageOperationsSimulees.IS_WINDOWS_OPEN = true;
            }
        }

        private void FermerFenetreSimulation()
        {
            if (EncodageOperationsSimulees.IS_WINDOWS_OPEN)
            {
                this.WindowsSimu.Close();
            }
        }
        private void FenetreSimulationClosed()
        {
            EncodageOperationsSimulees.IS_WINDOWS_OPEN = false;
        }


    }
}
