/*
 * Shows a progress window while the maintenance patch runs. StartTrt starts a timer that cycles
 * the bar every 0.1 seconds and runs the users patch only on recent hosts. It returns false if an
 * exception is thrown, and the finally block stops the timer in every case.
 */
using PluginPatchTallaVo.Model;
using ITallaVo.Model;
using ITallaVo.Services.Interfaces;
using System;
using System.Windows;
using System.Windows.Threading;

namespace PluginPatchTallaVo.View
{
    /// <summary>
    /// Interaction logic for WindowPatch.xaml
    /// </summary>
    public partial class WindowPatch : Window
    {
        public WindowPatch()
        {
            InitializeComponent();
            
            progress.Value = .5;
        }

        /// <summary>
        /// Traitement du plugin
        /// </summary>
        public bool StartTrt()
        {
            try
            {
                // lance le timer de la progress bar
                StartTimerProgress();
                // Hosts older than 5.2.1 skip the patch but still return true.
                if (ServiceProvider.GetService<IHostProvider>().CurrentVersion() >= new Version(5, 2, 1))
                    PatchManager.HandleUsersProperties();
                
                return true;
            }
            catch (Exception)
            {
                // Erreur générée par le plugin
                return false;
            }
            finally
            {
                // arrêt du timer de la progress bar
                StopTimerProgress();
            }
        }

        #region Timer progress
        DispatcherTimer timerProgress;
        void StartTimerProgress()
        {
            // Stopping any earlier timer first keeps two timers from moving the bar if StartTrt is
            // called again.
            StopTimerProgress();
            // démarrage du timer
            timerProgress = new DispatcherTimer();
            timerProgress.Interval = TimeSpan.FromSeconds(.1);
            timerProgress.Tick += new EventHandler(GestionTimerProgress);
            timerProgress.Start();
        }
        void StopTimerProgress()
        {
            // The field is null until the first start, so stopping before that does nothing.
            if (timerProgress != null)
            {
                timerProgress.Stop();
            }
        }
        private void GestionTimerProgress(object sender, EventArgs e)
        {
            // Incrémentation de la progressbar
            if (progress.Value == 100)
            {
                // 100% atteint => reset
                progress.Value = 0;
            }
            else
            {
                // After a reset the bar climbs from 0 in steps of 5 and reaches 100 after 20
                // ticks, about two seconds at the 0.1-second interval.
                progress.Value += 5;
            }
        }
        #endregion
    }
}
