using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionComptes.xaml
    /// </summary>
    public partial class GestionComptes : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; nothing else is initialised in code.
        /// </summary>
        public GestionComptes()
        {
            InitializeComponent();
        }

    }
}
