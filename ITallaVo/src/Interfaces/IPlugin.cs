/*
 * Describes a plugin by name, version and menu label, exposes its WPF view as a FrameworkElement,
 * and declares PDF printing behind a Boolean capability flag.
 */
using System;
using System.Windows;

namespace ITallaVo.Interfaces
{
    public interface IPlugin
    {
        string Name { get; }
        Version CurrentVersionPlugin { get; }
        FrameworkElement GetPluginView { get; }
        String NameMenu { get; }
        Boolean CanPrintPdf { get; }

        void PrintPdf();
    }
}
