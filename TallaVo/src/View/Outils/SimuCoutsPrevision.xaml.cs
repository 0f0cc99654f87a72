using System.Windows.Controls;

namespace TallaVo.View.Outils
{
    /// <summary>
    /// Logique d'interaction pour SimuCoutsPrevision.xaml
    /// </summary>
    public partial class SimuCoutsPrevision : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; this view keeps no state of its own.
        /// </summary>
        public SimuCoutsPrevision()
        {
            InitializeComponent();
        }
    }
}
