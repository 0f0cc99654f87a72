/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace TallaVo.View.Fichier
{
    /// <summary>
    /// Interaction logic for EcranConnexion.xaml
    /// </summary>
    public partial class EcranConnexion : UserControl
    {
        public EcranConnexion()
        {
            InitializeComponent();
        }
    }
}
