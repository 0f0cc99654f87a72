/*
 * Code-behind for a WPF user control; the constructor just calls InitializeComponent to build the
 * XAML layout.
 */
using System.Windows.Controls;
using TallaVo.ViewModel;

namespace TallaVo.View.Encodages
{
    /// <summary>
    /// Logique d'interaction pour EncodageMvtBancaire.xaml
    /// </summary>
    public partial class EncodageMvtBancaire : UserControl
    {
        public EncodageMvtBancaire()
        {
            InitializeComponent();
        }
    }
}
