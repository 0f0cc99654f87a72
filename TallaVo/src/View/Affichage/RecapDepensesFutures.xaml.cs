using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Interaction logic for RecapDepensesFutures.xaml
    /// </summary>
    public partial class RecapDepensesFutures : UserControl
    {
        public RecapDepensesFutures()
        {
            // Builds the elements declared in the markup; must run before touching them.
            InitializeComponent();
        }
    }
}
