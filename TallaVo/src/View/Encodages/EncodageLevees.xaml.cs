/*
 * WPF user control code-behind whose only work is loading its XAML layout in the constructor.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Encodages
{
    /// <summary>
    /// Logique d'interaction pour EncodageLevees.xaml
    /// </summary>
    public partial class EncodageLevees : UserControl
    {
        public EncodageLevees()
        {
            InitializeComponent();
        }
    }
}
