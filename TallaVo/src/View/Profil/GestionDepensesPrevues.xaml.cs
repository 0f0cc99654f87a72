/*
 * Code-behind for a WPF user control; its only constructor loads the XAML layout through
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionDepensesPrevues.xaml
    /// </summary>
    public partial class GestionDepensesPrevues : UserControl
    {
        public GestionDepensesPrevues()
        {
            InitializeComponent();
        }
    }
}
