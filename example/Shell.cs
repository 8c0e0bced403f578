using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.DockManager;
using VALVARIA.Host;

namespace VALVARIA.Example
{
    /// <summary>
    /// Does the host shell's part and no more: shows its main window, starts the parts through the
    /// host stand-in's start (HostStart), and offers one button per ribbon command, per screen that
    /// opens without a subject, per view of the navigator region and, at a PIMS start, per entrance a
    /// user starts.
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

        /// <summary>Screens that open without a subject; the others are opened from their navigator nodes.</summary>
        private static readonly string[] ScreenKeysWithoutSubject = { "AFAMSCDcalbirationScreen" };

        /// <summary>The panes shown, by name, as the shell's dock manager keeps them.</summary>
        private static readonly Dictionary<string, Window> Panes = new Dictionary<string, Window>();

        /// <summary>The main window, empty until the parts are started; screens shown by the parts open beside it.</summary>
        public static Window CreateWindow(IUnityContainer container)
        {
            IEventAggregator events = container.Resolve<IEventAggregator>();
            events.GetEvent<ShowScreenEvent>().Subscribe(args => ShowScreen(container, args));
            events.GetEvent<VALVARIACloseScreensEvent>().Subscribe(ClosePanes);
            return new Window { Title = "VALVARIA", Content = new WrapPanel(), Width = 800, Height = 450 };
        }

        /// <summary>Closes the panes named in a request to close panes (the screens may refuse).</summary>
        private static void ClosePanes(VALVARIACloseScreensEventArgs args)
        {
            if (args.CloseType != VALVARIACloseScreenType.ClosePanes)
            {
                return;
            }
            foreach (string name in args.PaneNames.ToList())
            {
                Window pane;
                if (name != null && Panes.TryGetValue(name, out pane))
                {
                    pane.Close();
                }
            }
        }

        public static void AddButtons(Window window, IUnityContainer container, IEnumerable<IValvariaPlugIn> plugIns, bool pimsStart)
        {
            var panel = (WrapPanel)window.Content;
            foreach (string key in ScreenKeysWithoutSubject)
            {
                string screenKey = key;
                panel.Children.Add(CreateButton(screenKey, () => ShowScreen(container, new ShowScreenEventArgs { ScreenFactoryKey = screenKey, PaneName = screenKey })));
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
            if (pimsStart)
            {
                panel.Children.Add(CreateButton("Setup wizard", () => container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(new VALVARIAServicerCommand { Name = "ShowSetupWizard" })));
                panel.Children.Add(CreateButton("Micro-cut wizard", () => container.Resolve<IValvariaCutCrudesEntrance>("VALVARIAPimsCutCrudesEntrance").GenerateMicroCutWizard()));
                panel.Children.Add(CreateButton("Evaluation", () => ShowEvaluation(container)));
                // The host's Save As runs the document's command, which the PIMS plug-in replaced: the case is saved beside the model.
                panel.Children.Add(CreateButton("Save As", () => container.Resolve<IValvariaDocument>().RunCommand("SaveAs", null)));
                panel.Children.Add(CreateButton("Update all branches", () =>
                {
                    var branches = (BelneLia.TorroRex.PIMSHostWrapper.AFAMPIMSBranchesSelectionViewModel)container.Resolve<IValvariaViewModel>("AFAMPIMSBranchesSelectionViewModel");
                    branches.BuildData();
                    new Window { Title = "Update all branches", Content = new BelneLia.TorroRex.PIMSHostWrapper.AFAMPIMSBranchesSelectionView { ViewModel = branches }, Width = 500, Height = 300 }.Show();
                }));
            }
        }

        private static Button CreateButton(string text, Action click)
        {
            var button = new Button { Content = text, Margin = new Thickness(4) };
            button.Click += (sender, e) => click();
            return button;
        }

        /// <summary>The evaluation of the current PIMS branch (the evaluation reads its crude units and cuts).</summary>
        private static void ShowEvaluation(IUnityContainer container)
        {
            IValvariaEvaluationEntrance evaluation = container.Resolve<IValvariaEvaluationEntrance>();
            evaluation.CurrentAssayBranch = container.Resolve<IValvariaOptions>().CurrentPimsBranch;
            evaluation.ShowEvaluationScreen();
        }

        /// <summary>
        /// Shows a screen the catalog creates by its key in a pane, as the shell's dock manager does, in a
        /// window of its own; a folder node names no screen, and a pane already shown under the name is
        /// activated instead. The screen whose window was activated last is the shell's active screen.
        /// </summary>
        public static void ShowScreen(IUnityContainer container, ShowScreenEventArgs args)
        {
            Window shown;
            if (args.ScreenFactoryKey == null)
            {
                return;
            }
            if (args.PaneName != null && Panes.TryGetValue(args.PaneName, out shown))
            {
                shown.Activate();
                return;
            }
            ScreenDocumentControl screen = container.Resolve<IScreenFactoryCatalog>().CreateScreen(args.ScreenFactoryKey);
            screen.InitializeScreen(container, args.ScreenSubject, new ScreenState());
            var window = new Window { Title = args.PaneName, Content = new ContentPane { Content = screen } };
            var shell = (CommonShellApplication)container.Resolve<IShellApplication>();
            var events = container.Resolve<IEventAggregator>();
            window.Activated += (sender, e) => shell.ActivateScreen(screen, events);
            window.Closing += (sender, e) => e.Cancel = !screen.Close();
            if (args.PaneName != null)
            {
                Panes[args.PaneName] = window;
            }
            window.Closed += (sender, e) =>
            {
                if (args.PaneName != null)
                {
                    Panes.Remove(args.PaneName);
                }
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
        /// <summary>
        /// args[0], if given, is the PIMS service address a PIMS host starts the program with. An
        /// exception that escapes a command is shown and the program goes on.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string startArgument = args.Length > 0 ? args[0] : null;
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            app.DispatcherUnhandledException += (sender, e) =>
            {
                MessageBox.Show(e.Exception.Message, "VALVARIA", MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = true;
            };
            app.Startup += (sender, e) =>
            {
                IUnityContainer container = HostStart.CreateContainer(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VALVARIA"));
                HostShell.Register(container);
                Window window = Shell.CreateWindow(container);
                app.MainWindow = window;
                window.Show();
                List<IValvariaPlugIn> plugIns = HostStart.Start(container, Shell.ModuleTypes, startArgument, Path.Combine(AppContext.BaseDirectory, "SampleData"));
                window.Closing += (s, c) => HostStart.Close(container, plugIns);
                if (startArgument != null)
                {
                    HostStart.StartPims(container);
                }
                Shell.AddButtons(window, container, plugIns, startArgument != null);
            };
            app.Run();
        }
    }
}
