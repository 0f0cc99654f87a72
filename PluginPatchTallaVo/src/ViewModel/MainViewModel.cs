/*
 * Empty MVVM Light view model with no state or behaviour.
 */
using GalaSoft.MvvmLight;

namespace PluginPatchTallaVo.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            
        }
    }
}
