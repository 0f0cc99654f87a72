/*
 * Runs the main window. At startup it checks the stored application version and does first-install
 * or maintenance work, creates every screen view model through SimpleIoc, loads external plugins,
 * and builds the menu bar from built-in entries plus those plugins. Menu clicks arrive as
 * LOAD_MENU messages. They are routed first by the entry's NameMenu string, then by comparing its
 * ViewModelPlugin with the SimpleIoc instances, and the matching handler replaces CurrentVMenu.
 * Login state, the current user and a simulation flag are shared with the menus. A one-second
 * dispatcher timer alternates a clock and a date in HActu.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using TallaVo.Model.Plugins;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ServicesGeneraux.Interfaces;
using TallaVo.Languages;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Controls;
using TallaVo.Model.Datas;
using TallaVo.ViewModel.Fichier;
using TallaVo.ViewModel.Profil;
using TallaVo.ViewModel.Encodages;
using TallaVo.ViewModel.Affichage;
using TallaVo.ViewModel.Outils;
using TallaVo.ViewModel.Historique;
using TallaVo.ViewModel.Help;

namespace TallaVo.ViewModel
{
    /// <summary>
    /// Overrides CanCreatePDF and CreatePDF from the same base class as the screens it hosts. It
    /// also serves as the ViewModelPlugin of the menu entries it handles itself, such as close,
    /// PDF, data location and user manual.
    /// </summary>
    public class MainViewModel : AbsTallaVoViewModel
    {
        #region ATTRIBUTS

        /// <summary>
        /// Backing store for CurseurApp. It is set once in the constructor from a resource stream
        /// and is not replaced anywhere else in this class.
        /// </summary>
        private Cursor curseurApp;

        //Timer pour l'heure
        private int nbFoisTimer;
        /// <summary>
        /// Clock text. GestionTimerHour rebuilds it from an empty string on every tick, as
        /// zero-padded hour:minute:second or day/month/year.
        /// </summary>
        private String hActu;
        /// <summary>
        /// Window caption made of product name, version and the localized main-window label. The
        /// constructor sets it and InitLanguages recomputes it.
        /// </summary>
        private string titleWindow;
        /// <summary>
        /// Null until the first StartTimerHour call, which is why StopTimerHour checks it before
        /// stopping. Each start creates a new timer object.
        /// </summary>
        private DispatcherTimer timerHour;

        /// <summary>
        /// One menu item per external plugin returned by the loader. BuildMenu reads this
        /// collection on every rebuild and files each item under a menu by its plugin's NameMenu.
        /// </summary>
        private ObservableCollection<MenuItemPerso> availablePlugins;
        /// <summary>
        /// Top-level menu collections. BuildMenu replaces them with new instances instead of
        /// clearing them, so a reference taken before a rebuild keeps pointing at the old items.
        /// </summary>
        private ObservableCollection<MenuItemPerso> menuItemFichier;
        private ObservableCollection<MenuItemPerso> menuItemEncodage;
        private ObservableCollection<MenuItemPerso> menuItemAffichage;
        private ObservableCollection<MenuItemPerso> menuItemOutils;
        private ObservableCollection<MenuItemPerso> menuItemProfil;
        private ObservableCollection<MenuItemPerso> menuItemHelp;
        /// <summary>
        /// Parent entries that hold child items added with AjouterChild. BuildMenu nests Details
        /// and Historique under Affichage and the bank-operation parent under Encodage.
        /// </summary>
        private MenuItemPerso menuItemDetails;
        private MenuItemPerso menuItemHistorique;
        private MenuItemPerso menuItemEncodageOpeBanc;

        /// <summary>
        /// The screen currently shown. Its CanCreatePDF decides whether the Fichier PDF entry is
        /// enabled, and its CreatePDF runs when that entry is chosen.
        /// </summary>
        private AbsTallaVoViewModel currentVMenu;
        /// <summary>
        /// Login flag. Setting it to false also replaces the user and broadcasts LOGOUT, so it is
        /// more than a plain flag.
        /// </summary>
        private bool isLogin;
        /// <summary>
        /// True while the clock shows the time and false while it shows the date. GestionTimerHour
        /// flips it when its tick countdown reaches zero.
        /// </summary>
        private bool isHour;
        /// <summary>
        /// Simulation mode. InitPrevisionFinanciere sets it and GestionPreparationSimulation clears
        /// it. BuildMenu reads it to decide which of the two simulation entries is enabled in a
        /// rebuilt menu.
        /// </summary>
        private bool isSimulation;

        /// <summary>
        /// Not null once the constructor has run, because its IsLogin = false step assigns a
        /// placeholder profile user.
        /// </summary>
        private User currentUser;
        /// <summary>
        /// Assigned by HandlePluginMaintenance during the update check and then again by
        /// InitPlugins, so the loader kept afterwards is the one from InitPlugins.
        /// </summary>
        private PluginsLoader pluginLoader;

        //items principaux intégrés dans l'appli
        private PluginTallaVo itemCreateUser;
        /// <summary>
        /// Built-in menu entries. CreateMenuPrincipal creates each one and binds it to a SimpleIoc
        /// view model, or to this object for the entries handled here. HandleLabelsMenuPrincipal
        /// then gives each its label and its menu.
        /// </summary>
        private PluginTallaVo itemDetailsCategorie;
        private PluginTallaVo itemDetailsCompte;
        private PluginTallaVo itemDetailsVoiture;
        private PluginTallaVo itemDetailsLeveePoubelle;
        private PluginTallaVo itemEncodageMvtBancaire;
        private PluginTallaVo itemEncodageMvtBancaireInterne;
        private PluginTallaVo itemNewSimulation;
        private PluginTallaVo itemEncodageSimulation;
        private PluginTallaVo itemGestionCompte;
        private PluginTallaVo itemGestionDechets;
        private PluginTallaVo itemEncodageMvtBancaireAuto;
        private PluginTallaVo itemSituationFinances;
        private PluginTallaVo itemStatistiques;
        private PluginTallaVo itemUserParametres;
        private PluginTallaVo itemCalculateurMonnaie;
        private PluginTallaVo itemEncodageLevee;
        private PluginTallaVo itemGestionCategorie;
        private PluginTallaVo itemGestionVoiture;
        private PluginTallaVo itemEcranConnexion;
        private PluginTallaVo itemHistoriqueAuto;
        private PluginTallaVo itemHistoriqueCpteBanc;
        /// <summary>
        /// The close, PDF, data-location and user-manual entries point at this view model. The
        /// handlers therefore cannot tell them apart by instance and compare their Name instead.
        /// </summary>
        private PluginTallaVo itemCloseApp;
        private PluginTallaVo itemGestionTemplateBancaire;
        private PluginTallaVo itemCreatePDF;
        private PluginTallaVo itemContactSupport;
        private PluginTallaVo itemShowOutputParams;
        private PluginTallaVo itemCalculateurSalaire;
        private PluginTallaVo itemGestionDepensesPrevues;
        private PluginTallaVo itemRecapDepensesPrevues;
        private PluginTallaVo itemShowUserManuel;
        private PluginTallaVo itemRecapPrets;
        private PluginTallaVo itemHistoriquePrets;
        private PluginTallaVo itemGestionPrets;
        #endregion

        #region CONSTRUCTEURS

        /// <summary>
        /// The order matters. InitPlugins must run before CreateMenuPrincipal, because BuildMenu
        /// reads AvailablePlugins. CreateMenuPrincipal must run before the PDF line at the end,
        /// because that line indexes MenuItemFichier.
        /// </summary>
        public MainViewModel()
        {
            //Création du titre de la fenêtre
            TitleWindow = HostProvider.NAME + " " + HostProvider.VERSION + " - " + lang.MainWindow;

            //Check version et lancement génération BD (Si besoins )
            HandleUpdate();

            //Enregistrement des messages
            RegisterMessengers();

            //Init de tous les viewModels
            InitAllViewModel();

            //Lancement des plugins
            InitPlugins();

            //création du menu principal
            CreateMenuPrincipal();

            //démarrage du timer
            StartTimerHour();

            //Simulation
            this.isSimulation = false;

            //Remise à jour du login
            IsLogin = false;

            //Récupération du curseur WPF
            CurseurApp = new Cursor(new MemoryStream(TallaVo.Properties.Resources.Fleche));

            // BuildMenu always appends the "Créer PDF" item and then the close item last in the
            // Fichier menu, so Count - 2 is the PDF item whatever plugins were added before them.
            // At this point CurrentVMenu is the login screen left by InitAllViewModel.
            MenuItemFichier.ElementAt(MenuItemFichier.Count - 2).IsEnabled = CurrentVMenu.CanCreatePDF;
        }

        #endregion

        #region ACCESSEURS

        /// <summary>
        /// Curseur de l'appli
        /// </summary>
        public Cursor CurseurApp
        {
            get { return curseurApp; }
            set
            {
                curseurApp = value;
                RaisePropertyChanged("CurseurApp");
            }
        }

        /// <summary>
        /// Profil entry for adding a loan. ManageMenuProfil matches it by its view model instance
        /// and calls ExecuterGestionPrets.
        /// </summary>
        public PluginTallaVo ItemGestionPrets
        {
            get { return itemGestionPrets; }
            set
            {
                itemGestionPrets = value;
                RaisePropertyChanged("ItemGestionPrets");
            }
        }

        /// <summary>
        /// Historique entry. ManageMenuHistorique matches its HistoriquePretsViewModel instance and
        /// shows that screen without sending any read message first.
        /// </summary>
        public PluginTallaVo ItemHistoriquePrets
        {
            get { return itemHistoriquePrets; }
            set
            {
                itemHistoriquePrets = value;
                RaisePropertyChanged("ItemHistoriquePrets");
            }
        }

        /// <summary>
        /// Affichage entry for current loans, routed by ManageMenuAffichage to
        /// GestionAfficherRecapPrets.
        /// </summary>
        public PluginTallaVo ItemRecapPrets
        {
            get { return itemRecapPrets; }
            set
            {
                itemRecapPrets = value;
                RaisePropertyChanged("ItemRecapPrets");
            }
        }

        /// <summary>
        /// Affichage entry for planned expenses. Its label is a fixed French literal, so a language
        /// change leaves it unchanged.
        /// </summary>
        public PluginTallaVo ItemRecapDepensesPrevues
        {
            get { return itemRecapDepensesPrevues; }
            set
            {
                itemRecapDepensesPrevues = value;
                RaisePropertyChanged("ItemRecapDepensesPrevues");
            }
        }

        /// <summary>
        /// Profil entry for planned operations, routed to GestionDepensesPrevues. Its label is also
        /// a literal.
        /// </summary>
        public PluginTallaVo ItemGestionDepensesPrevues
        {
            get { return itemGestionDepensesPrevues; }
            set
            {
                itemGestionDepensesPrevues = value;
                RaisePropertyChanged("ItemGestionDepensesPrevues");
            }
        }

        /// <summary>
        /// Outils entry. HandleLabelsMenuPrincipal gives it a literal French label rather than a
        /// lang resource, unlike the other calculator entry.
        /// </summary>
        public PluginTallaVo ItemCalculateurSalaire
        {
            get { return itemCalculateurSalaire; }
            set
            {
                itemCalculateurSalaire = value;
                RaisePropertyChanged("ItemCalculateurSalaire");
            }
        }

        /// <summary>
        /// Help entry bound to this object. ManageMenuHelp recognises it only by its literal name
        /// and then shows the data-location message.
        /// </summary>
        public PluginTallaVo ItemShowOutputParams
        {
            get { return itemShowOutputParams; }
            set
            {
                itemShowOutputParams = value;
                RaisePropertyChanged("ItemShowOutputParams");
            }
        }

        /// <summary>
        /// Help entry bound to this object. ManageMenuHelp recognises it by its literal name and
        /// opens the PDF manual.
        /// </summary>
        public PluginTallaVo ItemShowUserManuel
        {
            get { return itemShowUserManuel; }
            set
            {
                itemShowUserManuel = value;
                RaisePropertyChanged("ItemShowUserManuel");
            }
        }

        /// <summary>
        /// Help entry routed by instance to ContactSupportViewModel. The same screen is also opened
        /// by SEND_ERROR_MAIL messages.
        /// </summary>
        public PluginTallaVo ItemContactSupport
        {
            get { return itemContactSupport; }
            set
            {
                itemContactSupport = value;
                RaisePropertyChanged("ItemContactSupport");
            }
        }

        /// <summary>
        /// Historique entry. Choosing it switches to the account history screen and then asks that
        /// screen to read old accounts.
        /// </summary>
        public PluginTallaVo ItemHistoriqueCpteBanc
        {
            get { return itemHistoriqueCpteBanc; }
            set
            {
                itemHistoriqueCpteBanc = value;
                RaisePropertyChanged("ItemHistoriqueCpteBanc");
            }
        }

        /// <summary>
        /// Last item of the Fichier menu. ManageMenuFichier treats any item owned by this object
        /// whose name is not the PDF label as this close entry.
        /// </summary>
        public PluginTallaVo ItemCloseApp
        {
            get { return itemCloseApp; }
            set
            {
                itemCloseApp = value;
                RaisePropertyChanged("ItemCloseApp");
            }
        }

        public PluginTallaVo ItemGestionTemplateBancaire
        {
            get { return itemGestionTemplateBancaire; }
            set
            {
                itemGestionTemplateBancaire = value;
                RaisePropertyChanged("ItemGestionTemplateBancaire");
            }
        }

        /// <summary>
        /// Its menu item sits at Count - 2 in Fichier. Its IsEnabled is copied from
        /// CurrentVMenu.CanCreatePDF after navigation through ChargerMenu, StartConnexion and
        /// ChargerPlugin.
        /// </summary>
        public PluginTallaVo ItemCreatePDF
        {
            get { return itemCreatePDF; }
            set
            {
                itemCreatePDF = value;
                RaisePropertyChanged("ItemCreatePDF");
            }
        }

        public PluginTallaVo ItemGestionDechets
        {
            get { return itemGestionDechets; }
            set
            {
                itemGestionDechets = value;
                RaisePropertyChanged("ItemGestionDechets");
            }
        }

        public PluginTallaVo ItemEncodageMvtBancaireAuto
        {
            get { return itemEncodageMvtBancaireAuto; }
            set
            {
                itemEncodageMvtBancaireAuto = value;
                RaisePropertyChanged("ItemEncodageMvtBancaireAuto");
            }
        }

        public PluginTallaVo ItemSituationFinances
        {
            get { return itemSituationFinances; }
            set
            {
                itemSituationFinances = value;
                RaisePropertyChanged("ItemSituationFinances");
            }
        }

        public PluginTallaVo ItemStatistiques
        {
            get { return itemStatistiques; }
            set
            {
                itemStatistiques = value;
                RaisePropertyChanged("ItemStatistiques");
            }
        }

        public PluginTallaVo ItemUserParametres
        {
            get { return itemUserParametres; }
            set
            {
                itemUserParametres = value;
                RaisePropertyChanged("ItemUserParametres");
            }
        }

        public PluginTallaVo ItemCalculateurMonnaie
        {
            get { return itemCalculateurMonnaie; }
            set
            {
                itemCalculateurMonnaie = value;
                RaisePropertyChanged("ItemCalculateurMonnaie");
            }
        }

        public PluginTallaVo ItemEncodageLevee
        {
            get { return itemEncodageLevee; }
            set
            {
                itemEncodageLevee = value;
                RaisePropertyChanged("ItemEncodageLevee");
            }
        }

        public PluginTallaVo ItemGestionCategorie
        {
            get { return itemGestionCategorie; }
            set
            {
                itemGestionCategorie = value;
                RaisePropertyChanged("ItemGestionCategorie");
            }
        }

        public PluginTallaVo ItemGestionVoiture
        {
            get { return itemGestionVoiture; }
            set
            {
                itemGestionVoiture = value;
                RaisePropertyChanged("ItemGestionVoiture");
            }
        }

        /// <summary>
        /// Fichier entry for the login screen. Choosing it logs the user out before that screen is
        /// shown.
        /// </summary>
        public PluginTallaVo ItemEcranConnexion
        {
            get { return itemEcranConnexion; }
            set
            {
                itemEcranConnexion = value;
                RaisePropertyChanged("ItemEcranConnexion");
            }
        }

        public PluginTallaVo ItemHistoriqueAuto
        {
            get { return itemHistoriqueAuto; }
            set
            {
                itemHistoriqueAuto = value;
                RaisePropertyChanged("ItemHistoriqueAuto");
            }
        }

        public PluginTallaVo ItemEncodageMvtBancaireInterne
        {
            get { return itemEncodageMvtBancaireInterne; }
            set
            {
                itemEncodageMvtBancaireInterne = value;
                RaisePropertyChanged("ItemEncodageMvtBancaireInterne");
            }
        }

        /// <summary>
        /// Outils entry enabled only outside simulation. InitPrevisionFinanciere and
        /// GestionPreparationSimulation toggle its enabled state in place.
        /// </summary>
        public PluginTallaVo ItemNewSimulation
        {
            get { return itemNewSimulation; }
            set
            {
                itemNewSimulation = value;
                RaisePropertyChanged("ItemNewSimulation");
            }
        }

        /// <summary>
        /// Encodage entry enabled only during simulation. Choosing it runs InitPrevisionFinanciere,
        /// the same method as a PREVISION_FINANCIERE_START message.
        /// </summary>
        public PluginTallaVo ItemEncodageSimulation
        {
            get { return itemEncodageSimulation; }
            set
            {
                itemEncodageSimulation = value;
                RaisePropertyChanged("ItemEncodageSimulation");
            }
        }

        public PluginTallaVo ItemGestionCompte
        {
            get { return itemGestionCompte; }
            set
            {
                itemGestionCompte = value;
                RaisePropertyChanged("ItemGestionCompte");
            }
        }

        /// <summary>
        /// Fichier entry. Choosing it logs out the current user and then opens the user-creation
        /// screen.
        /// </summary>
        public PluginTallaVo ItemCreateUser
        {
            get { return itemCreateUser; }
            set
            {
                itemCreateUser = value;
                RaisePropertyChanged("ItemCreateUser");
            }
        }

        public PluginTallaVo ItemDetailsCategorie
        {
            get { return itemDetailsCategorie; }
            set
            {
                itemDetailsCategorie = value;
                RaisePropertyChanged("ItemDetailsCategorie");
            }
        }

        public PluginTallaVo ItemDetailsCompte
        {
            get { return itemDetailsCompte; }
            set
            {
                itemDetailsCompte = value;
                RaisePropertyChanged("ItemDetailsCompte");
            }
        }

        public PluginTallaVo ItemDetailsVoiture
        {
            get { return itemDetailsVoiture; }
            set
            {
                itemDetailsVoiture = value;
                RaisePropertyChanged("ItemDetailsVoiture");
            }
        }

        public PluginTallaVo ItemDetailsLeveePoubelle
        {
            get { return itemDetailsLeveePoubelle; }
            set
            {
                itemDetailsLeveePoubelle = value;
                RaisePropertyChanged("ItemDetailsLeveePoubelle");
            }
        }

        public PluginTallaVo ItemEncodageMvtBancaire
        {
            get { return itemEncodageMvtBancaire; }
            set
            {
                itemEncodageMvtBancaire = value;
                RaisePropertyChanged("ItemEncodageMvtBancaire");
            }
        }

        /// <summary>
        /// Recreated by every BuildMenu call with its header and its three bank-operation children
        /// plus any ENCODAGE_OPE_BANC plugins.
        /// </summary>
        public MenuItemPerso MenuItemEncodageOpeBanc
        {
            get { return menuItemEncodageOpeBanc; }
            set
            {
                menuItemEncodageOpeBanc= value;
                RaisePropertyChanged("MenuItemEncodageOpeBanc");
            }
        }

        /// <summary>
        /// Recreated by every BuildMenu call and added near the end of the Affichage collection.
        /// </summary>
        public MenuItemPerso MenuItemDetails
        {
            get { return menuItemDetails; }
            set
            {
                menuItemDetails = value;
                RaisePropertyChanged("MenuItemDetails");
            }
        }

        public MenuItemPerso MenuItemHistorique
        {
            get { return menuItemHistorique; }
            set
            {
                menuItemHistorique = value;
                RaisePropertyChanged("MenuItemHistorique");
            }
        }

        /// <summary>
        /// Retourne la liste des plugins disponibles
        /// </summary>
        public ObservableCollection<MenuItemPerso> AvailablePlugins
        {
            // Replaced by InitPlugins. BuildMenu iterates it, so it must exist before
            // CreateMenuPrincipal triggers the first build.
            get { return availablePlugins; }
            set
            {
                availablePlugins = value;
                RaisePropertyChanged("AvailablePlugins");
            }
        }

        /// <summary>
        /// Help collection: contact support, data location and user manual in that order, followed
        /// by any HELP plugins.
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemHelp
        {
            get { return menuItemHelp; }
            set
            {
                menuItemHelp = value;
                RaisePropertyChanged("MenuItemHelp");
            }
        }

        /// <summary>
        /// MenuItem Fichier (constitué de plugins)
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemFichier
        {
            // Order: create user, login screen, Fichier plugins, PDF, close. Code elsewhere
            // reaches the PDF entry by this position.
            get { return menuItemFichier; }
            set
            {
                menuItemFichier = value;
                RaisePropertyChanged("MenuItemFichier");
            }
        }

        /// <summary>
        /// MenuItem Encodage (Utilisé pour récupérer les itemSource dans le Binding XAML) (constitué de plugins)
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemEncodage
        {
            get { return menuItemEncodage; }
            set
            {
                menuItemEncodage = value;
                RaisePropertyChanged("MenuItemEncodage");
            }
        }

        /// <summary>
        /// MenuItem Affichage (constitué de plugins)
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemAffichage
        {
            get { return menuItemAffichage; }
            set
            {
                menuItemAffichage = value;
                RaisePropertyChanged("MenuItemAffichage");
            }
        }

        /// <summary>
        /// MenuItem Outils (constitué de plugins)
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemOutils
        {
            get { return menuItemOutils; }
            set
            {
                menuItemOutils = value;
                RaisePropertyChanged("MenuItemOutils");
            }
        }

        /// <summary>
        /// MenuItem Profil (constitué de plugins)
        /// </summary>
        public ObservableCollection<MenuItemPerso> MenuItemProfil
        {
            get { return menuItemProfil; }
            set
            {
                menuItemProfil = value;
                RaisePropertyChanged("MenuItemProfil");
            }
        }

        /// <summary>
        /// La vue à afficher actuellement (le model)
        /// </summary>
        public AbsTallaVoViewModel CurrentVMenu
        {
            // Every assignment raises a change notification, even when the same instance is
            // assigned again.
            get { return currentVMenu; }
            set
            {
                currentVMenu = value;
                RaisePropertyChanged("CurrentVMenu");
            }
        }

        //Indique si on peut créer un PDF ou non.
        //Pilote l'accessibilité de l'item de création de PDF (Menu fichier)
        public override bool CanCreatePDF
        {
            // The main view model itself never allows PDF creation.
            get { return false; }
        }

        /// <summary>
        /// Indique si l'utilisateur est connecté ou pas
        /// </summary>
        public bool IsLogin
        {
            get { return isLogin; }
            set
            {
                isLogin = value;
                if (!isLogin)
                {
                    // Every logout, including the one in the constructor, replaces the user with a
                    // profile placeholder and broadcasts LOGOUT.
                    CurrentUser = new User(InfosMenuTallaVo.PROFIL, string.Empty);
                    Messenger.Default.Send(1, MessengerManager.LOGOUT);
                }
                // Raised after the user swap and the LOGOUT message, so a listener reacting to
                // IsLogin already sees the placeholder user.
                RaisePropertyChanged("IsLogin");
            }
        }

        /// <summary>
        /// L'utilisateur connecté
        /// </summary>
        public User CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                RaisePropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// These menu-name constants serve twice: as headers, and as keys compared with each
        /// plugin's NameMenu in ChargerMenu and BuildMenu.
        /// </summary>
        public String MenuFichier
        {
            get { return InfosMenuTallaVo.FICHIER; }
        }

        public String MenuEncodage
        {
            get { return InfosMenuTallaVo.ENCODAGE; }
        }

        public String MenuAffichage
        {
            get { return InfosMenuTallaVo.AFFICHAGE; }
        }

        public String MenuOutils
        {
            get { return InfosMenuTallaVo.OUTILS; }
        }

        public String MenuDetails
        {
            get { return InfosMenuTallaVo.DETAILS; }
        }

        public String MenuEncodageOpeBanc
        {
            get { return InfosMenuTallaVo.ENCODAGE_OPE_BANC; }
        }

        public String MenuHistorique
        {
            get { return InfosMenuTallaVo.HISTORIQUE; }
        }

        public String MenuHelp
        {
            get { return InfosMenuTallaVo.HELP; }
        }

        /// <summary>
        /// GestionTimerHour writes this several times per tick, and each write raises a
        /// notification.
        /// </summary>
        public String HActu
        {
            get { return hActu; }
            set
            {
                hActu = value;
                RaisePropertyChanged("HActu");
            }
        }

        /// <summary>
        /// Set through the property so that a change notification is raised. InitLanguages relies
        /// on this after writing the field directly.
        /// </summary>
        public string TitleWindow
        {
            get { return titleWindow; }
            set
            {
                titleWindow = value;
                RaisePropertyChanged("TitleWindow");
            }
        }
        #endregion

        #region METHODES

        /// <summary>
        /// Subscribes to the messenger tokens this view model reacts to. MVVM Light matches on both
        /// the message type and the token, so a sender must use the same generic type, such as int
        /// for CHANGE_LANGUAGE. The constructor calls this after HandleUpdate, so messages sent
        /// during the update check are not received.
        /// </summary>
        private void RegisterMessengers()
        {
            // The error payload is ignored. Any error-mail request just opens the support screen.
            Messenger.Default.Register<TallaVoException>(this, MessengerManager.SEND_ERROR_MAIL, ex => GestionAfficherSupport());
            Messenger.Default.Register<int>(this, MessengerManager.CHANGE_LANGUAGE, val => InitLanguages());
            // The only handler besides LOAD_MENU that uses its payload. The chosen user becomes
            // CurrentUser before login is switched on.
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, newUser => StartConnexion(newUser));
            Messenger.Default.Register<int>(this, MessengerManager.CREATE_USER, x => GestionNewUser());
            // Leaves simulation mode through the same method as the Outils simulator entry.
            Messenger.Default.Register<int>(this, MessengerManager.STOP_SIMULATION, x => GestionPreparationSimulation());
            Messenger.Default.Register<PrevisionFinanciere>(this, MessengerManager.PREVISION_FINANCIERE_START, prevision => InitPrevisionFinanciere());
            Messenger.Default.Register<IPlugin>(this, MessengerManager.LOAD_PLUGIN, plugin => ChargerPlugin());
            // Entry point for every menu click. The clicked PluginTallaVo goes to ChargerMenu.
            Messenger.Default.Register<PluginTallaVo>(this, MessengerManager.LOAD_MENU, plugin => ChargerMenu(plugin));
            // The search object is not used. The request only switches to the category details
            // screen.
            Messenger.Default.Register<SearchCategoryObject>(this, MessengerManager.START_SEARCH_CATEGORY, sco => GestionDetailsCategorie());
        }

        /// <summary>
        /// Gère le changement de langue de l'application
        /// </summary>
        private void InitLanguages()
        {
            // The field is written and then the property is given the same value. The property
            // write is what raises the TitleWindow notification.
            this.titleWindow = HostProvider.NAME + " " + HostProvider.VERSION + " - " + lang.MainWindow;
            this.TitleWindow = this.titleWindow;
            // Renames all built-in entries and rebuilds every menu collection. State set directly
            // on the old items, such as the PDF entry's IsEnabled, is not set again by this
            // method.
            HandleLabelsMenuPrincipal();
        }

        /// <summary>
        /// Aiguilleur pour le chargement d'un vm en fonction d'un item d'un menu
        /// </summary>
        /// <param name="plugin"></param>
        private void ChargerMenu(PluginTallaVo plugin)
        {
            // Routes by menu string, then each Manage method compares view model instances. An
            // entry whose NameMenu matches none of the nine constants reaches no handler, and only
            // the PDF refresh below runs.
            if (plugin.NameMenu == InfosMenuTallaVo.FICHIER)
            {
                ManageMenuFichier(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.ENCODAGE_OPE_BANC)
            {
                ManageMenuOpeBancaire(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.AFFICHAGE)
            {
                ManageMenuAffichage(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.DETAILS)
            {
                ManageMenuDetails(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.OUTILS)
            {
                ManageMenuOutils(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.PROFIL)
            {
                ManageMenuProfil(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.HISTORIQUE)
            {
                ManageMenuHistorique(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.ENCODAGE)
            {
                ManageMenuEncodage(plugin);
            }
            else if (plugin.NameMenu == InfosMenuTallaVo.HELP)
            {
                ManageMenuHelp(plugin);
            }

            //déclenche l'affichage du bouton "Créer pdf" dans le menu fichier
            MenuItemFichier.ElementAt(MenuItemFichier.Count - 2).IsEnabled = CurrentVMenu.CanCreatePDF;
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item d'encodage choisi
        /// </summary>
        private void ManageMenuEncodage(PluginTallaVo plugin)
        {
            // These are identity comparisons against the instances held by SimpleIoc. A plugin
            // whose view model was built any other way matches no branch and nothing happens.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<EncodageLeveesViewModel>())
            {
                // Waste collection encoding. A plugin filed under ENCODAGE with any other view
                // model does nothing here.
                GestionEncoderLeveePoubelle();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>())
            {
                // Unlike the other entries, this one also enters simulation mode and toggles two
                // menu items before switching screen.
                InitPrevisionFinanciere();
            }

        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item de "Historique" choisi
        /// </summary>
        private void ManageMenuHistorique(PluginTallaVo plugin)
        {
            // Vehicle and account history send a read message after the switch. The loan history
            // branch only switches.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<HistoriqueVoitureViewModel>())
            {
                GestionHistoriqueVoiture();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<HistoriqueCompteViewModel>())
            {
                GestionHistoriqueCompte();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<HistoriquePretsViewModel>())
            {
                GestionHistoriquePrets();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item du menu "Profil" choisi
        /// </summary>
        private void ManageMenuProfil(PluginTallaVo plugin)
        {
            // Eight profile screens. Every branch below only replaces CurrentVMenu.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionComptesViewModel>())
            {
                ExecuterGestionCompte();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionCategoriesViewModel>())
            {
                ExecuterGestionCategories();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionVoituresViewModel>())
            {
                ExecuterGestionAuto();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionDechetsViewModel>())
            {
                GestionParametresDechets();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<UserParametresViewModel>())
            {
                GestionParametresUser();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionTemplateBancaireViewModel>())
            {
                GestionTemplateBancaire();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionDepensesPrevuesViewModel>())
            {
                GestionDepensesPrevues();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<GestionPretsViewModel>())
            {
                ExecuterGestionPrets();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item du menu "Outils" choisi
        /// </summary>
        private void ManageMenuOutils(PluginTallaVo plugin)
        {
            // The simulator entry leaves simulation mode and returns to the setup screen, whether
            // or not simulation was active, and then sends READ_SIMULATIONS.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>())
            {
                GestionPreparationSimulation();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<CalculateurMonnaieViewModel>())
            {
                GestionCalculMonnaie();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<CalculateurSalaireNetViewModel>())
            {
                GestionCalculSalaireNet();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item "Details" choisi
        /// </summary>
        private void ManageMenuDetails(PluginTallaVo plugin)
        {
            // Of the four details handlers, only the waste one sends an initialisation message
            // before switching. The others only switch.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<DetailsCategorieViewModel>())
            {
                GestionDetailsCategorie();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<DetailsCompteViewModel>())
            {
                GestionDetailsCompte();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<DetailsVoitureViewModel>())
            {
                GestionDetailsCar();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<DetailsLeveePoubelleViewModel>())
            {
                GestionDetailsPoubelle();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item de "Affichage" choisi
        /// </summary>
        private void ManageMenuAffichage(PluginTallaVo plugin)
        {
            // All four Affichage handlers only replace CurrentVMenu.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<SituationFinancesViewModel>())
            {
                GestionAfficherSituation();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<StatistiquesViewModel>())
            {
                GestionAfficherStats();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<RecapDepensesFuturesViewModel>())
            {
                GestionAfficherRecapDepensesPrevues();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<RecapPretsViewModel>())
            {
                GestionAfficherRecapPrets();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item du menu "Opérations bancaires" choisi
        /// </summary>
        private void ManageMenuOpeBancaire(PluginTallaVo plugin)
        {
            // All three bank-operation handlers only replace CurrentVMenu.
            if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<EncodageMvtBancaireViewModel>())
            {
                GestionOpeBancaire();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<EncodageOperationInterneViewModel>())
            {
                GestionOpeInterne();
            }
            else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<OperationAutoViewModel>())
            {
                GestionOpeAuto();
            }
        }

        /// <summary>
        /// Gère le chargement de la vm en fonction de la vm passée et de l'item du menu "Fichier" choisi
        /// </summary>
        private void ManageMenuFichier(PluginTallaVo plugin)
        {
            // Items owned by this view model ("Créer PDF" and close) are told apart only by their
            // localized Name. Any other item of this kind in the Fichier menu closes the
            // application.
            if (plugin.ViewModelPlugin != this)
            {
                // The login-screen entry logs out first, so the placeholder user and the LOGOUT
                // message come before the screen change.
                if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<EcranConnexionViewModel>())
                {
                    GestionLogOut();
                }
                else if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<CreateUserViewModel>())
                {
                    // The new-user entry goes through the same logout step before the creation
                    // screen opens.
                    GestionNewUser();
                }
            }
            else
            {
                // Compared with the current lang.CreatePDF. HandleLabelsMenuPrincipal renames the
                // item on each language change, so the label and the comparison stay in step.
                if (plugin.Name == lang.CreatePDF)
                {
                    // Delegates to whichever screen is current. The entry is enabled only when
                    // that screen's CanCreatePDF was true at the last refresh.
                    CurrentVMenu.CreatePDF();
                }
                else
                {
                    // Asks for confirmation first. See FermerApplication.
                    FermerApplication();
                }
            }
        }

        /// <summary>
        /// Help entries from other view models are matched by instance. Entries owned by this
        /// object are matched by their fixed French names.
        /// </summary>
        private void ManageMenuHelp(PluginTallaVo plugin)
        {
            if (plugin.ViewModelPlugin != this)
            {
                // A HELP plugin with any other view model does nothing.
                if (plugin.ViewModelPlugin == SimpleIoc.Default.GetInstance<ContactSupportViewModel>())
                {
                    GestionAfficherSupport();
                }
            }
            else
            {
                // These literals must stay identical to the names given in
                // HandleLabelsMenuPrincipal, or the help items do nothing.
                if (plugin.Name == "Où sont mes données?")
                {
                    // An empty custom message shows only the standard data-location text.
                    this.ShowOutputParams(string.Empty);
                }
                else if (plugin.Name == "Manuel utilisateur")
                {
                    // Opens the PDF manual. A failure is handled inside OpenManuelUtilisateur.
                    this.OpenManuelUtilisateur();
                }
            }
        }

        /// <summary>
        /// Three cases. A new data folder sets both flags, writes the version and sends the mail,
        /// but skips maintenance. An existing folder with a missing parameter file does the same
        /// and also runs maintenance, because creationDir is false and versionNOK is true. An
        /// existing file leaves the decision to ConfigureUpdateDecision.
        /// </summary>
        private void HandleUpdate()
        {
            // Both flags start false and are only raised, never lowered, in this method.
            bool mustBeUpdated = false;
            bool versionNOK = false;

            //Check appli version
            bool creationDir = this.CreateDirectoryForDatas();
            // A freshly created data folder, or a missing parameter file, counts as a new install.
            // Both flags become true without reading any version.
            if (!creationDir && ViewModelLocator.ServiceFileXMLHandler.ExistsFile(FilesManager.GetPathFichiers(), FilesManager.GetPathFichiers() + FilesManager.FILEPARAMAPP + FilesManager.XML_CODE))
            {
                // Reached only when the data folder already existed and the parameter file is
                // present.
                Version appVersionFile = ViewModelLocator.ServiceFileXMLHandler.ReadVersionAppComtaGen();
                // Passed by reference. mustBeUpdated becomes true when any compared part differs,
                // and versionNOK only in the cases described on that method.
                this.ConfigureUpdateDecision(ref mustBeUpdated, ref versionNOK, appVersionFile);
            }
            else
            {
                // Treated as a new install. Both flags become true without any version being read.
                versionNOK = true;
                mustBeUpdated = true;
            }

            // When nothing differs, no file is written, no mail is sent and the MustBeUpdated
            // setting is left untouched.
            if (mustBeUpdated)
            {
                // The running version is written before any maintenance, so the next start
                // compares against it.
                ViewModelLocator.ServiceFileXMLHandler.WriteFileVersionAppTallaVo(HostProvider.VERSION);

                // Sent on every run where mustBeUpdated is true, which includes version changes
                // and not only new installs.
                this.SendMailStatistiques();

                //Appel d'une méthode de maintenance "plugin"
                if (!creationDir && (Properties.Settings.Default.MustBeUpdated || versionNOK))
                {
                    // The MustBeUpdated setting only matters here when the version check has
                    // already set mustBeUpdated. With an unchanged version this block is not
                    // reached.
                    bool maintenanceOk = HandlePluginMaintenance();
                    // The setting is cleared and saved whatever HandlePluginMaintenance returns,
                    // so maintenance is not retried on the next start.
                    Properties.Settings.Default.MustBeUpdated = false;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Returns true only when the data folder was missing and has just been created.
        /// HandleUpdate treats that as a new install.
        /// </summary>
        private bool CreateDirectoryForDatas()
        {
            //Check création des répertoires
            if (!Directory.Exists(FilesManager.GetPathFichiers()))
            {
                // The root folder is created directly under C:\, and the holidays folder is
                // created under the path from GetPathFichiers.
                Directory.CreateDirectory("C:\\" + FilesManager.MAIN_FOLDER_CONFIG);
                // GetPathFichiers is read again after the root folder is created, so the holidays
                // folder is created beneath it.
                Directory.CreateDirectory(FilesManager.GetPathFichiers() + FilesManager.FOLDER_HOLIDAYS);
                // A new install needs no maintenance, so the pending flag is reset before anything
                // reads it.
                Properties.Settings.Default.MustBeUpdated = false;
                Properties.Settings.Default.Save();
                // The success line goes before the standard data-location text in a single
                // information box.
                this.ShowOutputParams("L'application s'est initialisée avec succès!\n\n");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a one-recipient list from the application's own address constant and hands the
        /// subject and body to the background mail sender.
        /// </summary>
        private void SendMailStatistiques()
        {
            //Envoi d'un mail pour les stats de nouveaux utilisateurs
            string objet = "TallaVo - Statistiques";
            // The body includes the product name and running version.
            string contenu = "Un nouvel utilisateur utilise l'application: " + HostProvider.NAME + " " + HostProvider.VERSION;
            List<string> listeAdrMailRecepteur = new List<string>();
            listeAdrMailRecepteur.Add(TallaVo.Model.Workers.MailManager.ADR_MAIL_TALLAVO);
            bool statut = TallaVo.Model.Workers.MailManager.SendBackgroundMail(objet, contenu, listeAdrMailRecepteur);
        }

        /// <summary>
        /// Compares the version stored in the parameter file with the running version. Example:
        /// stored 2.3.1, running 2.3.4. Major and minor match but build differs, so mustBeUpdated
        /// becomes true and versionNOK is left as passed. Example: stored 2.1.0, running 2.3.0,
        /// VERSION_UPDATE 2.2. Major and minor do not both match, so VERSION_UPDATE.Minor 2 &gt; 1
        /// sets versionNOK.
        /// </summary>
        private void ConfigureUpdateDecision(ref bool mustBeUpdated, ref bool versionNOK, Version ver)
        {
            //Détermine si il faut màj certains paramètres de l'appli
            bool majVMaj = (ver.Major == HostProvider.VERSION.Major);
            bool majVMin = (ver.Minor == HostProvider.VERSION.Minor);
            bool majVPatch = (ver.Build == HostProvider.VERSION.Build);
            // Revision is not compared. Only Major, Minor and Build decide whether the stored
            // version counts as current.
            bool isUpdated = ((majVMaj && majVMin && majVPatch) == true);
            // True when only Build differs. In that case versionNOK is left as passed, so a
            // build-only change does not force maintenance by itself.
            bool isAppVersionFalse = majVMaj && majVMin != false && !majVPatch;
            // True whenever any of the three parts differ, including when the stored version is
            // newer than the running one.
            mustBeUpdated = !isUpdated;
            // Example: stored 1.4.2, running 2.0.0, VERSION_UPDATE 1.5. Major 1 is not greater
            // than 1, but Minor 5 is greater than 4, so versionNOK becomes true.
            if (!isAppVersionFalse && !isUpdated)
            {
                // Minor is only compared when VERSION_UPDATE's major is not greater than the
                // stored major.
                if (HostProvider.VERSION_UPDATE.Major > ver.Major)
                {
                    versionNOK = true;
                }
                else if (HostProvider.VERSION_UPDATE.Minor > ver.Minor)
                {
                    versionNOK = true;
                }
            }
        }

        /// <summary>
        /// Returns false when loading or running the maintenance plugin throws. A null plugin
        /// counts as success.
        /// </summary>
        private bool HandlePluginMaintenance()
        {
            // Runs during the constructor, before messages are registered and menus are built, so
            // maintenance finishes before any of that.
            try
            {
                //Lancement du plugin de maintenance
                this.pluginLoader = new PluginsLoader();
                IPluginMaintenance plugin = null;
                // A new loader replaces any earlier one in pluginLoader. InitPlugins replaces it
                // again afterwards.
                plugin = this.pluginLoader.ChargerPluginMaintenance();

                if (plugin != null)
                {
                    plugin.StartMaintenance();
                }
                return true;
            }
            catch (Exception ex)
            {
                string pathErrorFile = FilesManager.GetPathUser();

                // Code CGN-009 marks a maintenance-plugin failure. The error path given is the
                // user path from GetPathUser.
                TallaVoException exception = new TallaVoException(
                    "CGN-009",
                    ex.Message,
                    lang.ErrorLoadingPluginMaintenance, pathErrorFile);
                return false;
            }
        }

        /// <summary>
        /// Met à jour les libellés et les menus des items principaux puis reconstruit le menu
        /// </summary>
        private void HandleLabelsMenuPrincipal()
        {
            // The items are null until CreateMenuPrincipal has run, so a language change received
            // before that is ignored.
            if (ItemCreateUser != null)
            {
                // Most labels come from the lang resources. The entries given literal French text
                // keep that text whatever the language.
                ItemCreateUser.Name = lang.Register;
                ItemDetailsCategorie.Name = lang.DetailsCategory;
                ItemDetailsCompte.Name = lang.DetailsAccount;
                ItemDetailsVoiture.Name = lang.DetailsVehicle;
                ItemDetailsLeveePoubelle.Name = lang.DetailsWaste;
                ItemEncodageMvtBancaire.Name = lang.ClassicOpe;
                ItemEncodageMvtBancaireInterne.Name = lang.InternalOpe;
                ItemNewSimulation.Name = lang.Simulator;
                ItemEncodageSimulation.Name = lang.SimulatorEncoding;
                ItemGestionCompte.Name = lang.MyAccounts;
                ItemGestionDechets.Name = lang.MyCollectionWasteParams;
                ItemEncodageMvtBancaireAuto.Name = lang.VehicleOpe;
                ItemSituationFinances.Name = lang.FinancialSituation;
                ItemStatistiques.Name = lang.Statistics;
                ItemUserParametres.Name = lang.UserParams;
                ItemCalculateurMonnaie.Name = lang.CurrencyCalculator;
                ItemCalculateurSalaire.Name = "Calculateur de salaire net";
                ItemEncodageLevee.Name = lang.WasteEncoding;
                ItemGestionCategorie.Name = lang.MyCategories;
                ItemGestionVoiture.Name = lang.MyVehicles;
                ItemEcranConnexion.Name = lang.ChooseUser;
                ItemHistoriqueAuto.Name = lang.HistoCar;
                ItemHistoriqueCpteBanc.Name = lang.HistoAccount;
                ItemCloseApp.Name = lang.CloseApp;
                ItemGestionTemplateBancaire.Name = lang.MyTemplates;
                ItemCreatePDF.Name = lang.CreatePDF;
                ItemContactSupport.Name = lang.NeedHelp;
                // This literal and the user-manual one below are the exact keys ManageMenuHelp
                // compares against.
                ItemShowOutputParams.Name = "Où sont mes données?";
                ItemGestionDepensesPrevues.Name = "Mes dépenses prévues";
                ItemRecapDepensesPrevues.Name = "Afficher mes dépenses prévues";
                ItemShowUserManuel.Name = "Manuel utilisateur";
                ItemRecapPrets.Name = "Mes prêts en cours";
                ItemHistoriquePrets.Name = "Historique des prêts";
                ItemGestionPrets.Name = "Ajouter un prêt";

                // Built-in entries are placed explicitly by BuildMenu, so for them NameMenu only
                // decides which Manage method ChargerMenu calls on a click. Moving an entry to
                // another menu needs both this table and BuildMenu.
                ItemCreateUser.NameMenu = InfosMenuTallaVo.FICHIER;
                ItemDetailsCategorie.NameMenu = InfosMenuTallaVo.DETAILS;
                ItemDetailsCompte.NameMenu = InfosMenuTallaVo.DETAILS;
                ItemDetailsVoiture.NameMenu = InfosMenuTallaVo.DETAILS;
                ItemDetailsLeveePoubelle.NameMenu = InfosMenuTallaVo.DETAILS;
                ItemEncodageMvtBancaire.NameMenu = InfosMenuTallaVo.ENCODAGE_OPE_BANC;
                ItemEncodageMvtBancaireInterne.NameMenu = InfosMenuTallaVo.ENCODAGE_OPE_BANC;
                ItemNewSimulation.NameMenu = InfosMenuTallaVo.OUTILS;
                ItemEncodageSimulation.NameMenu = InfosMenuTallaVo.ENCODAGE;
                ItemGestionCompte.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemGestionDechets.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemEncodageMvtBancaireAuto.NameMenu = InfosMenuTallaVo.ENCODAGE_OPE_BANC;
                ItemSituationFinances.NameMenu = InfosMenuTallaVo.AFFICHAGE;
                ItemStatistiques.NameMenu = InfosMenuTallaVo.AFFICHAGE;
                ItemUserParametres.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemCalculateurMonnaie.NameMenu = InfosMenuTallaVo.OUTILS;
                ItemCalculateurSalaire.NameMenu = InfosMenuTallaVo.OUTILS;
                ItemEncodageLevee.NameMenu = InfosMenuTallaVo.ENCODAGE;
                ItemGestionCategorie.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemGestionVoiture.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemEcranConnexion.NameMenu = InfosMenuTallaVo.FICHIER;
                ItemHistoriqueAuto.NameMenu = InfosMenuTallaVo.HISTORIQUE;
                ItemHistoriqueCpteBanc.NameMenu = InfosMenuTallaVo.HISTORIQUE;
                ItemCloseApp.NameMenu = InfosMenuTallaVo.FICHIER;
                ItemGestionTemplateBancaire.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemCreatePDF.NameMenu = InfosMenuTallaVo.FICHIER;
                ItemContactSupport.NameMenu = InfosMenuTallaVo.HELP;
                ItemShowOutputParams.NameMenu = InfosMenuTallaVo.HELP;
                ItemGestionDepensesPrevues.NameMenu = InfosMenuTallaVo.PROFIL;
                ItemRecapDepensesPrevues.NameMenu = InfosMenuTallaVo.AFFICHAGE;
                ItemShowUserManuel.NameMenu = InfosMenuTallaVo.HELP;
                ItemRecapPrets.NameMenu = InfosMenuTallaVo.AFFICHAGE;
                ItemHistoriquePrets.NameMenu = InfosMenuTallaVo.HISTORIQUE;
                // A loan entry filed under PROFIL, matching its placement in MenuItemProfil in
                // BuildMenu.
                ItemGestionPrets.NameMenu = InfosMenuTallaVo.PROFIL;

                // BuildMenu replaces every menu collection with new ones, so views must pick them
                // up through the property change notifications.
                BuildMenu();
            }
        }

        /// <summary>
        /// Créé l'ensemble des items contenus dans l'application dans des vm et les stock dans des objets de type "plugin"
        /// </summary>
        private void CreateMenuPrincipal()
        {
            // ViewModelPlugin must be the SimpleIoc instance, because the Manage methods compare
            // by reference. InitAllViewModel has already created these instances.
            ItemCreateUser = new PluginTallaVo();
            ItemCreateUser.CurrentVersionPlugin = HostProvider.VERSION;
            ItemCreateUser.ViewModelPlugin = SimpleIoc.Default.GetInstance<CreateUserViewModel>();

            ItemDetailsCategorie = new PluginTallaVo();
            ItemDetailsCategorie.CurrentVersionPlugin = HostProvider.VERSION;
            ItemDetailsCategorie.ViewModelPlugin = SimpleIoc.Default.GetInstance<DetailsCategorieViewModel>();

            ItemDetailsCompte = new PluginTallaVo();
            ItemDetailsCompte.CurrentVersionPlugin = HostProvider.VERSION;
            ItemDetailsCompte.ViewModelPlugin = SimpleIoc.Default.GetInstance<DetailsCompteViewModel>();

            ItemDetailsVoiture = new PluginTallaVo();
            ItemDetailsVoiture.CurrentVersionPlugin = HostProvider.VERSION;
            ItemDetailsVoiture.ViewModelPlugin = SimpleIoc.Default.GetInstance<DetailsVoitureViewModel>();

            ItemDetailsLeveePoubelle = new PluginTallaVo();
            ItemDetailsLeveePoubelle.CurrentVersionPlugin = HostProvider.VERSION;
            ItemDetailsLeveePoubelle.ViewModelPlugin = SimpleIoc.Default.GetInstance<DetailsLeveePoubelleViewModel>();

            ItemEncodageMvtBancaire = new PluginTallaVo();
            ItemEncodageMvtBancaire.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEncodageMvtBancaire.ViewModelPlugin = SimpleIoc.Default.GetInstance<EncodageMvtBancaireViewModel>();

            ItemEncodageMvtBancaireInterne = new PluginTallaVo();
            ItemEncodageMvtBancaireInterne.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEncodageMvtBancaireInterne.ViewModelPlugin = SimpleIoc.Default.GetInstance<EncodageOperationInterneViewModel>();

            ItemNewSimulation = new PluginTallaVo();
            ItemNewSimulation.CurrentVersionPlugin = HostProvider.VERSION;
            ItemNewSimulation.ViewModelPlugin = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();

            ItemEncodageSimulation = new PluginTallaVo();
            ItemEncodageSimulation.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEncodageSimulation.ViewModelPlugin = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();

            ItemGestionCompte = new PluginTallaVo();
            ItemGestionCompte.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionCompte.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionComptesViewModel>();

            ItemGestionDechets = new PluginTallaVo();
            ItemGestionDechets.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionDechets.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionDechetsViewModel>();

            ItemEncodageMvtBancaireAuto = new PluginTallaVo();
            ItemEncodageMvtBancaireAuto.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEncodageMvtBancaireAuto.ViewModelPlugin = SimpleIoc.Default.GetInstance<OperationAutoViewModel>();

            ItemSituationFinances = new PluginTallaVo();
            ItemSituationFinances.CurrentVersionPlugin = HostProvider.VERSION;
            ItemSituationFinances.ViewModelPlugin = SimpleIoc.Default.GetInstance<SituationFinancesViewModel>();

            ItemStatistiques = new PluginTallaVo();
            ItemStatistiques.CurrentVersionPlugin = HostProvider.VERSION;
            ItemStatistiques.ViewModelPlugin = SimpleIoc.Default.GetInstance<StatistiquesViewModel>();

            ItemUserParametres = new PluginTallaVo();
            ItemUserParametres.CurrentVersionPlugin = HostProvider.VERSION;
            ItemUserParametres.ViewModelPlugin = SimpleIoc.Default.GetInstance<UserParametresViewModel>();

            ItemCalculateurMonnaie = new PluginTallaVo();
            ItemCalculateurMonnaie.CurrentVersionPlugin = HostProvider.VERSION;
            ItemCalculateurMonnaie.ViewModelPlugin = SimpleIoc.Default.GetInstance<CalculateurMonnaieViewModel>();

            ItemCalculateurSalaire = new PluginTallaVo();
            ItemCalculateurSalaire.CurrentVersionPlugin = HostProvider.VERSION;
            ItemCalculateurSalaire.ViewModelPlugin = SimpleIoc.Default.GetInstance<CalculateurSalaireNetViewModel>();

            ItemEncodageLevee = new PluginTallaVo();
            ItemEncodageLevee.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEncodageLevee.ViewModelPlugin = SimpleIoc.Default.GetInstance<EncodageLeveesViewModel>();

            ItemGestionCategorie = new PluginTallaVo();
            ItemGestionCategorie.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionCategorie.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionCategoriesViewModel>();

            ItemGestionVoiture = new PluginTallaVo();
            ItemGestionVoiture.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionVoiture.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionVoituresViewModel>();

            ItemEcranConnexion = new PluginTallaVo();
            ItemEcranConnexion.CurrentVersionPlugin = HostProvider.VERSION;
            ItemEcranConnexion.ViewModelPlugin = SimpleIoc.Default.GetInstance<EcranConnexionViewModel>();

            ItemHistoriqueAuto = new PluginTallaVo();
            ItemHistoriqueAuto.CurrentVersionPlugin = HostProvider.VERSION;
            ItemHistoriqueAuto.ViewModelPlugin = SimpleIoc.Default.GetInstance<HistoriqueVoitureViewModel>();

            ItemHistoriqueCpteBanc = new PluginTallaVo();
            ItemHistoriqueCpteBanc.CurrentVersionPlugin = HostProvider.VERSION;
            ItemHistoriqueCpteBanc.ViewModelPlugin = SimpleIoc.Default.GetInstance<HistoriqueCompteViewModel>();

            ItemCloseApp = new PluginTallaVo();
            ItemCloseApp.CurrentVersionPlugin = HostProvider.VERSION;
            // Binding to this marks the entry as handled by the main view model, which routes it
            // by name.
            ItemCloseApp.ViewModelPlugin = this;

            ItemGestionTemplateBancaire = new PluginTallaVo();
            ItemGestionTemplateBancaire.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionTemplateBancaire.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionTemplateBancaireViewModel>();

            ItemCreatePDF = new PluginTallaVo();
            ItemCreatePDF.CurrentVersionPlugin = HostProvider.VERSION;
            // Also bound to this. ManageMenuFichier tells it apart from the close entry only
            // through lang.CreatePDF.
            ItemCreatePDF.ViewModelPlugin = this;

            ItemShowOutputParams = new PluginTallaVo();
            ItemShowOutputParams.CurrentVersionPlugin = HostProvider.VERSION;
            ItemShowOutputParams.ViewModelPlugin = this;

            ItemContactSupport = new PluginTallaVo();
            ItemContactSupport.CurrentVersionPlugin = HostProvider.VERSION;
            ItemContactSupport.ViewModelPlugin = SimpleIoc.Default.GetInstance<ContactSupportViewModel>();

            ItemGestionDepensesPrevues = new PluginTallaVo();
            ItemGestionDepensesPrevues.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionDepensesPrevues.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionDepensesPrevuesViewModel>();

            ItemRecapDepensesPrevues = new PluginTallaVo();
            ItemRecapDepensesPrevues.CurrentVersionPlugin = HostProvider.VERSION;
            ItemRecapDepensesPrevues.ViewModelPlugin = SimpleIoc.Default.GetInstance<RecapDepensesFuturesViewModel>();

            ItemShowUserManuel = new PluginTallaVo();
            ItemShowUserManuel.CurrentVersionPlugin = HostProvider.VERSION;
            ItemShowUserManuel.ViewModelPlugin = this;

            ItemRecapPrets = new PluginTallaVo();
            ItemRecapPrets.CurrentVersionPlugin = HostProvider.VERSION;
            ItemRecapPrets.ViewModelPlugin = SimpleIoc.Default.GetInstance<RecapPretsViewModel>();

            ItemHistoriquePrets = new PluginTallaVo();
            ItemHistoriquePrets.CurrentVersionPlugin = HostProvider.VERSION;
            ItemHistoriquePrets.ViewModelPlugin = SimpleIoc.Default.GetInstance<HistoriquePretsViewModel>();

            ItemGestionPrets = new PluginTallaVo();
            ItemGestionPrets.CurrentVersionPlugin = HostProvider.VERSION;
            ItemGestionPrets.ViewModelPlugin = SimpleIoc.Default.GetInstance<GestionPretsViewModel>();


            // Labels and menus are given only now, after every item exists, because
            // HandleLabelsMenuPrincipal dereferences all of them once ItemCreateUser is not null.
            HandleLabelsMenuPrincipal();
        }


        /// <summary>
        /// Rebuilds the whole menu structure: built-in entries in a fixed order, then external
        /// plugins appended by their NameMenu, then fixed trailing entries. Called from
        /// HandleLabelsMenuPrincipal at startup and on each language change.
        /// </summary>
        private void BuildMenu()
        {
            #region initialisation du menu

            //fabrication "artificielle" des items des menus
            MenuItemAffichage = new ObservableCollection<MenuItemPerso>();
            // The parent items are created fresh, so their children from an earlier build are not
            // carried over.
            MenuItemDetails = new MenuItemPerso();
            MenuItemDetails.Header = MenuDetails;
            MenuItemHistorique = new MenuItemPerso();
            MenuItemHistorique.Header = MenuHistorique;
            MenuItemEncodageOpeBanc = new MenuItemPerso();
            MenuItemEncodageOpeBanc.Header = MenuEncodageOpeBanc;
            MenuItemEncodage = new ObservableCollection<MenuItemPerso>();
            MenuItemFichier = new ObservableCollection<MenuItemPerso>();
            MenuItemOutils = new ObservableCollection<MenuItemPerso>();
            MenuItemProfil = new ObservableCollection<MenuItemPerso>();
            MenuItemHelp = new ObservableCollection<MenuItemPerso>();

            //Fonction permettant de fabriquer de manière artificielle les items dans la barre de menu
            MenuItemFichier.Add(new MenuItemPerso(ItemCreateUser.Name, ItemCreateUser, lang.TipCreateUser));
            MenuItemFichier.Add(new MenuItemPerso(ItemEcranConnexion.Name, ItemEcranConnexion, lang.TipLoginScreen));
            // Details children in order: category, account, vehicle, waste. DETAILS plugins are
            // added after them.
            MenuItemDetails.AjouterChild(new MenuItemPerso(ItemDetailsCategorie.Name, ItemDetailsCategorie, lang.TipDetailsCategory));
            MenuItemDetails.AjouterChild(new MenuItemPerso(ItemDetailsCompte.Name, ItemDetailsCompte, lang.TipDetailsAccount));
            MenuItemDetails.AjouterChild(new MenuItemPerso(ItemDetailsVoiture.Name, ItemDetailsVoiture, lang.TipDetailsVehicle));
            MenuItemDetails.AjouterChild(new MenuItemPerso(ItemDetailsLeveePoubelle.Name, ItemDetailsLeveePoubelle, lang.TipDetailsWaste));
            // Historique children: vehicle, account, loans. The plugin loop below has no
            // HISTORIQUE branch, so plugins cannot add to this submenu.
            MenuItemHistorique.AjouterChild(new MenuItemPerso(ItemHistoriqueAuto.Name, ItemHistoriqueAuto, lang.TipHistoryVehicle));
            MenuItemHistorique.AjouterChild(new MenuItemPerso(ItemHistoriqueCpteBanc.Name, ItemHistoriqueCpteBanc, lang.TipHistoryAccount));
            MenuItemHistorique.AjouterChild(new MenuItemPerso(ItemHistoriquePrets.Name, ItemHistoriquePrets, "Afficher l'historique des prêts contractés"));
            MenuItemEncodageOpeBanc.AjouterChild(new MenuItemPerso(ItemEncodageMvtBancaire.Name, ItemEncodageMvtBancaire, lang.TipEncodingClassicOpe));
            MenuItemEncodageOpeBanc.AjouterChild(new MenuItemPerso(ItemEncodageMvtBancaireAuto.Name, ItemEncodageMvtBancaireAuto, lang.TipEncodingVehicleOpe));
            MenuItemEncodageOpeBanc.AjouterChild(new MenuItemPerso(ItemEncodageMvtBancaireInterne.Name, ItemEncodageMvtBancaireInterne, lang.TipEncodingInternalOpe));
            // The simulator entry is enabled only outside simulation. The simulation encoding
            // entry (further down) is enabled only inside it, so rebuilding the menu after a
            // language change keeps the current mode.
            MenuItemOutils.Add(new MenuItemPerso(ItemNewSimulation.Name, ItemNewSimulation, lang.TipCreateSimulation, !isSimulation));
            MenuItemOutils.Add(new MenuItemPerso(ItemCalculateurMonnaie.Name, ItemCalculateurMonnaie, lang.TipMoneyCalculator));
            MenuItemOutils.Add(new MenuItemPerso(ItemCalculateurSalaire.Name, ItemCalculateurSalaire, "Calculer le salaire net à partir du salaire brut"));
            // Profil order is fixed here. PROFIL plugins are appended after the user parameters
            // entry.
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionCompte.Name, ItemGestionCompte, lang.TipMyAccounts));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionTemplateBancaire.Name, ItemGestionTemplateBancaire, lang.TipMyTemplates));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionVoiture.Name, ItemGestionVoiture, lang.TipMyVehicles));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionCategorie.Name, ItemGestionCategorie, lang.TipMyCategories));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionDechets.Name, ItemGestionDechets, lang.TipMyWasteParams));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionDepensesPrevues.Name, ItemGestionDepensesPrevues, "Créer ou supprimer vos opérations prévues"));
            MenuItemProfil.Add(new MenuItemPerso(ItemGestionPrets.Name, ItemGestionPrets, "Ajouter un prêt"));
            MenuItemProfil.Add(new MenuItemPerso(ItemUserParametres.Name, ItemUserParametres, lang.TipUserParams));
            // Affichage built-ins come first, then AFFICHAGE plugins, then the Details and
            // Historique parents.
            MenuItemAffichage.Add(new MenuItemPerso(ItemSituationFinances.Name, ItemSituationFinances, lang.TipFinancialSituation));
            MenuItemAffichage.Add(new MenuItemPerso(ItemStatistiques.Name, ItemStatistiques, lang.TipStatistics));
            MenuItemAffichage.Add(new MenuItemPerso(ItemRecapDepensesPrevues.Name, ItemRecapDepensesPrevues, "Afficher les dépenses pour une période donnée. Par défaut: le mois en cours"));
            MenuItemAffichage.Add(new MenuItemPerso(ItemRecapPrets.Name, ItemRecapPrets, "Afficher les prêts contractés actuellement"));
            MenuItemHelp.Add(new MenuItemPerso(ItemContactSupport.Name, ItemContactSupport, lang.TipNeedHelp));
            MenuItemHelp.Add(new MenuItemPerso(ItemShowOutputParams.Name, ItemShowOutputParams, "Affiche l'endroit de stockage de vos données."));
            MenuItemHelp.Add(new MenuItemPerso(ItemShowUserManuel.Name, ItemShowUserManuel, "Affiche le manuel utilisateur de l'application."));


            //On parcoure les menus disponibles et on réalise un affichage simple des items
            foreach (MenuItemPerso mi in AvailablePlugins)
            {
                // A plugin whose NameMenu is HISTORIQUE, or any value other than the eight listed,
                // is not added to any menu.
                if (InfosMenuTallaVo.FICHIER == mi.Plugin.NameMenu)
                {
                    // Fichier plugins land between the login-screen entry and the PDF entry, which
                    // keeps PDF at Count - 2.
                    MenuItemFichier.Add(mi);
                }
                else if (InfosMenuTallaVo.ENCODAGE == mi.Plugin.NameMenu)
                {
                    MenuItemEncodage.Add(mi);
                }
                else if (InfosMenuTallaVo.AFFICHAGE == mi.Plugin.NameMenu)
                {
                    MenuItemAffichage.Add(mi);
                }
                else if (InfosMenuTallaVo.DETAILS == mi.Plugin.NameMenu)
                {
                    // DETAILS plugins become children of the Details parent, not top-level
                    // Affichage items.
                    MenuItemDetails.AjouterChild(mi);
                }
                else if (InfosMenuTallaVo.OUTILS == mi.Plugin.NameMenu)
                {
                    MenuItemOutils.Add(mi);
                }
                else if (InfosMenuTallaVo.PROFIL == mi.Plugin.NameMenu)
                {
                    MenuItemProfil.Add(mi);
                }
                else if (InfosMenuTallaVo.ENCODAGE_OPE_BANC == mi.Plugin.NameMenu)
                {
                    // ENCODAGE_OPE_BANC plugins become children of the bank-operation parent.
                    MenuItemEncodageOpeBanc.AjouterChild(mi);
                }
                else if (InfosMenuTallaVo.HELP == mi.Plugin.NameMenu)
                {
                    MenuItemHelp.Add(mi);
                }

            }
            // These items come after the plugin items, so the Encodage menu shows plugins first,
            // then bank operations, waste and simulation.
            MenuItemEncodage.Add(MenuItemEncodageOpeBanc);
            MenuItemEncodage.Add(new MenuItemPerso(ItemEncodageLevee.Name, ItemEncodageLevee, lang.TipEncodingWaste));
            MenuItemEncodage.Add(new MenuItemPerso(ItemEncodageSimulation.Name, ItemEncodageSimulation, lang.TipEncodingSimulation, isSimulation));
            // Details and Historique submenus go last in Affichage, after any plugin entries.
            MenuItemAffichage.Add(MenuItemDetails);
            MenuItemAffichage.Add(MenuItemHistorique);
            // These two items must stay last in this order; several places use Count - 2 to reach
            // the PDF item.
            MenuItemFichier.Add(new MenuItemPerso(ItemCreatePDF.Name, ItemCreatePDF, lang.TipCreatePDF));
            MenuItemFichier.Add(new MenuItemPerso(ItemCloseApp.Name, ItemCloseApp, lang.TipCloseApp));
            #endregion
        }

        /// <summary>
        /// Initialisation et création de l'ensemble des viewModels
        /// </summary>
        private void InitAllViewModel()
        {
            // Each GetInstance call makes SimpleIoc build and keep that view model, so the menu
            // handlers can later compare against the same instances. The last assignment leaves
            // the login screen displayed.
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionTemplateBancaireViewModel>();
            // Several view models created here, such as this PDF-parameters one, the graph one and
            // the statistics window one, have no menu entry in this class. The call only makes
            // SimpleIoc create them.
            CurrentVMenu = SimpleIoc.Default.GetInstance<WindowParamsPDFViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<CreateUserViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsCategorieViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsCompteViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsVoitureViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsLeveePoubelleViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageMvtBancaireViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageOperationInterneViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionComptesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionDechetsViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<OperationAutoViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<SituationFinancesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<StatistiquesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<UserParametresViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<WindowStatsViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<CalculateurMonnaieViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<CalculateurSalaireNetViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageLeveesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<PluginAfficheViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionCategoriesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionVoituresViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriqueVoitureViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriqueCompteViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<ContactSupportViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionDepensesPrevuesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<RecapDepensesFuturesViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<RecapPretsViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriquePretsViewModel>();
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionPretsViewModel>();
            // Must stay last. The constructor reads CanCreatePDF from this screen to set the first
            // PDF entry state.
            CurrentVMenu = SimpleIoc.Default.GetInstance<EcranConnexionViewModel>();

        }

        /// <summary>
        /// Initialisation et démarrage des plugins
        /// </summary>
        private void InitPlugins()
        {

            //Initilisation des plugins
            List<IPlugin> lstPlugins = null;
            // Créée avant le chargement : une erreur de chargement laisse un menu sans plugins
            this.AvailablePlugins = new ObservableCollection<MenuItemPerso>();
            // Any exception from the loader or from reading a plugin's Name is caught. Items added
            // before the failure stay in the collection.
            try
            {
                this.pluginLoader = new PluginsLoader();
                // Only the ENCODAGE, FICHIER and other NameMenu values handled in BuildMenu make a
                // loaded plugin visible.
                lstPlugins = this.pluginLoader.ChargerPlugins();

                // A null list from the loader leaves AvailablePlugins as an empty collection.
                if (lstPlugins != null)
                {
                    foreach (var plugin in lstPlugins)
                    {
                        // Built from the plugin's Name and the plugin itself. Its NameMenu later
                        // decides where BuildMenu places it.
                        this.AvailablePlugins.Add(new MenuItemPerso(plugin.Name, plugin));
                    }
                }
            }
            catch (Exception ex)
            {
                string pathErrorFile = FilesManager.GetPathUser();

                // Code CGN-010 marks a plugin-loading failure. The menu is still built afterwards
                // from whatever AvailablePlugins holds.
                TallaVoException exception = new TallaVoException(
                    "CGN-010",
                    ex.Message,
                    lang.ErrorLoadingPlugins,
                    pathErrorFile);
            }
        }

        private void OpenManuelUtilisateur()
        {
            try
            {
                // The relative path is appended with no separator added, so it relies on
                // GetExePath ending with one.
                ViewModelLocator.ServiceLoadHandler.OpenPDF(FilesManager.GetExePath() + @"Manuel\Manuel_Utilisateur.pdf");
            }
            catch (Exception e)
            {
                // This error path comes from GetPathFichiers, unlike the plugin errors above,
                // which use GetPathUser.
                string pathErrorFile = FilesManager.GetPathFichiers();

                // Code CGN-011 with a literal French message rather than a lang resource.
                TallaVoException exception = new TallaVoException(
                    "CGN-011",
                    e.Message,
                    "Une erreur est survenue lors du chargement du PDF.",
                    pathErrorFile);
            }
        }

        private void ShowOutputParams(String customMsg)
        {
            // customMsg goes in front of this text. An empty string gives the standard text alone.
            String msg = "Vos données personnelles se trouvent ici: " + FilesManager.GetPathFichiers() + "\nPensez à sauvegarder l'ensemble de vos données:\n- si vous changer d'ordinateur\n- si vous réinitialisez votre ordinateur.";
            ViewModelLocator.ServiceMessageBox.ShowInformation(customMsg + msg);
        }

        /// <summary>
        /// Méthode permettant de fermer l'application
        /// </summary>
        private void FermerApplication()
        {
            // Closes only on an explicit Yes. Any other dialog result leaves the application
            // running.
            if (ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.QuestionClosingApp, lang.TitleConfirmClosingApp, CustomDialogIcons.Question) == CustomDialogResults.Yes)
            {
                Application.Current.MainWindow.Close();
            }
        }

        /// <summary>
        /// Début de session utilisateur
        /// </summary>
        private void StartConnexion(User newUser)
        {
            //Màj de l'utilisateur
            UserUpdated(newUser);

            //Activation de l'affichage de situation
            IsLogin = true;

            //Envoi de la vm de situation pour "activation"
            GestionAfficherSituation();

            //Notification de la connexion de l'utilisateur
            Messenger.Default.Send(newUser, MessengerManager.USER_CONNECTED);

            //déclenche l'affichage du bouton "Créer pdf" dans le menu fichier
            MenuItemFichier.ElementAt(MenuItemFichier.Count - 2).IsEnabled = CurrentVMenu.CanCreatePDF;
        }

        /// <summary>
        /// Gestion du changement d'utilisateur
        /// </summary>
        private void UserUpdated(User newUser)
        {
            // The user must be set before IsLogin is set to true; only the false branch of IsLogin
            // replaces CurrentUser.
            CurrentUser = newUser;
        }

        /// <summary>
        /// Méthode permettant de préparer le passage en mode "simulation"
        /// </summary>
        private void InitPrevisionFinanciere()
        {
            // The flag is set first, so later menu rebuilds also reflect simulation mode.
            this.isSimulation = true;

            // Example: with no plugins, MenuItemEncodage is [bank-operation parent, waste,
            // simulation encoding]. The loop skips indexes 0 and 1 and stops at 2 when that label
            // equals lang.SimulatorEncoding.
            int i = 0;

            // Looks up the simulation encoding item by its current localized name. If it is not
            // found, i ends at Count and nothing is changed.
            while (i < MenuItemEncodage.Count && (MenuItemEncodage.ElementAt(i).Plugin == null || MenuItemEncodage.ElementAt(i).Plugin.Name != lang.SimulatorEncoding))
            {
                i++;
            }

            // The loop can stop before Count only on an item whose plugin carries the wanted name,
            // so i below Count means that item was found.
            if (i < MenuItemEncodage.Count && (MenuItemEncodage.ElementAt(i).Plugin != null && MenuItemEncodage.ElementAt(i).Plugin.Name == lang.SimulatorEncoding || MenuItemEncodage.ElementAt(i).Plugin == null))
            {
                // Toggled in place rather than by rebuilding, so the rest of the menu keeps its
                // current state.
                MenuItemEncodage.ElementAt(i).IsEnabled = this.isSimulation;
            }

            i = 0;

            // The same lookup for the simulator entry in Outils, which is disabled while
            // simulating.
            while (i < MenuItemOutils.Count && (MenuItemOutils.ElementAt(i).Plugin == null || MenuItemOutils.ElementAt(i).Plugin.Name != lang.Simulator))
            {
                i++;
            }

            if (i < MenuItemOutils.Count && (MenuItemOutils.ElementAt(i).Plugin != null && MenuItemOutils.ElementAt(i).Plugin.Name == lang.Simulator || MenuItemOutils.ElementAt(i).Plugin == null))
            {
                // The simulator entry in Outils is disabled while simulation runs.
                MenuItemOutils.ElementAt(i).IsEnabled = !this.isSimulation;
            }

            // Reached directly from PREVISION_FINANCIERE_START as well. That path does not refresh
            // the PDF entry, while the menu path through ChargerMenu does.
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
        }

        /// <summary>
        /// Méthode permettant de terminer le mode "simulation" et retour au menu simulation
        /// </summary>
        private void GestionPreparationSimulation()
        {
            // Leaves simulation mode: reverses the two toggles done in InitPrevisionFinanciere and
            // returns to the simulation set-up screen.
            this.isSimulation = false;

            int i = 0;

            while (i < MenuItemEncodage.Count && (MenuItemEncodage.ElementAt(i).Plugin == null || MenuItemEncodage.ElementAt(i).Plugin.Name != lang.SimulatorEncoding))
            {
                i++;
            }

            if (i < MenuItemEncodage.Count && (MenuItemEncodage.ElementAt(i).Plugin != null && MenuItemEncodage.ElementAt(i).Plugin.Name == lang.SimulatorEncoding || MenuItemEncodage.ElementAt(i).Plugin == null))
            {
                // Disables the simulation encoding entry again, reversing InitPrevisionFinanciere.
                MenuItemEncodage.ElementAt(i).IsEnabled = this.isSimulation;
            }

            i = 0;

            while (i < MenuItemOutils.Count && (MenuItemOutils.ElementAt(i).Plugin == null || MenuItemOutils.ElementAt(i).Plugin.Name != lang.Simulator))
            {
                i++;
            }

            if (i < MenuItemOutils.Count && (MenuItemOutils.ElementAt(i).Plugin != null && MenuItemOutils.ElementAt(i).Plugin.Name == lang.Simulator || MenuItemOutils.ElementAt(i).Plugin == null))
            {
                // Re-enables the simulator entry in Outils.
                MenuItemOutils.ElementAt(i).IsEnabled = !this.isSimulation;
            }

            CurrentVMenu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();

            // Sent after switching the view, so the simulation screen rereads its list.
            Messenger.Default.Send(1, MessengerManager.READ_SIMULATIONS);
        }

        private void ExecuterGestionPrets()
        {
            // Reuses the single SimpleIoc instance, so the screen comes back with whatever state
            // it had on its last visit.
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionPretsViewModel>();
        }

        private void GestionHistoriquePrets()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriquePretsViewModel>();
        }

        private void GestionAfficherRecapPrets()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<RecapPretsViewModel>();
        }

        private void GestionDetailsPoubelle()
        {
            // The waste details are initialised by message before the view is switched in.
            Messenger.Default.Send(1, MessengerManager.DETAILS_LEVEE_INIT);
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsLeveePoubelleViewModel>();
        }

        private void GestionHistoriqueCompte()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriqueCompteViewModel>();
            // The old accounts are read after the view is made current.
            Messenger.Default.Send(1, MessengerManager.READ_OLDACCOUNTS);
        }

        private void GestionHistoriqueVoiture()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<HistoriqueVoitureViewModel>();
            // Same order as the account history: the view is switched first, then the old cars are
            // requested.
            Messenger.Default.Send(1, MessengerManager.READ_OLDCARS);
        }

        private void ChargerPlugin()
        {
            // Generic host screen for plugin views. The plugin carried by the LOAD_PLUGIN message
            // is not passed here.
            CurrentVMenu = SimpleIoc.Default.GetInstance<PluginAfficheViewModel>();

            //déclenche l'affichage du bouton "Créer pdf" dans le menu fichier
            MenuItemFichier.ElementAt(MenuItemFichier.Count - 2).IsEnabled = CurrentVMenu.CanCreatePDF;
        }

        private void GestionDepensesPrevues()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionDepensesPrevuesViewModel>();
        }

        private void GestionAfficherSupport()
        {
            // Reached from the Help menu and from SEND_ERROR_MAIL messages.
            CurrentVMenu = SimpleIoc.Default.GetInstance<ContactSupportViewModel>();
        }

        private void GestionLogOut()
        {
            // Logging out first resets the user and broadcasts LOGOUT before the login screen is
            // shown.
            IsLogin = false;
            CurrentVMenu = SimpleIoc.Default.GetInstance<EcranConnexionViewModel>();
        }

        private void GestionNewUser()
        {
            // Creating a user also logs the current one out, with the same placeholder user and
            // LOGOUT message.
            IsLogin = false;
            CurrentVMenu = SimpleIoc.Default.GetInstance<CreateUserViewModel>();
        }

        private void GestionAfficherSituation()
        {
            // Also the first screen shown after a login, through StartConnexion.
            CurrentVMenu = SimpleIoc.Default.GetInstance<SituationFinancesViewModel>();
        }

        private void GestionEncoderLeveePoubelle()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageLeveesViewModel>();
        }

        private void GestionParametresDechets()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionDechetsViewModel>();
        }

        private void GestionCalculSalaireNet()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<CalculateurSalaireNetViewModel>();
        }

        private void GestionOpeInterne()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageOperationInterneViewModel>();
        }

        private void GestionCalculMonnaie()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<CalculateurMonnaieViewModel>();
        }

        private void GestionParametresUser()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<UserParametresViewModel>();
        }

        private void GestionDetailsCar()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsVoitureViewModel>();
        }

        private void GestionDetailsCompte()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsCompteViewModel>();
        }

        private void GestionDetailsCategorie()
        {
            // Also reached by START_SEARCH_CATEGORY messages, not only from the Details menu.
            CurrentVMenu = SimpleIoc.Default.GetInstance<DetailsCategorieViewModel>();
        }

        private void ExecuterGestionCompte()
        {
            // Profil accounts screen. No read message is sent, unlike the history screens.
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionComptesViewModel>();
        }

        private void ExecuterGestionAuto()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionVoituresViewModel>();
        }

        private void ExecuterGestionCategories()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionCategoriesViewModel>();
        }

        private void GestionOpeBancaire()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<EncodageMvtBancaireViewModel>();
        }

        private void GestionTemplateBancaire()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<GestionTemplateBancaireViewModel>();
        }

        private void GestionOpeAuto()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<OperationAutoViewModel>();
        }

        private void GestionAfficherStats()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<StatistiquesViewModel>();
        }

        private void GestionAfficherRecapDepensesPrevues()
        {
            CurrentVMenu = SimpleIoc.Default.GetInstance<RecapDepensesFuturesViewModel>();
        }

        private void StartTimerHour()
        {
            // Stops any earlier timer so a restart does not add a second tick handler.
            StopTimerHour();

            //Initialisation du timer pour l'affichage de l'heure
            this.timerHour = new DispatcherTimer();
            // A DispatcherTimer ticks on the dispatcher of the thread that created it, so
            // GestionTimerHour can write the bound HActu directly.
            this.timerHour.Interval = TimeSpan.FromSeconds(1);
            // Each start creates a new timer, so this handler is attached once per timer object.
            this.timerHour.Tick += GestionTimerHour;
            // The display alternates every 5 one-second ticks between the time and the date.
            this.nbFoisTimer = 5;
            this.isHour = true;
            this.timerHour.Start();
        }

        private void StopTimerHour()
        {
            //Gestion du timer pour couper le timer s'il tourne déjà
            if (this.timerHour != null)
            {
                // Stopped but not detached. StartTimerHour then replaces the field with a new
                // timer.
                this.timerHour.Stop();
            }
        }

        //Méthode de gestion du timer
        private void GestionTimerHour(object sender, EventArgs e)
        {
            // Counts down the ticks left in the current mode. Starting from 5, ticks 1 to 5 show
            // the time, ticks 6 to 10 the date, and so on.
            this.nbFoisTimer--;
            // Each partial write below goes through the setter, so one tick raises several
            // notifications, the last one with the full text.
            HActu = string.Empty;
            if (isHour)
            {
                // Example: at 9:05:03 the text grows as 0, 09:, 09:05:, then 09:05:03.
                if (DateTime.Now.Hour < 10)
                {
                    HActu = "0";
                }
                HActu += DateTime.Now.Hour + ":";
                if (DateTime.Now.Minute < 10)
                {
                    HActu += "0";
                }
                HActu += DateTime.Now.Minute + ":";
                if (DateTime.Now.Second < 10)
                {
                    HActu += "0";
                }
                HActu += DateTime.Now.Second;

                // Reached on the fifth time display, so the next tick shows the date.
                if (nbFoisTimer == 0)
                {
                    isHour = false;
                    nbFoisTimer = 5;
                }

            }
            else
            {
                // Example: day 7, month 3 gives 07/03/ followed by the year.
                if (DateTime.Now.Day < 10)
                {
                    HActu = "0";
                }
                HActu += DateTime.Now.Day + "/";
                if (DateTime.Now.Month < 10)
                {
                    HActu += "0";
                }
                HActu += DateTime.Now.Month + "/";
                if (DateTime.Now.Year < 10)
                {
                    HActu += "0";
                }
                HActu += DateTime.Now.Year;

                // After the fifth date display the clock returns to the time with a fresh
                // countdown of 5.
                if (nbFoisTimer == 0)
                {
                    isHour = true;
                    nbFoisTimer = 5;
                }
            }
        }

        /// <summary>
        /// Does nothing. CanCreatePDF is false for this object, and the Fichier PDF entry calls
        /// CreatePDF on CurrentVMenu instead.
        /// </summary>
        public override void CreatePDF()
        {
        }

        #endregion
    }
}
