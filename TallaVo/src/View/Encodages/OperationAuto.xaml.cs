/*
 * WPF user control code-behind; its constructor only builds the XAML layout through
 * InitializeComponent.
 */
using TallaVo.ViewModel;
using System.Windows.Controls;

namespace TallaVo.View.Encodages
{
    /// <summary>
    /// Logique d'interaction pour OperationAuto.xaml
    /// </summary>
    public partial class OperationAuto : UserControl
    {
        public OperationAuto()
        {
            InitializeComponent();
        }

    }
}
