using System.Windows.Controls;

namespace TallaVo.View.Outils
{
    /// <summary>
    /// Interaction logic for CalculateurMonnaie.xaml
    /// </summary>
    public partial class CalculateurMonnaie : UserControl
    {
        public CalculateurMonnaie()
        {
            // Builds the markup layout; named elements are unavailable before this call.
            InitializeComponent();
        }
    }
}
