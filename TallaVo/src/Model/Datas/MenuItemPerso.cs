/*
 * A menu entry whose header, tooltip and enabled state raise change notifications for binding, and
 * whose children form a tree of the same type. The Charger command hands a click to the messenger,
 * so whoever registered for LOAD_MENU or LOAD_PLUGIN does the actual loading. The constructors
 * chain, each adding one value, so every entry starts enabled with an empty child list and a ready
 * command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;
using TallaVo.Model.Plugins;

namespace TallaVo.Model.Datas
{
    /// <summary>
    /// Item of the main window's menus. A click on an item of the application (PluginTallaVo)
    /// sends LOAD_MENU, a click on an external plugin sends LOAD_PLUGIN; an item without plugin
    /// only groups its children.
    /// </summary>
    public class MenuItemPerso : ObservableObject
    {
        #region attributs

        string _header;
        string _toolTip;
        bool _isEnabled;
        IPlugin _plugin;
        ObservableCollection<MenuItemPerso> _children;
        ICommand _charger;

        #endregion


        #region constructeurs

        /// <summary>
        /// Every other constructor chains here, so the child list and the command always exist;
        /// AjouterChild relies on the collection already being there.
        /// </summary>
        public MenuItemPerso()
        {
            IsEnabled = true;
            Children = new ObservableCollection<MenuItemPerso>();
            Charger = new RelayCommand(ChargerPlugin);
        }

        public MenuItemPerso(string header, IPlugin plugin)
            : this()
        {
            Header = header;
            Plugin = plugin;
        }

        public MenuItemPerso(string header, IPlugin plugin, string toolTip)
            : this(header, plugin)
        {
            ToolTip = toolTip;
        }

        /// <summary>
        /// isEnabled is applied last and overrides the true set by the base constructor.
        /// </summary>
        public MenuItemPerso(string header, IPlugin plugin, string toolTip, bool isEnabled)
            : this(header, plugin, toolTip)
        {
            IsEnabled = isEnabled;
        }

        #endregion


        #region accesseurs

        public string Header
        {
            get { return _header; }
            set { _header = value; RaisePropertyChanged("Header"); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; RaisePropertyChanged("ToolTip"); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        public IPlugin Plugin
        {
            get { return _plugin; }
            // Plugin, Children and Charger raise no change notification, so replacing them after
            // binding does not refresh the view.
            set { _plugin = value; }
        }

        public ObservableCollection<MenuItemPerso> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        public ICommand Charger
        {
            get { return _charger; }
            set { _charger = value; }
        }

        #endregion


        #region methodes

        public void AjouterChild(MenuItemPerso child)
        {
            Children.Add(child);
        }

        private void ChargerPlugin()
        {
            // The PluginTallaVo test comes first, so host entries go to LOAD_MENU typed as
            // PluginTallaVo. Any other non-null plugin goes to LOAD_PLUGIN typed as IPlugin. A
            // null plugin sends nothing, which makes a grouping entry inert on click.
            if (Plugin is PluginTallaVo)
            {
                Messenger.Default.Send<PluginTallaVo>((PluginTallaVo)Plugin, MessengerManager.LOAD_MENU);
            }
            else if (Plugin != null)
            {
                Messenger.Default.Send<IPlugin>(Plugin, MessengerManager.LOAD_PLUGIN);
            }
        }

        #endregion

    }
}
