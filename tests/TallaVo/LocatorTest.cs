using GalaSoft.MvvmLight.Ioc;
using ServicesGeneraux.Interfaces;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;

namespace TallaVo.Tests.TallaVo
{
    /// <summary>
    /// Les services comme le ViewModelLocator du programme les enregistre, avec la boîte de message
    /// de l'environnement de test à la place de la vraie.
    /// </summary>
    public static class LocatorTest
    {
        public static void Enregistrer(EnvironnementTest env)
        {
            SimpleIoc.Default.Reset();
            new ViewModelLocator();
            SimpleIoc.Default.Unregister<IMessageBoxService>();
            SimpleIoc.Default.Register<IMessageBoxService>(() => env.MessageBox);
        }
    }
}
