/*
 * Registers the library migration and library management add-ins with the Unity container as
 * IValvariaPlugIn implementations when the module initializes.
 */
using System.Windows.Controls;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Modularity;

using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// 
    /// </summary>
    [Module(ModuleName = "VALVARIA.LibraryMigration")]
    public class Module : IModule
    {
        /// <summary>
        /// Supplied through the constructor and used only in Initialize.
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="container"></param>
        public Module(IUnityContainer container)
        {
            this._container = container;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Initialize()
        {
            // Register the add-ins
            this._container.RegisterType<IValvariaPlugIn, VALVARIALibraryMigrationAddIn>("VALVARIALibraryMigrationAddIn");
            // Each registration is named, so the second does not replace the first and both can be
            // resolved.
            this._container.RegisterType<IValvariaPlugIn, VALVARIALibraryManageAddIn>("VALVARIALibraryManageAddIn");
        }
    }
}
