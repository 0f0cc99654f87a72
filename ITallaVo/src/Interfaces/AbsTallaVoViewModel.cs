using GalaSoft.MvvmLight;

namespace ITallaVo.Interfaces
{
    /// <summary>
    /// Base de tous les view models affichés dans la fenêtre principale : chacun dit s'il sait
    /// créer un PDF de son écran et le crée.
    /// </summary>
    public abstract class AbsTallaVoViewModel : ViewModelBase
    {
        public abstract bool CanCreatePDF { get; }

        public abstract void CreatePDF();
    }
}
