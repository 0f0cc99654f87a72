using System.Windows.Controls;
using TallaVo.ViewModel;

namespace TallaVo.View.Fichier
{
    /// <summary>
    /// Logique d'interaction pour CreateUser.xaml
    /// </summary>
    public partial class CreateUser : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; the screen needs no further setup here.
        /// </summary>
        public CreateUser()
        {
            InitializeComponent();
        }
    }
}
