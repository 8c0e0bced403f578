/*
 * Registers the auto-plot plug-in with the Unity container when the composite framework
 * initializes this module. The registration is named by the key from ValvariaPlugInRegister, so
 * code that resolves IValvariaPlugIn by that name gets a VALVARIAMcPlotAutoGeneratorPlugin built
 * by the container, with its container and event aggregator injected.
 */
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Modularity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace VALVARIA.McPlotAutoGenerator
{
    public class ValvariaPlugInRegister
    {
        /// <summary>
        /// This fixed name is the one under which the plug-in type is registered, and any code that
        /// resolves the plug-in must use the same string.
        /// </summary>
        public static string PlugInRegisterKey { get { return "VALVARIAMcPlotAutoGenerator"; } }
    }

    [Module(ModuleName = "VALVARIA.McPlotAutoGenerator")]
    public class Module : IModule
    {
        private IUnityContainer _container;
        private IScreenFactoryCatalog _screenFactoryCatalog;
        private ICommonShellViewRegistry _viewRegistry;

        public Module(IUnityContainer container, IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
        {
            _container = container;
            _screenFactoryCatalog = screenFactoryCatalog;
            _viewRegistry = viewRegistry;
        }

        public void Initialize()
        {
            _container.RegisterType<IValvariaPlugIn, VALVARIAMcPlotAutoGeneratorPlugin>(ValvariaPlugInRegister.PlugInRegisterKey);
        }
    }
}
