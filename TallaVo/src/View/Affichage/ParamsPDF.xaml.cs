using System.Windows.Controls;

namespace TallaVo.View.Affichage
{
    /// <summary>
    /// Logique d'interaction pour ParamsPDF.xaml
    /// </summary>
    public partial class ParamsPDF : UserControl
    {
        public ParamsPDF()
        {
            InitializeComponent();
        }
    }
}
