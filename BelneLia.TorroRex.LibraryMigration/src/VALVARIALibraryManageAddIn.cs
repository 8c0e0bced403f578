/*
 * Adds a ribbon button that opens the assay library management dialog. Initialize creates
 * ManageAssayLibraryCommand, and GetUICommandList wraps that command in a single ribbon entry.
 * Initialize therefore has to run first, or the entry carries a null command. Running the command
 * calls DoWork, which builds a fresh LibraryManageControl and view model, adapts them to the run
 * mode and shows them modally over the main window. The container and event aggregator come from
 * the constructor or, with the parameterless constructor, from Unity property injection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.LibraryMigration
{
    using Microsoft.Practices.Composite;

    public class VALVARIALibraryManageAddIn : VALVARIABasicPlugIn
    {
        #region constructors

        public VALVARIALibraryManageAddIn()
        {
        }

        public VALVARIALibraryManageAddIn(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.UnityContainer = container;
            this.EvnetAggregator = eventAggregator;
            Error = false;
        }

        #endregion

        #region properties

        private IUnityContainer _container;
        /// <summary>
        /// Marked for Unity injection so that an instance built with the parameterless constructor
        /// still gets a container; DoWork resolves services from it.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }
        private IEventAggregator _evnetAggregator;
        [Dependency]
        public IEventAggregator EvnetAggregator
        {
            get { return _evnetAggregator; }
            set { _evnetAggregator = value; }
        }
        #endregion

        public override bool Initialize(object args)
        {
            this.InitializeCommands();
            return true;
        }
        public override void Exit()
        {
        }

        /// <summary>
        /// Returns a one-item list; a new command object and bitmap are built on each call.
        /// </summary>
        public override IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            var cmdlist = new List<IValvariaPlugInCommand>();
            var command = new ValvariaLMPlugInCommand();//工具栏菜单文件
            command.TabItemName = @"VALVARIATabHome";//对应工具栏菜单文件中的Control的Name
            command.GroupItemName = @"Library";//对应工具栏菜单文件中的Group的Name
            command.GroupItemDisplayName = VALVARIAShellResource.Shell_GroupLibrary;
            command.ControlItemName = "ManageCustomLibrary";//对应工具栏菜单文件中的Control的Name
            command.ControlItemDisplayName = VALVARIAShellResource.CaptionTextManageAssayLibraries;
            command.ImplementCommand = this.ManageAssayLibraryCommand;
            // Pack URI into the VALVARIA.Localization assembly. A missing icon fails when the
            // ribbon list is built, not when the button is clicked.
            command.Image = new BitmapImage(new Uri(@"pack://application:,,,/VALVARIA.Localization;component/Resources/Icons/" + @"ManageCustomLibraries2-32.png"));
            command.Size = RibbonControlSize.Middle;
            command.sToolTip = VALVARIAShellResource.CaptionTextManageAssayLibraries;
            cmdlist.Add(command);
            return cmdlist;
        }

        public void InitializeCommands()
        {
            this.ManageAssayLibraryCommand = new DelegateCommand<object>(this.ExecuteManageAssayLibraryCommand,
                                                                       this.CanExecuteManageAssayLibraryCommand);
        }

        #region public command
        public ICommand ManageAssayLibraryCommand { get; private set; }

        #endregion

        #region public method

        /// <summary>
        /// Does not return until the dialog closes, because it uses ShowDialog.
        /// </summary>
        public override void DoWork(object args)
        {
            var window = new GenericWindow();
            window.CollapseAllButton(Visibility.Collapsed);
            var expView = new LibraryManageControl();
            window.SetHelpId("447");
            var opt = UnityContainer.Resolve<IValvariaOptions>();

            // In the Light and LightStudio run modes the control's View button is hidden; other
            // modes leave it visible.
            if (opt.RunMode == VALVARIARunMode.Light || opt.RunMode == VALVARIARunMode.LightStudio)
            {
                expView.ViewButton.Visibility = Visibility.Collapsed;
            }

            //为了解绑定的问题，每次使用一个View都创建一个ViewModel，并把它绑定上去
            var vm = new LibraryManageViewModel();
            // BuildUp fills the view model's injected members from the container before the view
            // model is attached to the view.
            UnityContainer.BuildUp(vm);
            expView.SetGridViewModel(vm);
            window.SetContent(expView);
            var option = UnityContainer.Resolve<IValvariaOptions>();
            window.ShowInTaskbar = option.IsShowDialogOnTaskBar;
            window.Title = VALVARIAShellResource.CaptionTextManageAssayLibraries;
            window.Owner = Application.Current.MainWindow;
            // The width is fixed, while the height follows the content.
            window.SizeToContent = SizeToContent.Height;
            window.Width = 1022;
            window.ShowDialog();
        }
        #endregion

        #region private method
        private void ExecuteManageAssayLibraryCommand(Object args)
        {
            this.DoWork(args);
        }

        /// <summary>
        /// Always enabled, so this command never greys out the ribbon button.
        /// </summary>
        private bool CanExecuteManageAssayLibraryCommand(Object args)
        {
            return true;
        }
        #endregion
    }
}
