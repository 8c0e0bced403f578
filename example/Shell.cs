using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.DockManager;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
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
            typeof(BelneLia.TorroRex.PIMSHostWrapper.Module),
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

        /// <summary>
        /// startArgument is the program's start argument, handed to every plug-in as the shell does.
        /// A PIMS host starts the program with its service address there; the stand-in PIMS service
        /// is opened under that address on this machine.
        /// </summary>
        public static List<IValvariaPlugIn> LoadPlugIns(IUnityContainer container, string startArgument)
        {
            if (!string.IsNullOrEmpty(startArgument))
            {
                AssayManagerEndpoint.Open(startArgument, new AssayManagerStandIn());
                container.Resolve<IValvariaOptions>().AppStartArg = startArgument;
            }
            foreach (Type moduleType in ModuleTypes)
            {
                ((IModule)container.Resolve(moduleType)).Initialize();
            }
            var plugIns = new List<IValvariaPlugIn>(container.ResolveAll<IValvariaPlugIn>());
            foreach (IValvariaPlugIn plugIn in plugIns)
            {
                plugIn.Initialize(startArgument);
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
                open.Click += (sender, e) => ShowScreen(container, new ShowScreenEventArgs { ScreenFactoryKey = screenKey, PaneName = screenKey });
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
            container.Resolve<IEventAggregator>().GetEvent<ShowScreenEvent>().Subscribe(args => ShowScreen(container, args));
            return new Window { Title = "VALVARIA", Content = panel, Width = 800, Height = 450 };
        }

        /// <summary>
        /// Shows a screen the catalog creates by its key in a pane, as the shell's dock manager does, in a
        /// window of its own; a folder node names no screen. The screen whose window was activated last
        /// is the shell's active screen.
        /// </summary>
        public static void ShowScreen(IUnityContainer container, ShowScreenEventArgs args)
        {
            if (args.ScreenFactoryKey == null)
            {
                return;
            }
            ScreenDocumentControl screen = container.Resolve<IScreenFactoryCatalog>().CreateScreen(args.ScreenFactoryKey);
            screen.InitializeScreen(container, args.ScreenSubject, new ScreenState());
            var window = new Window { Title = args.PaneName, Content = new ContentPane { Content = screen } };
            var shell = (CommonShellApplication)container.Resolve<IShellApplication>();
            var events = container.Resolve<IEventAggregator>();
            window.Activated += (sender, e) => shell.ActivateScreen(screen, events);
            window.Closing += (sender, e) => e.Cancel = !screen.Close();
            window.Closed += (sender, e) =>
            {
                if (shell.ActiveWindow.ActiveScreen == screen)
                {
                    shell.ActivateScreen(null, events);
                }
            };
            window.Show();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            IUnityContainer container = Shell.CreateContainer();
            var app = new Application();
            app.Run(Shell.CreateWindow(container, Shell.LoadPlugIns(container, args.Length > 0 ? args[0] : null)));
        }
    }
}
