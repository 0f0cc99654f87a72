using System.Windows.Controls;

namespace TallaVo.View.Profil
{
    /// <summary>
    /// Logique d'interaction pour UserParametres.xaml
    /// </summary>
    public partial class UserParametres : UserControl
    {
        public UserParametres()
        {
            InitializeComponent();
        }
    }
}
