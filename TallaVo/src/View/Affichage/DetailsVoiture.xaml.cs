using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour DetailsVoiture.xaml
    /// </summary>
    public partial class DetailsVoiture : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; this view keeps no state of its own.
        /// </summary>
        public DetailsVoiture()
        {
            InitializeComponent();
        }

    }
}
