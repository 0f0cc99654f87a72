using System.Windows.Controls;

namespace TallaVo.View
{
    /// <summary>
    /// Logique d'interaction pour PluginAffiche.xaml
    /// </summary>
    public partial class PluginAffiche : UserControl
    {
        /// <summary>
        /// Only loads the compiled XAML; this control adds no code-behind logic.
        /// </summary>
        public PluginAffiche()
        {
            InitializeComponent();
        }
    }
}
