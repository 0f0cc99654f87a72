using GalaSoft.MvvmLight.Ioc;

namespace ITallaVo.Model
{
    /// <summary>
    /// Donne les services enregistrés dans SimpleIoc.Default (rempli par le ViewModelLocator de
    /// l'application), aussi aux plugins.
    /// </summary>
    public static class ServiceProvider
    {
        public static T GetService<T>()
        {
            return SimpleIoc.Default.GetInstance<T>();
        }
    }
}
