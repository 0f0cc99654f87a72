using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using PluginNotes.ViewModel;

namespace PluginNotes.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {   
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
#pragma warning disable CA1822 // Mark members as static
        public ViewModelLocator()
#pragma warning restore CA1822 // Mark members as static
        {
            // Points the Common Service Locator at the MVVM Light container, so GetInstance below
            // resolves from SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registered once per container; constructing a second locator registers the same type
            // again on the shared default container.
            SimpleIoc.Default.Register<NotesManagerViewModel>();

        }

        public NotesManagerViewModel NotesManagerVM
        {
            get
            {
                // SimpleIoc returns the same instance on each call, so every binding shares one
                // view model.
                return ServiceLocator.Current.GetInstance<NotesManagerViewModel>();
            }
        }      

        public static void Cleanup()
        {
        }
    }
}
