/*
 * WPF user control code-behind; the constructor only loads its XAML layout with
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Outils
{
    /// <summary>
    /// Logique d'interaction pour GrapheSimuCouts.xaml
    /// </summary>
    public partial class GrapheSimuCouts : UserControl
    {
        public GrapheSimuCouts()
        {
            InitializeComponent();
        }
    }
}
