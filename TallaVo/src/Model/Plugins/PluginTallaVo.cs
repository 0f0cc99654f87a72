/*
 * Implements IPlugin as a plain holder: the version, view element, both names and the view model
 * are stored and returned exactly as a caller sets them, with no checks. PDF output is switched
 * off, because CanPrintPdf returns false and PrintPdf has an empty body.
 */
using System;
using ITallaVo.Interfaces;
using System.Windows;

namespace TallaVo.Model.Plugins
{
    public class PluginTallaVo: IPlugin
    {
        #region attributs

        Version _version;
        FrameworkElement _pluginView;
        string _nom;
        string _nomMenu;
        AbsTallaVoViewModel _viewModelPlugin;

        #endregion

        #region accesseurs

        public Version CurrentVersionPlugin
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Despite its name this is a settable property, not a method; it returns the last assigned
        /// element, or null until one is set.
        /// </summary>
        public FrameworkElement GetPluginView
        {
            get { return _pluginView; }
            set { _pluginView = value; }
        }

        public string Name
        {
            get { return _nom; }
            set { _nom = value; }
        }


        public string NameMenu
        {
            get { return _nomMenu; }
            set { _nomMenu = value; }
        }

        public AbsTallaVoViewModel ViewModelPlugin
        {
            get { return _viewModelPlugin; }
            set { _viewModelPlugin = value; }
        }


        public bool CanPrintPdf
        {
            get { return false; }
        }

        #endregion

        public void PrintPdf()
        {
        }
    }
}
