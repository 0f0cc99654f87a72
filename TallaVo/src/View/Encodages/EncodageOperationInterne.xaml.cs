/*
 * Code-behind for a WPF user control, holding only a constructor that loads its XAML layout via
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Encodages
{
    /// <summary>
    /// Logique d'interaction pour EncodageOperationInterne.xaml
    /// </summary>
    public partial class EncodageOperationInterne : UserControl
    {
        public EncodageOperationInterne()
        {
            InitializeComponent();
        }
    }
}
