/*
 * Declares a maintenance plugin: a name and version to identify it, and StartMaintenance, which
 * returns a Boolean to its caller.
 */
using System;
namespace ITallaVo.Interfaces
{
    public interface IPluginMaintenance
    {
        string Name { get; }
        Version CurrentVersionPlugin { get; }

        Boolean StartMaintenance();
    
    }
}
