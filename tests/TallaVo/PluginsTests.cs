/*
 * Checks that PluginsLoader finds the three plug-ins, compared by name in sorted order so that the
 * load order does not matter, and loads "Patch" separately as the maintenance plug-in.
 */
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
    }
}
