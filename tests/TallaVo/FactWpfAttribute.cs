using System;
using Xunit;

namespace TallaVo.Tests.TallaVo
{
    /// <summary>
    /// Test qui crée des plug-ins : toute classe IPlugin expose un FrameworkElement, que Mono ne
    /// peut pas charger (pas de WPF). Le test est ignoré là où WPF manque.
    /// </summary>
    public sealed class FactWpfAttribute : FactAttribute
    {
        public FactWpfAttribute()
        {
            if (Type.GetType("System.Windows.FrameworkElement, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "WPF absent (Mono) : aucun plug-in ne peut être chargé";
        }
    }
}
