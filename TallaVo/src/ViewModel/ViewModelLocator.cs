/*
 * Sets up the application's single MvvmLight SimpleIoc container and exposes what it holds to the
 * views. The constructor points the CommonServiceLocator at SimpleIoc.Default, then registers each
 * view model class and each service interface with the class that implements it. The instance
 * properties resolve view models through ServiceLocator.Current, while the static properties
 * resolve services straight from SimpleIoc.Default, so both read the same container. SimpleIoc
 * hands back one cached instance per type, so every binding to a property reaches the same object,
 * and view models share state through it. Nothing is registered until the constructor has run, so
 * it must run before any property is read.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using ServicesGeneraux.Interfaces;
using ServicesGeneraux.Model;
using TallaVo.Services;
using TallaVo.Services.Interfaces;
using TallaVo.ViewModel.Affichage;
using TallaVo.ViewModel.Encodages;
using TallaVo.ViewModel.Fichier;
using TallaVo.ViewModel.Historique;
using TallaVo.ViewModel.Outils;
using TallaVo.ViewModel.Help;
using TallaVo.ViewModel.Profil;
using ITallaVo.Services.Interfaces;
using TallaVo.Model.Plugins;
using ITallaVo.Services;

namespace TallaVo.ViewModel
{
    /// <summary>
    /// Holds no state of its own: each property is a lookup into the shared default container, so
    /// every ViewModelLocator object sees the same instances.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Static delegate that always answers SimpleIoc.Default, which makes
        /// ServiceLocator.Current and SimpleIoc.Default the same container.
        /// </summary>
        private static ServiceLocatorProvider _locatorProvider = () => SimpleIoc.Default;

        public ViewModelLocator()
        {
            // Has to happen before any instance property is read, because those getters go through
            // ServiceLocator.Current and would otherwise have no provider to ask.
            ServiceLocator.SetLocatorProvider(_locatorProvider);

            #region View Model
            // Register<T>() with no argument defers construction: each view model is built on its
            // first GetInstance, with its constructor parameters filled from registered types, and
            // that instance is cached from then on.
            SimpleIoc.Default.Register<MainViewModel>();

            SimpleIoc.Default.Register<EcranConnexionViewModel>();
            SimpleIoc.Default.Register<CreateUserViewModel>();
            SimpleIoc.Default.Register<WindowParamsPDFViewModel>();
            SimpleIoc.Default.Register<ContactSupportViewModel>();

            SimpleIoc.Default.Register<EncodageMvtBancaireViewModel>();
            SimpleIoc.Default.Register<OperationAutoViewModel>();
            SimpleIoc.Default.Register<EncodageOperationInterneViewModel>();
            SimpleIoc.Default.Register<EncodageLeveesViewModel>();

            SimpleIoc.Default.Register<GestionComptesViewModel>();
            SimpleIoc.Default.Register<GestionVoituresViewModel>();
            SimpleIoc.Default.Register<GestionCategoriesViewModel>();
            SimpleIoc.Default.Register<GestionDechetsViewModel>();
            SimpleIoc.Default.Register<UserParametresViewModel>();
            SimpleIoc.Default.Register<GestionTemplateBancaireViewModel>();
            SimpleIoc.Default.Register<GestionDepensesPrevuesViewModel>();
            SimpleIoc.Default.Register<GestionPretsViewModel>();
 
            SimpleIoc.Default.Register<RecapDepensesFuturesViewModel>();
            SimpleIoc.Default.Register<SituationFinancesViewModel>();
            SimpleIoc.Default.Register<StatistiquesViewModel>();
            SimpleIoc.Default.Register<DetailsCategorieViewModel>();
            SimpleIoc.Default.Register<DetailsCompteViewModel>();
            SimpleIoc.Default.Register<DetailsVoitureViewModel>();
            SimpleIoc.Default.Register<DetailsLeveePoubelleViewModel>();
            SimpleIoc.Default.Register<RecapPretsViewModel>();

            SimpleIoc.Default.Register<HistoriqueVoitureViewModel>();
            SimpleIoc.Default.Register<HistoriqueCompteViewModel>();
            SimpleIoc.Default.Register<HistoriquePretsViewModel>();

            SimpleIoc.Default.Register<CalculateurMonnaieViewModel>();
            SimpleIoc.Default.Register<CalculateurSalaireNetViewModel>();

            // WindowStatsViewModel later pulls GrapheSimuCoutsViewModel out of this same container
            // when a forecast starts, so both must stay registered here.
            SimpleIoc.Default.Register<WindowStatsViewModel>();
            SimpleIoc.Default.Register<SimuCoutsPrevisionViewModel>();
            SimpleIoc.Default.Register<GrapheSimuCoutsViewModel>();
            SimpleIoc.Default.Register<EncodageOperationsSimuleesViewModel>();
            SimpleIoc.Default.Register<PluginAfficheViewModel>();

            #endregion View Model

            #region Services
            // Services are registered by interface, so callers ask for the interface and get the
            // mapped class, created on first request and then reused.
            SimpleIoc.Default.Register<IMessageBoxService, MessageBoxService>();
            SimpleIoc.Default.Register<IFileHandlerCompta, FileHandlerCompta>();
            SimpleIoc.Default.Register<IFileHandlerBasiqueService, FileHandlerBasiqueService>();
            SimpleIoc.Default.Register<IFileHandlerService, FileHandlerService>();
            SimpleIoc.Default.Register<IFileXmlHandlerService, FileXmlHandlerService>();
            // FileHandlerCompta is already registered for IFileHandlerCompta, and SimpleIoc refuses a
            // second Register<,> of the same class, hence the factory.
            SimpleIoc.Default.Register<IFileXMLHandlerCompta>(() => new FileHandlerCompta());
            SimpleIoc.Default.Register<ILoadHandlerService, LoadHandlerService>();
            // Built at once, so it follows the login and logout messages from the start.
            SimpleIoc.Default.Register<IHostProvider, HostProvider>(true);
            #endregion Services
        }

        #region View Model

        //Main VM
        public MainViewModel Main { get { return ServiceLocator.Current.GetInstance<MainViewModel>(); } }
        /// <summary>
        /// Each getter returns the cached instance, so reading a property again, from XAML or from
        /// code, never creates a second view model.
        /// </summary>
        public ContactSupportViewModel ContactSupportVM { get { return ServiceLocator.Current.GetInstance<ContactSupportViewModel>(); } }
        public EncodageLeveesViewModel EncodageLeveeVM { get { return ServiceLocator.Current.GetInstance<EncodageLeveesViewModel>(); } }
        public EncodageOperationInterneViewModel EncodageInterneVM { get { return ServiceLocator.Current.GetInstance<EncodageOperationInterneViewModel>(); } }
        public EncodageMvtBancaireViewModel EncodageMvtBancaire { get { return ServiceLocator.Current.GetInstance<EncodageMvtBancaireViewModel>(); } }
        public OperationAutoViewModel OperationAutoVM { get { return ServiceLocator.Current.GetInstance<OperationAutoViewModel>(); } }
        public GestionPretsViewModel GestionPretsVM { get { return ServiceLocator.Current.GetInstance<GestionPretsViewModel>(); } }
        /// <summary>
        /// Property names do not always follow the type names (DepensesPrevueManagerVM,
        /// DechetsHandler, CatHandler). A binding that names a property by string fails silently if
        /// that property is renamed.
        /// </summary>
        public GestionDepensesPrevuesViewModel DepensesPrevueManagerVM { get { return ServiceLocator.Current.GetInstance<GestionDepensesPrevuesViewModel>(); } }
        public UserParametresViewModel UserParametresVM { get { return ServiceLocator.Current.GetInstance<UserParametresViewModel>(); } }
        public GestionTemplateBancaireViewModel TemplateBancaireManagerVM { get { return ServiceLocator.Current.GetInstance<GestionTemplateBancaireViewModel>(); } }
        public GestionDechetsViewModel DechetsHandler { get { return ServiceLocator.Current.GetInstance<GestionDechetsViewModel>(); } }
        public GestionComptesViewModel ComptesHandler { get { return ServiceLocator.Current.GetInstance<GestionComptesViewModel>(); } }
        public GestionVoituresViewModel CarsHandler { get { return ServiceLocator.Current.GetInstance<GestionVoituresViewModel>(); } }
        public GestionCategoriesViewModel CatHandler { get { return ServiceLocator.Current.GetInstance<GestionCategoriesViewModel>(); } }
        public RecapPretsViewModel RecapPrets { get { return ServiceLocator.Current.GetInstance<RecapPretsViewModel>(); } }
        public RecapDepensesFuturesViewModel RecapDepensesFutures { get { return ServiceLocator.Current.GetInstance<RecapDepensesFuturesViewModel>(); } }
        public SituationFinancesViewModel SituationFin { get { return ServiceLocator.Current.GetInstance<SituationFinancesViewModel>(); } }
        public StatistiquesViewModel StatsVM { get { return ServiceLocator.Current.GetInstance<StatistiquesViewModel>(); } }
        public DetailsLeveePoubelleViewModel DetailsPoubelleVM { get { return ServiceLocator.Current.GetInstance<DetailsLeveePoubelleViewModel>(); } }
        public DetailsCategorieViewModel DetailsCatVM { get { return ServiceLocator.Current.GetInstance<DetailsCategorieViewModel>(); } }
        public DetailsCompteViewModel DetailsCpteVM { get { return ServiceLocator.Current.GetInstance<DetailsCompteViewModel>(); } }
        public DetailsVoitureViewModel DetailsCarVM { get { return ServiceLocator.Current.GetInstance<DetailsVoitureViewModel>(); } }
        public HistoriqueVoitureViewModel HistoriqueCarVM { get { return ServiceLocator.Current.GetInstance<HistoriqueVoitureViewModel>(); } }
        public HistoriqueCompteViewModel HistoriqueCpteVM { get { return ServiceLocator.Current.GetInstance<HistoriqueCompteViewModel>(); } }
        public HistoriquePretsViewModel HistoriquePretsVM { get { return ServiceLocator.Current.GetInstance<HistoriquePretsViewModel>(); } }
        public CalculateurSalaireNetViewModel CalculateurSalaireVM { get { return ServiceLocator.Current.GetInstance<CalculateurSalaireNetViewModel>(); } }
        public CalculateurMonnaieViewModel CalculateurMonnaieVM { get { return ServiceLocator.Current.GetInstance<CalculateurMonnaieViewModel>(); } }
        public EncodageOperationsSimuleesViewModel EncodageSimuVM { get { return ServiceLocator.Current.GetInstance<EncodageOperationsSimuleesViewModel>(); } }
        public WindowParamsPDFViewModel WindowParamsPdfVM { get { return ServiceLocator.Current.GetInstance<WindowParamsPDFViewModel>(); } }
        public WindowStatsViewModel WindowStatsVM { get { return ServiceLocator.Current.GetInstance<WindowStatsViewModel>(); } }
        public SimuCoutsPrevisionViewModel SimuCoutVM { get { return ServiceLocator.Current.GetInstance<SimuCoutsPrevisionViewModel>(); } }
        public GrapheSimuCoutsViewModel GrapheSimuCoutVM { get { return ServiceLocator.Current.GetInstance<GrapheSimuCoutsViewModel>(); } }
        /// <summary>
        /// The connection screen is exposed as StartScreen rather than under its view model's name.
        /// </summary>
        public EcranConnexionViewModel StartScreen { get { return ServiceLocator.Current.GetInstance<EcranConnexionViewModel>(); } }
        public CreateUserViewModel CreateUserVM { get { return ServiceLocator.Current.GetInstance<CreateUserViewModel>(); } }
        public PluginAfficheViewModel PluginAfficheVM { get { return ServiceLocator.Current.GetInstance<PluginAfficheViewModel>(); } }
        #endregion View Model

        #region Services
        /// <summary>
        /// Static, so code without a locator instance can reach the services. It still depends on
        /// the registrations made in the constructor, so a ViewModelLocator must have been built
        /// first, or GetInstance throws for the unregistered interface.
        /// </summary>
        public static IMessageBoxService ServiceMessageBox
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IMessageBoxService>();
            }
        }
        public static IFileHandlerCompta ServiceFileHandlerCompta
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IFileHandlerCompta>();
            }
        }
        public static IFileHandlerBasiqueService ServiceFileHandlerBasique
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IFileHandlerBasiqueService>();
            }
        }
        public static ILoadHandlerService ServiceLoadHandler
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ILoadHandlerService>();
            }
        }
        /// <summary>
        /// Returns the HostProvider that was created eagerly in the constructor, the same object
        /// that has been receiving messages since startup.
        /// </summary>
        public static IHostProvider ServiceHostProvider
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IHostProvider>();
            }
        }
        public static IFileXmlHandlerService ServiceFileXMLHandler
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IFileXmlHandlerService>();
            }
        }
        /// <summary>
        /// Resolves the FileHandlerCompta built by the factory registration. This is a different
        /// object from the one behind ServiceFileHandlerCompta, so fields set through one are not
        /// seen through the other.
        /// </summary>
        public static IFileXMLHandlerCompta ServiceFileXMLHandlerCompta
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IFileXMLHandlerCompta>();
            }
        }
        #endregion

        public static void Cleanup()
		{
           
        }
    }
}
