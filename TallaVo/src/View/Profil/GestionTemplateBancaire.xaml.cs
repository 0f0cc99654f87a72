/*
 * Code-behind for a WPF user control, with a constructor that only loads its XAML layout via
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionTemplateBancaire.xaml
    /// </summary>
    public partial class GestionTemplateBancaire : UserControl
    {
        public GestionTemplateBancaire()
        {
            InitializeComponent();
        }
    }
}
