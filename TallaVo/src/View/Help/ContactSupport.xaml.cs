using System.Windows.Controls;

namespace TallaVo.View.Help
{
    /// <summary>
    /// Interaction logic for ContactSupport.xaml
    /// </summary>
    public partial class ContactSupport : UserControl
    {
        public ContactSupport()
        {
            // Loads the markup layout; named elements are usable only after this.
            InitializeComponent();
        }
    }
}
