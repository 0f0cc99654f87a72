/*
 * Code-behind for a WPF user control; construction does nothing beyond InitializeComponent loading
 * its XAML layout.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour SituationFinances.xaml
    /// </summary>
    public partial class SituationFinances : UserControl
    {
        public SituationFinances()
        {
            InitializeComponent();
        }
    }
}
