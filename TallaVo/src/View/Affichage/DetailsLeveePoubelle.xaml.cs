/*
 * Code-behind for a WPF user control whose single constructor loads the markup with
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour DetailsLeveePoubelle.xaml
    /// </summary>
    public partial class DetailsLeveePoubelle : UserControl
    {
        public DetailsLeveePoubelle()
        {
            InitializeComponent();
        }
    }
}
