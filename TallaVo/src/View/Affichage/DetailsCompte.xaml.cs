using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour DetailsCompte.xaml
    /// </summary>
    public partial class DetailsCompte : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; this view keeps no state of its own.
        /// </summary>
        public DetailsCompte()
        {
            InitializeComponent();
        }

    }
}
