/*
 * Code-behind of the main window. Its only logic is a modal child window for the PDF settings,
 * opened and closed through two messenger tokens. The reference to that window is the state shared
 * by the two handlers.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using TallaVo.View.Affichage;
using TallaVo.ViewModel;

namespace TallaVo.View
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml : ouvre et ferme la fenêtre des paramètres PDF de
    /// la situation financière sur les messages de ses view models.
    /// </summary>
    public partial class MainWindow : Window
    {
        private Window fenetreParamsPdf;

        public MainWindow()
        {
            InitializeComponent();

            // Both handlers ignore the int payload; the token string alone selects the action.
            Messenger.Default.Register<int>(this, "Param PDF opened", x => this.OuvrirParamsPdf());
            Messenger.Default.Register<int>(this, "Param PDF closed", x => this.FermerParamsPdf());
        }

        private void OuvrirParamsPdf()
        {
            this.fenetreParamsPdf = new Window();
            // The dialog takes its view model from the application's Locator resource, and its
            // title binds to that view model's TitleWindow.
            this.fenetreParamsPdf.DataContext = ((ViewModelLocator)Application.Current.Resources["Locator"]).WindowParamsPdfVM;
            this.fenetreParamsPdf.SetBinding(TitleProperty, "TitleWindow");
            this.fenetreParamsPdf.Content = new ParamsPDF();
            this.fenetreParamsPdf.Owner = this;
            this.fenetreParamsPdf.SizeToContent = SizeToContent.WidthAndHeight;
            this.fenetreParamsPdf.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks here until the dialog closes, so a close message arrives while
            // this call is still waiting; fenetreParamsPdf must already be set for FermerParamsPdf
            // to find it.
            this.fenetreParamsPdf.ShowDialog();
        }

        private void FermerParamsPdf()
        {
            // A close message with no dialog open, or a second one, does nothing.
            if (this.fenetreParamsPdf != null)
            {
                this.fenetreParamsPdf.Close();
                this.fenetreParamsPdf = null;
            }
        }
    }
}
