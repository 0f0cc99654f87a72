/*
 * WPF user control code-behind whose constructor only calls InitializeComponent to build its
 * layout.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionDechets.xaml
    /// </summary>
    public partial class GestionDechets : UserControl
    {
        public GestionDechets()
        {
            InitializeComponent();
        }
    }
}
