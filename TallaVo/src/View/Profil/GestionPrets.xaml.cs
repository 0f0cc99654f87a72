using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionPrets.xaml
    /// </summary>
    public partial class GestionPrets : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; the screen needs no further setup here.
        /// </summary>
        public GestionPrets()
        {
            InitializeComponent();
        }
    }
}
