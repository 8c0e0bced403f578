using System.Windows;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;

using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The module name is the key the Prism module catalog uses to find and load this module, so
    /// renaming it breaks any catalog entry that refers to it.
    /// </summary>
    [Module(ModuleName = "VALVARIA.PIMSHostWrapper")]
    public class Module : IModule
    {
        /// <summary>
        /// Container, catalog and registry are all supplied by Unity when the module is built, and
        /// are kept so Initialize can register types after construction.
        /// </summary>
        IUnityContainer _container;
        IScreenFactoryCatalog _screenFactoryCatalog;
        ICommonShellViewRegistry _viewRegistry;

        /// <summary>
        /// constructor 
        /// </summary>
        public Module(IUnityContainer container, IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
        {
            // Nothing is registered here, because Prism calls Initialize separately once the
            // module has been constructed.
            _container = container;
            _screenFactoryCatalog = screenFactoryCatalog;
            _viewRegistry = viewRegistry;
        }

        /// <summary>
        /// Register VALVARIA views
        /// </summary>
        public void Initialize()
        {
            //register the navigator view
            _container.RegisterType<IValvariaNavigatorView, PIMSTableNavigatorView>("PIMSNavigatorView", new ContainerControlledLifetimeManager());

            //register the navigator view with the navigator region
            _viewRegistry.RegisterViewWithRegion(CommonShellRegions.NavigatorRegion, PIMSNavigatorView);

            //register the VALVARIA entrance class. so the navigator view can resolve.
            _container.RegisterType<IValvariaPimsEntrance, VALVARIAPimsEntrance>("VALVARIAPimsEntrance");

            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, VALVARIAReCutViewModel>("VALVARIAReCutViewModel");
            // Each view model is registered by name under the one IValvariaViewModel interface, so the
            // name given on resolve picks the class and a mistyped name fails only at run time.
            _container.RegisterType<IValvariaViewModel, VALVARIAEvaluationViewModel>("VALVARIAEvaluationViewModel");
            // The find crude view model is the only view model kept as a single container-wide
            // instance, so every screen that resolves it shares its state.
            _container.RegisterType<IValvariaViewModel, VALVARIAFindCrudeViewModel>("VALVARIAFindCrudeViewModel", new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaViewModel, VALVARIASetupEvaluationViewModel>("VALVARIASetupEvaluationViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAResultsViewModel>("VALVARIAResultsViewModel");
            // This is registered without a name, so it is the default mapping for IValvariaTemplate
            // and resolving with no name returns it.
            _container.RegisterType<IValvariaTemplate, VALVARIATemplate>();

            //register the VALVARIARecutScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIARecutScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAReCutScreen.FactoryKey, typeof(VALVARIAReCutScreen));

            //VALVARIA Cutting view
            _container.RegisterType<IValvariaCutCrudesEntrance, VALVARIAPimsCutCrudesEntrance>("VALVARIAPimsCutCrudesEntrance");

            //register the VALVARIAEvaluationScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAEvaluationScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAEvaluationScreen.FactoryKey, typeof(VALVARIAEvaluationScreen));
            // The evaluation entrance has no name, unlike the other entrances, so it has to be
            // resolved with no name.
            _container.RegisterType<IValvariaEvaluationEntrance, VALVARIAEvaluationEntrance>();

            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsTableViewModel>("VALVARIAPimsTableViewModel");

            //register the VALVARIAPimsTablesScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsTablesScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsTablesScreen.FactoryKey, typeof(VALVARIAPimsTablesScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens                                          
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsCrudeMapViewModel>("VALVARIAPimsCrudeMapViewModel");

            //register the VALVARIAPimsCrudeMapScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsCrudeMapScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsCrudeMapScreen.FactoryKey, typeof(VALVARIAPimsCrudeMapScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens                                          
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsPropertyMapViewModel>("VALVARIAPimsPropertyMapViewModel");

            //register the VALVARIAPimsPropertyMapScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsPropertyMapScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsPropertyMapScreen.FactoryKey, typeof(VALVARIAPimsPropertyMapScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens                                          
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsBuyTableViewModel>("VALVARIAPimsBuyTableViewModel");

            //register the VALVARIAPimsBuyTableScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsBuyTableScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsBuyTableScreen.FactoryKey, typeof(VALVARIAPimsBuyTableScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens                                          
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsCrdDistlTableViewModel>("VALVARIAPimsCrdDistlTableViewModel");

            //register the VALVARIAPimsCrdDistlTableScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsCrdDistlTableScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsCrdDistlTableScreen.FactoryKey, typeof(VALVARIAPimsCrdDistlTableScreen));
            
            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchesViewModel>("VALVARIAPimsAssayBranchesViewModel");

            //register the VALVARIAPimsAssayBranchesScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsAssayBranchesScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsAssayBranchesScreen.FactoryKey, typeof(VALVARIAPimsAssayBranchesScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchViewModel>("VALVARIAPimsAssayBranchViewModel");

            //register the VALVARIAPimsAssayBranchScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsAssayBranchScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsAssayBranchScreen.FactoryKey, typeof(VALVARIAPimsAssayBranchScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchExcelViewModel>("VALVARIAPimsAssayBranchExcelViewModel");

            //register the VALVARIAPimsAssayBranchExcelScreen screen Factory with the VALVARIA screen factory catalog Key used to create the screen class is defined on VALVARIAPimsAssayBranchExcelScreen.FactoryKey
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPimsAssayBranchExcelScreen.FactoryKey, typeof(VALVARIAPimsAssayBranchExcelScreen));

            //register the VALVARIA view models with the container so they can be injected into the screens
            _container.RegisterType<IValvariaViewModel, AFAMSCDcalibViewModel>("AFAMSCDcalibViewModel");

            //register the AFAMSCDcalib screen Factory with the VALVARIA screen factory catalog
            _screenFactoryCatalog.RegisterScreenFactory("AFAMSCDcalbirationScreen", typeof(AFAMSCDcalib));

            //Register the PIMS integrator
            _container.RegisterType<IValvariaPlugIn, VALVARIAPimsIntegrator>("VALVARIAPimsIntegrator", new ContainerControlledLifetimeManager());

            //register the VALVARIA servicer classes so the integrator class can resolve them.
            _container.RegisterType<IValvariaServicer, VALVARIAServicer>("VALVARIAServicer", new ContainerControlledLifetimeManager());
            // Servicers and the integrator are container-controlled singletons, so every consumer
            // that resolves them by name shares one instance for the life of the container.
            _container.RegisterType<IValvariaPimsServicer, VALVARIAPimsServicer>("VALVARIAPimsServicer", new ContainerControlledLifetimeManager());

            // These recut, calibration and selection view models are registered under
            // IValvariaViewModel only, and no screen factory for them is registered in this module.
            _container.RegisterType<IValvariaViewModel, AFAMSCDCalibrationViewModel>("AFAMSCDCalibrationViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAReCutSetupViewModel>("VALVARIAReCutSetupViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAReCutCutInfoViewModel>("VALVARIAReCutCutInfoViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAReCutFractionationViewModel>("VALVARIAReCutFractionationViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIATowerLossCutViewModel>("VALVARIATowerLossCutViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIARecutPropertyCutMapViewModel>("VALVARIARecutPropertyCutMapViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAReCutPreviewViewModel>("VALVARIAReCutPreviewViewModel");
            _container.RegisterType<IValvariaViewModel, AFAMPIMSBranchesSelectionViewModel>("AFAMPIMSBranchesSelectionViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIACutInfoOfMicroCutViewModel>("VALVARIACutInfoOfMicroCutViewModel");
        }

        /// <summary>
        /// create a view
        /// </summary>
        private object PIMSNavigatorView(IUnityContainer container)
        {
            // Because the navigator view is registered as a singleton, every call returns the same
            // instance, and the Id below is set on that same object again.
            var navigatorView = container.Resolve<IValvariaNavigatorView>("PIMSNavigatorView");
            // The navigator view always gets the fixed Id 52, and the shell may use it to tell
            // this navigator apart from others.
            navigatorView.Id = 52;
            return navigatorView;
        }
    }
}
