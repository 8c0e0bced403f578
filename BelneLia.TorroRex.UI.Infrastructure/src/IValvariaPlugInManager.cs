using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A registry of plug-ins, keyed by name and looked up by name or ID.
    /// </summary>
    public interface IValvariaPlugInManager
    {
        /// <summary>
        /// The plug-in is stored under mappingName, which is the key used by ContainPlugIn and
        /// RemovePlugIn.
        /// </summary>
        void AddPlugIn(string mappingName, IValvariaPlugIn valvariaPlugIn);

        IValvariaPlugIn GetPlugInByName(string plugInName);

        /// <summary>
        /// Gets the plug in by ID.
        /// </summary>
        /// <param name="plugInID">ID of the plug in.</param>
        /// <returns></returns>
        IValvariaPlugIn GetPlugInByID(System.Guid plugInID);

        List<IValvariaPlugIn> GetAllPlugIn();

        bool ContainPlugIn(string key);

        void RemovePlugIn(string plugInName);

        /// <summary>
        /// initialize all plugins in the extension folder
        /// </summary>
        /// <param name="args">args for initialize</param>
        /// <returns></returns>
        string InitializeAllPlugIn(object args);

        /// <summary>
        /// Returns false when the named plug-in fails to initialize.
        /// </summary>
        bool InitializePlugIn(string plugInName, object args);

        /// <summary>
        /// Calls Exit on every plug-in.
        /// </summary>
        void ExitAllPlugIn();

        /// <summary>
        /// Refresh plug in commands.
        /// </summary>
        void RefreshPlugInCommands();

        /// <summary>
        /// After import scdassayloader.dll, all plug-in could be used on this dll. It must called at first
        /// so all plug in which use this dll will initialize correctly afterwards.
        /// </summary>
        void InitializeValvariaIntegrator();

        /// <summary>
        /// Loads the given files at run time; the dictionary is keyed by file.
        /// </summary>
        void DynamicLoadAssembly(Dictionary<string, PlugInInfo> dicFilesToLoad);

        /// <summary>
        /// Removes the given assemblies at run time.
        /// </summary>
        void DynamicRemoveAssembly(Dictionary<string, PlugInInfo> dicFilesToRemove);
    }
}
