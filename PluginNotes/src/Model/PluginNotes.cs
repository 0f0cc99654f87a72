/*
 * Hooks the notes tool into the host through IPlugin: it names the tool, places it in the OUTILS
 * menu and builds a new NotesManager view on each GetPluginView read.
 */
using ITallaVo.Interfaces;
using PluginNotes.View;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PluginNotes.Model
{
    public class PluginNotes : IPlugin
    {
        public Version CurrentVersionPlugin
        {
            get { return new Version(2, 0); }
        }

        public FrameworkElement GetPluginView
        {
            get { return new NotesManager(); }
        }

        public String Name
        {
            get { return "Mes notes"; }
        }

        public String NameMenu
        {
            get { return ITallaVo.Model.InfosMenuTallaVo.OUTILS; }
        }

        public bool CanPrintPdf
        {
            get { return true; }
        }

        public void PrintPdf()
        {
           // The int payload is not used; only the "Pdf note" token matters, and
           // NotesManagerViewModel listens on it to build the PDF.
           GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(1, "Pdf note");
        }
    }
}
