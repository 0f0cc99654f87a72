using System.Collections.Generic;
using System.ComponentModel;

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// Retient les noms de propriétés qu'un view model annonce, comme une liaison de la vue les recevrait.
    /// </summary>
    public static class Notifications
    {
        public static List<string> Suivre(INotifyPropertyChanged vm)
        {
            List<string> noms = new List<string>();
            vm.PropertyChanged += (s, e) => noms.Add(e.PropertyName);
            return noms;
        }
    }
}
