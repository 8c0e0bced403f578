namespace BelneLia.TorroRex.UI.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Plug-in life cycle: Initialize, then DoWork and RunCommand, then Exit.
    /// </summary>
    public interface IValvariaPlugIn
    {

        /// <summary>
        /// Initializes this object.
        /// </summary>
        /// <returns>true=ok,false=fail</returns>
        bool Initialize(object args);

        /// <summary>
        /// Does the work.
        /// </summary>
        void DoWork(object args);

        /// <summary>
        /// Exits this object.
        /// </summary>
        void Exit();

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        object Error { get; set; }

        /// <summary>
        /// Commands are dispatched by name string.
        /// </summary>
        void RunCommand(string commandname, object args);

        /// <summary>
        /// The ID GetPlugInByID looks the plug-in up by.
        /// </summary>
        System.Guid ID { get; set; }

        /// <summary>
        /// Get commands in UI if any.
        /// </summary>
        IEnumerable<IValvariaPlugInCommand> GetUICommandList();

        #region Assemblies

        /// <summary>
        /// A list of assemlies which will be added to Assembly set when this Plugin is to be used
        /// </summary>
        List<string> ModuleAssemblies { get; }
        #endregion
    }
}
