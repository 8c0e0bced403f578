using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using BelneLia.Visualisation.CommonShell;
using VALVARIA.Host;

namespace VALVARIA.Example
{
    /// <summary>
    /// Does the host shell's part and no more: builds the container, registers the event aggregator
    /// and the host stand-ins, initializes each part's module, initializes every plug-in and shows
    /// one button per ribbon command.
    /// </summary>
    public static class Shell
    {
        /// <summary>The module types of the parts in the build, in load order.</summary>
        public static readonly Type[] ModuleTypes =
        {
            typeof(BelneLia.TorroRex.LibraryMigration.Module),
            typeof(VALVARIA.McPlotAutoGenerator.Module),
            typeof(VALVARIA.DataGather.Module),
        };

        public static IUnityContainer CreateContainer()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            HostStandIns.Register(container, Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VALVARIA"));
            return container;
        }

        public static List<IValvariaPlugIn> LoadPlugIns(IUnityContainer container)
        {
            foreach (Type moduleType in ModuleTypes)
            {
                ((IModule)container.Resolve(moduleType)).Initialize();
            }
            var plugIns = new List<IValvariaPlugIn>(container.ResolveAll<IValvariaPlugIn>());
            foreach (IValvariaPlugIn plugIn in plugIns)
            {
                plugIn.Initialize(null);
            }
            return plugIns;
        }

        public static Window CreateWindow(IUnityContainer container, IEnumerable<IValvariaPlugIn> plugIns)
        {
            var panel = new WrapPanel();
            var catalog = (ScreenFactoryCatalog)container.Resolve<IScreenFactoryCatalog>();
            foreach (string key in catalog.ScreenFactoryKeys)
            {
                string screenKey = key;
                var open = new Button { Content = screenKey, Margin = new Thickness(4) };
                open.Click += (sender, e) => new Window { Title = screenKey, Content = catalog.CreateScreen(screenKey) }.Show();
                panel.Children.Add(open);
            }
            foreach (object view in container.Resolve<ICommonShellViewRegistry>().GetContents(CommonShellRegions.NavigatorRegion, container))
            {
                panel.Children.Add(new ContentControl { Content = view });
            }
            foreach (IValvariaPlugIn plugIn in plugIns)
            {
                foreach (IValvariaPlugInCommand command in plugIn.GetUICommandList())
                {
                    panel.Children.Add(new Button
                    {
                        Content = command.TabItemName + " / " + command.GroupItemName + " / " + command.ControlItemName,
                        ToolTip = command.sToolTip,
                        Command = command.ImplementCommand,
                        CommandParameter = command.CommandParameter,
                        Margin = new Thickness(4)
                    });
                }
            }
            return new Window { Title = "VALVARIA", Content = panel, Width = 800, Height = 450 };
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            IUnityContainer container = Shell.CreateContainer();
            var app = new Application();
            app.Run(Shell.CreateWindow(container, Shell.LoadPlugIns(container)));
        }
    }
}
