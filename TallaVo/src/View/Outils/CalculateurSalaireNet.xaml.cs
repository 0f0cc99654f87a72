/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to load its
 * layout.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Outils
{
    /// <summary>
    /// Interaction logic for CalculateurSalaireNet.xaml
    /// </summary>
    public partial class CalculateurSalaireNet : UserControl
    {
        public CalculateurSalaireNet()
        {
            InitializeComponent();
        }
    }
}
