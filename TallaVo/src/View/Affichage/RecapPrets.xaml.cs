using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Interaction logic for RecapPrets.xaml
    /// </summary>
    public partial class RecapPrets : UserControl
    {
        public RecapPrets()
        {
            // Creates the markup-declared elements; nothing named exists before this call.
            InitializeComponent();
        }
    }
}
