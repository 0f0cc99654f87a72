using System.Windows.Controls;

namespace TallaVo.View.Historique
{
    /// <summary>
    /// Interaction logic for HistoriqueCompte.xaml
    /// </summary>
    public partial class HistoriqueCompte : UserControl
    {
        public HistoriqueCompte()
        {
            // Builds the declared layout first; named controls are null until then.
            InitializeComponent();
        }
    }
}
