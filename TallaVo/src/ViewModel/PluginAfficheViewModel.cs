/*
 * Displays a plugin received through the messenger and sends the PDF command to it. The
 * constructor subscribes to LOAD_PLUGIN messages. Each non-null plugin replaces CurrentPlugin and
 * raises a change notification. CreatePDF then asks that plugin to print, or shows an information
 * box when it cannot.
 */
using TallaVo.Languages;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel
{
    public class PluginAfficheViewModel : AbsTallaVoViewModel
    {
        private IPlugin currentPlugin;

        public PluginAfficheViewModel()
            : base()
        {
            Messenger.Default.Register<IPlugin>(this, MessengerManager.LOAD_PLUGIN, (plugin) => ChargerPlugin(plugin));
        }

        public IPlugin CurrentPlugin
        {
            get { return currentPlugin; }
            set { currentPlugin = value; RaisePropertyChanged("CurrentPlugin"); }
        }

        public override bool CanCreatePDF
        {
            get { return true; }
        }

        public override void CreatePDF()
        {
            // CanCreatePDF is always true here, so each plugin decides through CanPrintPdf whether
            // it prints or the information box appears.
            if (CurrentPlugin.CanPrintPdf)
            {
                CurrentPlugin.PrintPdf();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.ErrorPluginCantMakePDF);
            }
        }

        private void ChargerPlugin(IPlugin plugin)
        {
            // A null message keeps the plugin that was already shown.
            if (plugin != null)
            {
                CurrentPlugin = plugin;
            }
        }
    }
}
