using System.Windows.Controls;

namespace TallaVo.View.Historique
{
    /// <summary>
    /// Interaction logic for HistoriquePrets.xaml
    /// </summary>
    public partial class HistoriquePrets : UserControl
    {
        public HistoriquePrets()
        {
            // Instantiates the markup content; must precede any access to named elements.
            InitializeComponent();
        }
    }
}
