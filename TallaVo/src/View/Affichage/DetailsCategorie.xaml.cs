/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour DetailsCategorie.xaml
    /// </summary>
    public partial class DetailsCategorie : UserControl
    {
        public DetailsCategorie()
        {
            InitializeComponent();
        }
    }
}
