using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model.Managers;

namespace TallaVo.View
{
    /// <summary>
    /// Logique d'interaction pour WindowStats.xaml : fenêtre de la simulation, qui signale sa
    /// fermeture à l'écran d'encodage des opérations simulées.
    /// </summary>
    public partial class WindowStats : Window
    {
        public WindowStats()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Messenger.Default.Send<int>(1, MessengerManager.WINDOWSIMU_CLOSED);
        }
    }
}
