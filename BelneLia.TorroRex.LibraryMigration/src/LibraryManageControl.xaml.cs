/*
 * Manages library configurations in a grid, where the user can create, add, modify, delete,
 * remove, update and view them. When the grid's selection changes, the panel decides which action
 * buttons are enabled. Each button handler reads the selected LibraryConfig list from the grid. It
 * may then show a modal GenericWindow or a message box, and finally passes a command name and the
 * config or configs to the grid's view model through RunCommand. Every handler uses
 * LibraryGrid.ViewModel, so SetGridViewModel is expected to be called before any button is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Localization;
using System.Collections.Generic;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
	/// Interaction logic for LibraryManageControl.xaml
	/// </summary>
	public partial class LibraryManageControl : IValvariaGenericWindowContent
	{
		public LibraryManageControl()
		{
			this.InitializeComponent();

            // The grid's child controls exist only after InitializeComponent, so the handler is
            // attached afterwards.
            LibraryGrid.MainGrid.SelectionChanged += MainGrid_SelectionChanged;
		}

        /// <summary>
        /// Button states come from four exclusive branches chosen in order. An empty selection
        /// allows only Create and Add. A selection the grid reports as all created by the current
        /// user enables everything. A selection with any AFAMLDirectory source disables Modify but
        /// allows Delete. Any other selection disables Delete. A final check then disables Modify
        /// whenever more than one config is selected.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configlsit = this.LibraryGrid.GetSelectedConfig();
            if (configlsit.Count == 0)
            {
                this.CreatorButton.IsEnabled = true;
                this.AddButton.IsEnabled = true;
                this.ModifyButton.IsEnabled = false;
                this.DeleteButton.IsEnabled = false;
                this.RemoveButton.IsEnabled = false;
                this.UpdateButton.IsEnabled = false;
                this.ViewButton.IsEnabled = false;
            }
            else if (LibraryGrid.IsAllCreateByCurrentUser())
            {
                // The grid's check passed for every selected config, so all actions are offered.
                this.CreatorButton.IsEnabled = true;
                this.AddButton.IsEnabled = true;
                this.ModifyButton.IsEnabled = true;
                this.DeleteButton.IsEnabled = true;
                this.RemoveButton.IsEnabled = true;
                this.UpdateButton.IsEnabled = true;
                this.ViewButton.IsEnabled = true;
            }
            else if (configlsit.Any(x => x.SourceID == (int)LibrarySourceType.AFAMLDirectory))
            {
                // At least one selected config has an AFAMLDirectory source. Such a selection can
                // be deleted but not modified.
                this.CreatorButton.IsEnabled = true;
                this.AddButton.IsEnabled = true;
                this.ModifyButton.IsEnabled = false;
                this.DeleteButton.IsEnabled = true;
                this.RemoveButton.IsEnabled = true;
                this.UpdateButton.IsEnabled = true;
                this.ViewButton.IsEnabled = true;
            }
            else
            {
                // The selection is neither all created by the current user nor includes an
                // AFAMLDirectory source, so Delete stays off.
                this.CreatorButton.IsEnabled = true;
                this.AddButton.IsEnabled = true;
                this.ModifyButton.IsEnabled = true;
                this.DeleteButton.IsEnabled = false;
                this.RemoveButton.IsEnabled = true;
                this.UpdateButton.IsEnabled = true;
                this.ViewButton.IsEnabled = true;

                if (configlsit.Count == 1)
                {
                    // For a single selection, Modify is also turned off if the config is marked as
                    // failed or its library file is missing. For example, FilePath "c:\libs" and
                    // FileName "lib1" make the check look for "c:\libs\lib1.aal".
                    if (configlsit.First().IsFail)
                    {
                        this.ModifyButton.IsEnabled = false;
                    }
                    else if (!File.Exists(configlsit.First().FilePath + @"\" + configlsit.First().FileName + ".aal"))
                    {
                        this.ModifyButton.IsEnabled = false;
                    }
                }
            }

            // This runs after every branch, so a multi-selection never enables Modify, not even in
            // the all-created-by-current-user branch.
            if (configlsit.Count > 1)
            {
                this.ModifyButton.IsEnabled = false;
            }
        }

		#region IValvariaGenericWindowContent Members

		/// <summary>
		/// Always returns true, so this content never blocks its host window from closing.
		/// </summary>
		public bool CanClose()
		{
			return true;
		}

		public System.Windows.Controls.Control GetUI()
		{
			return this;
		}

        #endregion

        /// <summary>
        /// The grid's view model is the target of every RunCommand call in this panel.
        /// </summary>
        public void SetGridViewModel(IValvariaViewModel vm)
        {
            LibraryGrid.ViewModel = vm;
        }

        /// <summary>
        /// Fills a new config from dialog input. The location is lowercased before it is split, so
        /// the stored path and name are lowercase: "C:\Libs\My.aal" gives FilePath "c:\libs" and
        /// FileName "my". Name, LibraryText and NodeText all take the library name, a fresh Guid is
        /// assigned, and the source is AFAML.
        /// </summary>
        static void AddCustomLibraryToConfig(LibraryConfig config, string locationText, string libraryName)
        {
            _ = VALVARIALibraryConfiguration.Libraries;

            config.IsBuildIn = false;
            string location = locationText.ToLowerInvariant();
            config.FilePath = Path.GetDirectoryName(location);
            config.FileName = Path.GetFileNameWithoutExtension(location);
            config.Name = libraryName;
            config.LibraryText = libraryName;
            config.NodeText = libraryName;
            config.ID = Guid.NewGuid();
            config.SourceID = (int)LibrarySourceType.AFAML;
        }

        /// <summary>
        /// Shows the create dialog and, on confirmation, sends a "create" command with a config
        /// that records the current user as creator.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            GenericWindow win = new GenericWindow();

            Window parent = VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window;

            CreateCustomLibrary createLib = new CreateCustomLibrary();

            win.SetContent(createLib);
            win.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextCreate, createLib.ButtonCommand);
            win.Title = VALVARIABasicScreensResource.TitleCreateLibrary;
            // If no ancestor Window is found, the dialog is owned by the application's main window
            // instead.
            win.Owner = parent is null ? Application.Current.MainWindow : parent;
            win.SetHelpId("457");
            if (win.ShowDialog() == true)
            {
                // The config is built only when the dialog returns true, so cancelling sends
                // nothing to the view model.
                LibraryConfig config = new LibraryConfig();
                AddCustomLibraryToConfig(config, createLib.Location.Text, createLib.LibraryName.Text);
                // On a domain login the creator is stored as the domain user path; otherwise it is
                // the local user string. Null is passed as the existing privilege string.
                if (ActiveDirectoryUtility.IsLoginDomain())
                {
                    config.OtherPartPrivilege = PrivilegeStringHelper.SetCreator(null, ActiveDirectoryUtility.GetCurrentDomainUserPath());
                }
                else
                {
                    config.OtherPartPrivilege = PrivilegeStringHelper.SetCreator(null, ActiveDirectoryUtility.GetLocalUserString());
                }

                LibraryGrid.ViewModel.RunCommand("create", config);
            }
        }

        /// <summary>
        /// Follows the same flow as Create, but it sets IsOpen on the content and does not write
        /// creator privileges before sending "add".
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            GenericWindow win = new GenericWindow();

            Window parent = VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window;

            AddCustomLibrary addCustomLibrary = new AddCustomLibrary();
            VALVARIAHelpProvider.SetHelpId(addCustomLibrary, "458");
            addCustomLibrary.IsOpen = true;
            win.Title = VALVARIABasicScreensResource.TitleAddLibrary;
            win.Owner = parent is null ? Application.Current.MainWindow : parent;
            win.SetContent(addCustomLibrary);
            win.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextAdd, addCustomLibrary.ButtonCommand);
            win.SetHelpId("458");
            if (win.ShowDialog() == true)
            {
                LibraryConfig config = new LibraryConfig();
                AddCustomLibraryToConfig(config, addCustomLibrary.Location.Text, addCustomLibrary.LibraryName.Text);

                LibraryGrid.ViewModel.RunCommand("add", config);
            }
        }

        /// <summary>
        /// Edits only the first selected config. Privilege edits go to a clone, so a cancelled
        /// dialog leaves the selected config unchanged.
        /// </summary>
        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configList = LibraryGrid.GetSelectedConfig();
            if (configList.Count > 0)
            {
                GenericWindow win = new GenericWindow();

                Window parent = VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window;

                ModifyCustomLibrary modify = new ModifyCustomLibrary();

                win.Title = VALVARIABasicScreensResource.TitleModifyLibrary;

                win.Owner = parent is null ? Application.Current.MainWindow : parent;

                LibraryConfig selectedConfig = configList.FirstOrDefault();
                LibraryConfig cloneConfig = new LibraryConfig();
                cloneConfig.Clone(selectedConfig);
                // The dialog receives the original config, while the privilege and creator view
                // models work on the clone.
                modify.OriginalConfig = selectedConfig;

                PrivilegeViewModel privilege = new PrivilegeViewModel();
                CreatorViewModel creator = new CreatorViewModel();
                privilege.Children.Add(creator);
                privilege.Config = cloneConfig;
                creator.Config = cloneConfig;

                modify.ViewModel = privilege;

                modify.LibraryName.Text = cloneConfig.Name;
                modify.TagButtomState = false;

                win.SetContent(modify);
                win.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextModify, modify.ValidateModifyCommand);
                // This reassigns Owner to the application's main window, replacing the
                // parent-based value set above.
                win.Owner = Application.Current.MainWindow;
                win.SetHelpId("459");
                if (win.ShowDialog() == true)
                {
                    bool updateRelatedViewModel = false;

                    selectedConfig.IsBuildIn = false;

                    // The rename is tracked with an ordinal comparison, so
                    // "UpdateLibraryViewModel" is sent only when the name actually changed.
                    if (!string.Equals(selectedConfig.Name, modify.LibraryName.Text))
                    {
                        selectedConfig.Name = modify.LibraryName.Text;
                        updateRelatedViewModel = true;       
                    }
                    selectedConfig.LibraryText = modify.LibraryName.Text;
                    selectedConfig.NodeText = modify.LibraryName.Text;
                    // Each confirmed modify gives the config a new ID and the AFAML source, even
                    // if nothing else changed.
                    selectedConfig.ID = Guid.NewGuid();
                    selectedConfig.SourceID = (int)LibrarySourceType.AFAML;
                    // Privilege changes made in the dialog are copied back from the clone only at
                    // this point.
                    selectedConfig.OtherPartPrivilege = cloneConfig.OtherPartPrivilege;

                    // The whole selection list is passed. It holds one item whenever Modify is
                    // enabled, because multi-selection disables the button.
                    LibraryGrid.ViewModel.RunCommand("modify", configList);

                    if (updateRelatedViewModel)
                       LibraryGrid.ViewModel.RunCommand("UpdateLibraryViewModel",selectedConfig);
                }
            }
        }

        /// <summary>
        /// This is static and gets the grid explicitly. A null parent makes the confirmation window
        /// owned by the application's main window.
        /// </summary>
        private static void DeleteCustomLibrary(List<LibraryConfig> ConfigList, UIElement parent, LibraryManageGridControl grid)
        {
            string message = VALVARIABasicScreensResource.MessageDeleteLibrary;

            GenericWindow win = new GenericWindow { Title = VALVARIABasicScreensResource.TitleDeleteLibrary };
            Window parentWin = parent is null ? null : VALVARIAUtility.GetParentByType(parent, typeof(Window)) as Window;
            win.Owner = parentWin is null ? Application.Current.MainWindow : parentWin;

            DeleteCustomLibrary deleteLibrary = new DeleteCustomLibrary();
            deleteLibrary.SetMessage(message);
            win.SetContent(deleteLibrary);
            // The delete button gets no command; "delete" runs only if the window's ShowDialog
            // returns true.
            win.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextDelete, null);
            if (win.ShowDialog() == true)
            {
                grid.ViewModel.RunCommand("delete", ConfigList);
            }
        }
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configList = LibraryGrid.GetSelectedConfig();
            if (configList.Count > 0)
            {
                DeleteCustomLibrary(configList, this, this.LibraryGrid);
            }
        }

        /// <summary>
        /// Removal is confirmed through an OK/Cancel warning message box, and only OK sends
        /// "remove" with the whole selection.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configList = LibraryGrid.GetSelectedConfig();
            if (configList.Count > 0)
            {
                if (VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.MessageRemoveLibrary, VALVARIAMessageBoxWindowButton.OKCancel, VALVARIAMessageBoxWindowImage.Warning) == MessageBoxResult.OK)
                {
                    LibraryGrid.ViewModel.RunCommand("remove", configList);
                }
            }
        }

        /// <summary>
        /// Shows a wait cursor while "update" runs. The finally block restores the earlier override
        /// cursor even if the command throws. Any exception is reported by its message and is not
        /// rethrown.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configList = LibraryGrid.GetSelectedConfig();
            if (configList.Count > 0)
            {
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    LibraryGrid.ViewModel.RunCommand("update", configList);
                }
                catch (Exception ex)
                {
                    VALVARIAMessageService.HandleMessage(ex.Message);
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
        }

        /// <summary>
        /// Uses the same wait-cursor and error-reporting pattern as Update, but for the "view"
        /// command.
        /// </summary>
        private void ViewButton_Click(object sender, RoutedEventArgs e)
        {
            List<LibraryConfig> configList = LibraryGrid.GetSelectedConfig();
            if (configList.Count > 0)
            {
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    LibraryGrid.ViewModel.RunCommand("view", configList);
                }
                catch (Exception ex)
                {
                    VALVARIAMessageService.HandleMessage(ex.Message);
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
        }

        /// <summary>
        /// Calls PopupChevronLibraryUtility and then, once it returns, has the grid's view model
        /// rebuild its data.
        /// </summary>
        private void ChevronButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIAUtility.PopupChevronLibraryUtility();
            LibraryGrid.ViewModel.BuildData();
        }
    }
}
