/*
 * Describes a plugin for encoding a bank placement, listed under the encoding menu. It reports
 * version 1.0, a display name and a view built on demand, and says it offers no PDF output.
 */
using System;
using System.Text;
using ITallaVo.Interfaces;
using System.Windows;
using PluginPlacement.View;
using ITallaVo.Model;

namespace PluginPlacement.Model
{
    public class PluginEncodagePlacement : IPlugin
    {
        public System.Version CurrentVersionPlugin
        {
            get 
            {
                // A new Version is built on every read, so compare values with Version equality,
                // not by reference.
                return new Version(1, 0);
            }
        }

        public System.Windows.FrameworkElement GetPluginView
        {
            get 
            {
                // Each read builds a new EncodagePlacement, so two reads of this property give two
                // separate views that share no state.
                return new EncodagePlacement();
            }
        }

        public string Name
        {
            get 
            {
                return "Encoder un placement bancaire";
            }
        }

        public string NameMenu
        {
            get 
            {
                return InfosMenuTallaVo.ENCODAGE;
            }
        }

        public bool CanPrintPdf
        {
            get
            {
                return false;
            }
        }

        public void PrintPdf()
        {
            
        }
    }
}
