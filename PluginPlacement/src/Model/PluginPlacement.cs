/*
 * Describes the bank placements management plugin, listed under the tools menu, at version 2.0
 * with a GestionPlacements view built on demand. It reports PDF support and, when asked to print,
 * broadcasts a message instead of calling any view directly.
 */
using System;
using ITallaVo.Interfaces;
using System.Windows;
using PluginPlacement.View;
using ITallaVo.Model;
using GalaSoft.MvvmLight.Messaging;

namespace PluginPlacement.Model
{
    public class PluginPlacement : IPlugin
    {
        public System.Version CurrentVersionPlugin
        {
            get 
            {
                return new Version(2, 0);
            }
        }

        public System.Windows.FrameworkElement GetPluginView
        {
            get 
            {
                // Every read creates a fresh view, so state is not kept between reads.
                return new GestionPlacements();
            }
        }

        public string Name
        {
            get 
            {
                return "Mes placements bancaires";
            }
        }

        public string NameMenu
        {
            get 
            {
                return InfosMenuTallaVo.OUTILS;
            }
        }

        public bool CanPrintPdf
        {
            get
            {
                return true;
            }
        }

        public void PrintPdf()
        {
            // Sent through the MVVM Light default messenger, so only recipients registered for int
            // messages with this exact token receive it, and nothing happens if none is
            // registered.
            Messenger.Default.Send<int>(1, "Pdf placements");
        }
    }
}
