using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ITallaVo.Interfaces;

namespace TallaVo.Model.Plugins
{
    /// <summary>
    /// Charge les plugins des assemblies du dossier Plugins à côté de l'exe. Les erreurs de
    /// chargement remontent à l'appelant.
    /// </summary>
    public class PluginsLoader
    {
        #region attributs

        public static string FOLDER_PLUGINS = "Plugins";

        #endregion


        #region methodes

        /// <summary>
        /// Une instance de chaque classe IPlugin trouvée.
        /// </summary>
        public List<IPlugin> ChargerPlugins()
        {
            return ChargerInstances<IPlugin>();
        }

        /// <summary>
        /// Le premier plugin de maintenance trouvé, null s'il n'y en a pas.
        /// </summary>
        public IPluginMaintenance ChargerPluginMaintenance()
        {
            return ChargerInstances<IPluginMaintenance>().FirstOrDefault();
        }

        private List<T> ChargerInstances<T>()
        {
            List<T> instances = new List<T>();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FOLDER_PLUGINS);

            foreach (string fichier in Directory.GetFiles(path, "*.dll"))
            {
                Assembly assembly = Assembly.LoadFrom(fichier);
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
                    {
                        instances.Add((T)Activator.CreateInstance(type));
                    }
                }
            }
            return instances;
        }

        #endregion
    }
}
