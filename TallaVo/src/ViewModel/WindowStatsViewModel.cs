/*
 * Drives the simulation statistics window. It keeps a localized window title and the view model
 * currently shown in the window's content area. A forecast-start message swaps that content to the
 * shared GrapheSimuCoutsViewModel, and a language-change message rebuilds the title. PDF export is
 * turned off for this window.
 */
using TallaVo.Model.Datas;
using TallaVo.ViewModel.Outils;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;
using TallaVo.Model.Plugins;
using TallaVo.Languages;

namespace TallaVo.ViewModel
{
    public class WindowStatsViewModel : AbsTallaVoViewModel
    {
        #region Fields
        /// <summary>
        /// Written only through CurrentVMenu, so that the view is told of every change.
        /// </summary>
        private AbsTallaVoViewModel currentVMenu;
        private string titleWindow;
        #endregion

        public WindowStatsViewModel()
        {
            // Builds the title before any message arrives, so the window has a title from the
            // start.
            InitLanguages();
            // Only messages sent with the PREVISION_FINANCIERE_START token reach this handler.
            // Messages of the same type sent under other tokens are not delivered here.
            Messenger.Default.Register<PrevisionFinanciere>(this, MessengerManager.PREVISION_FINANCIERE_START,
                prevision => GestionWindowStats(prevision, MessengerManager.PREVISION_FINANCIERE_START));

            // The int carried by a language change is ignored; the title is simply rebuilt by
            // reading lang again.
            Messenger.Default.Register<int>(this, 
                MessengerManager.CHANGE_LANGUAGE, 
                val => InitLanguages());
        }

        #region Properties
        public AbsTallaVoViewModel CurrentVMenu
        {
            get
            {
                return this.currentVMenu;
            }
            set
            {
                this.currentVMenu = value;
                RaisePropertyChanged("CurrentVMenu");
            }
        }
        public string TitleWindow
        {
            get { return titleWindow; }
            set
            {
                titleWindow = value;
                RaisePropertyChanged("TitleWindow");
            }
        }
        #endregion

        public override void CreatePDF()
        {
        }
        //hide previous Menu and show new menu
        private void GestionWindowStats(PrevisionFinanciere prevision, string message)
        {
            // The only registration passes the start token, so this branch is taken for every
            // forecast message received.
            if (MessengerManager.PREVISION_FINANCIERE_START == message)
            {
                // SimpleIoc returns its cached instance, so the window shows the same graph view
                // model that ViewModelLocator exposes as GrapheSimuCoutVM.
                CurrentVMenu = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
            }
        }

        private void InitLanguages()
        {
            // Produces the form "NAME VERSION - SimulationWindow", with the last part taken from
            // the current language resources.
            this.TitleWindow = HostProvider.NAME 
                + " " 
                + HostProvider.VERSION 
                + " - " 
                + lang.SimulationWindow;
        }
        #region Overrided properties
        /// <summary>
        /// Always false for this window, in line with the empty CreatePDF override.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
