// Stand-in des éléments visuels de WPF (PresentationFramework) pour les tests sous Mono : IPlugin rend
// ses vues sous FrameworkElement, et les vues des plug-ins sont des UserControl et des Window (celle du patch a une ProgressBar) ; sans
// ces types, aucun assemblage de plug-in ne se charge. Ils ne montrent rien.
namespace System.Windows
{
    public class FrameworkElement
    {
    }

    public class Window : FrameworkElement
    {
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
    }

    public class ProgressBar : FrameworkElement
    {
    }
}
