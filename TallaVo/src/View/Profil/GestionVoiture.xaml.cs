using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour GestionVoiture.xaml
    /// </summary>
    public partial class GestionVoiture : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; nothing else is initialised in code.
        /// </summary>
        public GestionVoiture()
        {
            InitializeComponent();
        }

    }
}
