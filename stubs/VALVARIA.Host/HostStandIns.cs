// Registers the host stand-ins in the container, as the host shell registers its services
// before it loads the plug-ins: options, document, the in-memory engine and the shell parts.
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace VALVARIA.Host
{
    /// <summary>
    /// Builds one SI unit table from four quantity-unit pairs and one property list that the
    /// library manager, the case manager and the current case share (the case takes the table's
    /// first unit set), registers these with named view-model types, then points the global object
    /// accessor at this container.
    /// </summary>
    public static class HostStandIns
    {
        public static void Register(IUnityContainer container, string customerPath)
        {
            InMemoryUnitTable units = InMemoryUnitTable.CreateSI(new Dictionary<string, string>
            {
                { "Temperature", "K" }, { "Fraction", "%" }, { "Standard Density", "kg/m3" }, { "Viscosity", "cSt" }
            });
            var catalogue = new InMemoryPropertyList(units);
            var caseManager = new InMemoryCaseManager(catalogue);
            var currentCase = new InMemoryCase(catalogue, System.Linq.Enumerable.First(units.UnitSets));
            container.RegisterInstance<IValvariaUnitTable>(units);
            container.RegisterInstance<IValvariaPropertyList>(catalogue);
            container.RegisterInstance<IValvariaAssayLibraryManager>(new InMemoryAssayLibraryManager(catalogue));
            container.RegisterInstance<IValvariaCaseManager>(caseManager);
            container.RegisterInstance<IValvariaComponentList>(new InMemoryComponentList());
            container.RegisterInstance<IValvariaCalculateAssay>(new InMemoryCalculateAssay());
            container.RegisterInstance<IValvariaOptions>(new HostOptions(customerPath));
            container.RegisterInstance<IValvariaDocument>(new HostDocument(container, currentCase, caseManager));
            container.RegisterInstance<IScreenFactoryCatalog>(new ScreenFactoryCatalog());
            container.RegisterInstance<ICommonShellViewRegistry>(new CommonShellViewRegistry());
            container.RegisterInstance<IShellApplication>(new CommonShellApplication());
            container.RegisterType<IValvariaPlotManager, VALVARIAPlotManager>("VALVARIAPlotManager", new ContainerControlledLifetimeManager());
            container.RegisterType<IValvariaViewModel, VALVARIAWizardViewModel>("VALVARIAWizardViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAAssayLibraryManagerViewModel>("VALVARIAAssayLibraryManagerViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAPropertyFilterViewModel>("VALVARIAPropertyFilterViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAAssaySelectionViewModel>("VALVARIAAssaySelectionViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAAssayViewModel>("VALVARIAAssayViewModel");
            VALVARIAGlobalObjectAccessor.Instance.UnityContainer = container;
        }
    }
}
