using System.Windows.Controls;

namespace TallaVo.View.Historique
{
    /// <summary>
    /// Interaction logic for HistoriqueVoiture.xaml
    /// </summary>
    public partial class HistoriqueVoiture : UserControl
    {
        public HistoriqueVoiture()
        {
            // Loads the declared elements; no named control exists before this runs.
            InitializeComponent();
        }
    }
}
