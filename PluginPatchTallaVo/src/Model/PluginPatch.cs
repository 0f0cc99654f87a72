using System;
using ITallaVo.Model;
using PluginPatchTallaVo.View;
using System.Windows;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;

namespace PluginPatchTallaVo.Model
{
    /// <summary>
    /// Maintenance plug-in loaded by the host; it requires plug-in version 1.0 and is listed as
    /// "Patch".
    /// </summary>
    public class PluginPatch : ITallaVo.Interfaces.IPluginMaintenance
    {
        /// <summary>
        /// Version requise du plugin pour être exécuté
        /// </summary>
        public Version CurrentVersionPlugin { get { return new Version(1, 0); } }
        
        /// <summary>
        /// Description
        /// </summary>
        public string Name { get { return "Patch"; } }
        
        /// <summary>
        /// Execution de du plugin patch
        /// </summary>
        /// <returns></returns>
        public bool StartMaintenance() 
        {
            WindowPatch wPatch = new WindowPatch();
            wPatch.Show();
            // Runs the patch while the progress window is open; the window always closes
            // afterwards, whatever the result.
            bool isOk = wPatch.StartTrt();
            wPatch.Close();
            // True means the run finished without an exception, even when the host version skipped
            // the patch.
            return isOk;
        }
    }
}
