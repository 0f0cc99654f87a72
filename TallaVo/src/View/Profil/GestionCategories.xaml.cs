/*
 * Code-behind for a WPF user control; its constructor does nothing beyond loading the XAML through
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionCategories.xaml
    /// </summary>
    public partial class GestionCategories : UserControl
    {
        public GestionCategories()
        {
            InitializeComponent();
        }

    }
}
