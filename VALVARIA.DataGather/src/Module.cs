/*
 * Module that, on Initialize, registers DataGatherIntegrator with the Unity container as a named
 * IValvariaPlugIn. Resolving it by that name then constructs the integrator with the container and
 * event aggregator injected.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;

namespace VALVARIA.DataGather
{
    [Module(ModuleName = "VALVARIA.DataGather")]
    public class Module : IModule
    {
        private IUnityContainer _container;
        private IScreenFactoryCatalog _screenFactoryCatalog;
        private ICommonShellViewRegistry _viewRegistry;
        public Module(IUnityContainer container, 
            IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
        {
            _container = container;
            _screenFactoryCatalog = screenFactoryCatalog;
            _viewRegistry = viewRegistry;
        }

        public void Initialize()
        {

            // The same string is exposed by ValvariaPlugInRegister.PlugInRegisterKey.
            _container.RegisterType<IValvariaPlugIn, DataGatherIntegrator>("DataGatherIntegrator");
        }
    }
}
