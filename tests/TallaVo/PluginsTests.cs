using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;
using TallaVo.Model.Datas;
using TallaVo.Model.Plugins;
using Xunit;

namespace TallaVo.Tests.TallaVo
{
    public class PluginsTests
    {
        [Fact]
        public void PluginsLoaderTrouveLesPluginsEtLePatchDuDossierPlugins()
        {
            PluginsLoader loader = new PluginsLoader();

            Assert.Equal(new[] { "Encoder un placement bancaire", "Mes notes", "Mes placements bancaires" },
                loader.ChargerPlugins().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("Patch", loader.ChargerPluginMaintenance().Name);
        }

        [Fact]
        public void UnClicEnvoieLoadMenuPourUnItemDuProgrammeEtLoadPluginPourUnPlugin()
        {
            Messenger.Reset();
            PluginTallaVo menuRecu = null;
            IPlugin pluginRecu = null;
            Messenger.Default.Register<PluginTallaVo>(this, MessengerManager.LOAD_MENU, p => menuRecu = p);
            Messenger.Default.Register<IPlugin>(this, MessengerManager.LOAD_PLUGIN, p => pluginRecu = p);

            PluginTallaVo item = new PluginTallaVo();
            new MenuItemPerso("Mes comptes", item, "Gérer mes comptes").Charger.Execute(null);
            Assert.Same(item, menuRecu);
            Assert.Null(pluginRecu);

            IPlugin notes = new PluginsLoader().ChargerPlugins().First(p => p.Name == "Mes notes");
            menuRecu = null;
            new MenuItemPerso(notes.Name, notes).Charger.Execute(null);
            Assert.Same(notes, pluginRecu);
            Assert.Null(menuRecu);
        }
    }
}
