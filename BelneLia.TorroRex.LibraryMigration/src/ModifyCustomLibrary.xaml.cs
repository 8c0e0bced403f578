/*
 * Edits a library's configuration, covering its name, its privilege entries and its list of
 * creators. The constructor builds the commands, then fills the reassign split button with every
 * local machine user plus a final entry that opens the Active Directory picker. Assigning
 * ViewModel calls ResetViewModel, which binds the creators grid and enables creator editing only
 * for a creator of a library that CanChange allows. Typing a key sequence opens a password dialog,
 * and accepting it sets IsHacked, which keeps creator editing on and makes CanClose check only the
 * read-only file attribute. Edits set TagButtomState, which re-evaluates ValidateModifyCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;

using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.LibraryMigration
{
	/// <summary>
	/// Interaction logic for ModifyCustomLibrary.xaml
	/// </summary>
	public partial class ModifyCustomLibrary : UserControl, IValvariaGenericWindowContent
	{
        /// <summary>
        /// Position in Keys of the next expected key; it returns to 0 on a mismatch and after a
        /// full match.
        /// </summary>
        private int index = 0;
		public ModifyCustomLibrary()
		{
            // Must run before the loop below, which reads AddCreatorCommand for every split item.
            InitializeCommands();
            // Creates the named elements such as LibraryName and ButtonReassign, which are null
            // until this call and are used in the lines that follow.
            this.InitializeComponent();
			this.Loaded +=new RoutedEventHandler(ModifyCustomLibrary_Loaded);
            this.PreviewKeyUp += ModifyCustomLibrary_PreviewKeyUp;
	    	LibraryName.TextChanged+=new TextChangedEventHandler(LibraryName_TextChanged);
            // Each local user becomes an item whose CommandParameter is the user name, so
            // ExecuteAddCreatorCommand takes its local-user branch.
            foreach (string creator in ActiveDirectoryUtility.GetUsersOnLocalMachine())
            {
                CommandableSplitItem splitItem = new CommandableSplitItem
                {
                    Content = creator,
                    Command = this.AddCreatorCommand,
                    CommandParameter = creator
                };

                ButtonReassign.Items.Add(splitItem);
            }

            // This item has no CommandParameter, so the command receives null and falls through to
            // the Active Directory picker branch.
            CommandableSplitItem addSplitItem = new CommandableSplitItem
            {
                Content = VALVARIABasicScreensResource.ModifyCustomLibraryDialog_AddSplitButton_FindText,
                Command = this.AddCreatorCommand,
            };
            ButtonReassign.Items.Add(addSplitItem);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void LibraryName_TextChanged(object sender, TextChangedEventArgs e)
		{
            // Any edit of the name marks the form as changed, which enables ValidateModifyCommand.
            this.TagButtomState=true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ModifyCustomLibrary_Loaded(object sender, RoutedEventArgs e)
		{
			this.LibraryName.Focus();
		}


        /// <summary>
        /// Set only by InputPassWord after the password dialog is accepted, and never cleared in
        /// this class, so the override lasts for the life of the control.
        /// </summary>
        private bool IsHacked { get; set; }

        /// <summary>
        /// 当没有获得Library文件夹的权限时，依然可以按照顺序输入键盘按钮，开启修改：
        /// 键盘输入顺序：上，上，下，下，左，右，左，右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModifyCustomLibrary_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // A matching key advances the position and any other key resets it without being
            // counted as a new start: Up, Up, Up gives 1, 2, then 0, because the third Up is
            // compared against Down.
            if (Keys[index] == e.Key)
            {
                index++;
            }
            else
            {
                index = 0;
            }

            // After all eight keys have matched in order, index equals the array length and the
            // password prompt opens.
            if (index == Keys.Count())
            {
                index = 0;
                InputPassWord();
            }
        }

        /// <summary>
        /// The eight-key sequence that PreviewKeyUp matches one key at a time.
        /// </summary>
        private Key[] Keys = new Key[] { Key.Up,Key.Up,Key.Down,Key.Down,Key.Left,Key.Right,Key.Left,Key.Right };

        /// <summary>
        /// 解锁修改创建者的权限
        /// </summary>
        public void InputPassWord()
        {
            // The password control supplies both the dialog's content and its validation through
            // CanClose.
            PassWord passWord = new PassWord();
            Window parentWindow = VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window;
            Window dialog = new Window
            {
                Content = passWord.GetUI(),
                Title = VALVARIAShellResource.Shell_ProductName,
                Width = 320,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = (parentWindow == null) ? Application.Current.MainWindow : parentWindow
            };
            // Enter closes the dialog with a true result only once CanClose accepts the password;
            // otherwise CanClose shows its error and the dialog stays open.
            dialog.PreviewKeyDown += (s, args) =>
            {
                if (args.Key == Key.Enter && passWord.CanClose())
                {
                    dialog.DialogResult = true;
                }
            };

            // ShowDialog blocks until the dialog closes, and any result other than true leaves the
            // override off.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            IsHacked = true;

            // Only the reassign controls are enabled here; ResetViewModel keeps them enabled on
            // later calls because IsHacked is now set.
            EnableReassign(true);
        }

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool  CanClose()
		{
            // Runs the read-only checks first and then the duplicate-name scan, showing a message
            // and returning false at the first failure. Without the override, an existing library
            // (OriginalConfig set) is blocked only when its OtherPartPrivilege differs, ignoring
            // case, and CanChange is false, while a new library is blocked whenever CanChange is
            // false.
            LibraryConfig config = this.ViewModel.GetDataObject() as LibraryConfig;
            if (!IsHacked)
            {
                if (this.OriginalConfig != null)
                {
                    if (!string.Equals(config.OtherPartPrivilege, this.OriginalConfig.OtherPartPrivilege, StringComparison.OrdinalIgnoreCase) &&
                        !config.CanChange())
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageFileIsReadOnly, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }
                else
                {
                    if (!config.CanChange())
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageFileIsReadOnly, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }  
            }
            else // ignore permission
            {
                // The override branch keeps the same structure but tests the ReadOnly bit of
                // FileAttribute in place of CanChange: a value of 0x21 (ReadOnly | Archive) masked
                // with 0x1 gives 0x1, so it is rejected.
                if (this.OriginalConfig != null)
                {
                    if (!string.Equals(config.OtherPartPrivilege, this.OriginalConfig.OtherPartPrivilege, StringComparison.OrdinalIgnoreCase) &&
                        (config.FileAttribute & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageFileIsReadOnly, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }
                else
                {
                    if ((config.FileAttribute & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageFileIsReadOnly, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }  
            }


            //获取所有的库名称，然后进行比对，来防止用户创建一个已存在的库
			foreach (LibraryConfig lib in VALVARIALibraryConfiguration.Libraries)
            {
                //判断库名重复
                //文件名path重复
                if (string.Equals(this.LibraryName.Text, lib.Name))
                {
                    if (config == null)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageDuplicateLibraryName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }

                    // A library with the same name (compared ordinally, case-sensitive) is allowed
                    // only if it is the same file, with FileName and FilePath both equal ignoring
                    // case; this lets a library be saved under its own name but not under another
                    // library's.
                    if (!string.Equals(config.FileName, lib.FileName, StringComparison.OrdinalIgnoreCase) ||
                        !string.Equals(config.FilePath, lib.FilePath, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageDuplicateLibraryName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }
            }      
            
			// Reached only when every check has passed.
			return true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public Control GetUI()
		{
			// The control serves as its own content for the generic window host.
			return this;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonModifyPrivilege_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The directory picker needs a domain login; without one, a warning is shown and
				// nothing changes.
				if(!ActiveDirectoryUtility.IsLoginDomain())
				{
                    VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.WarningForLoginDomain);
					return;
				}

				Window parentWindow=(VALVARIAUtility.GetParentByType(this,typeof(Window))as Window);

				ActiveDirectoryDialogWrapper wrapper=new ActiveDirectoryDialogWrapper();
				// The interop handle gives the native picker dialog an owner window.
				WindowInteropHelper interopHelper=
					new WindowInteropHelper((parentWindow==null) ? Application.Current.MainWindow : parentWindow);

		
				if (wrapper.PopupDialog(interopHelper.Handle))
				{
                    ActiveDirectoryObject[] objetcs = wrapper.GetSelectedActiveDirectoryObjects();
                    if(objetcs != null && objetcs.Count() > 0)
                    {
                        // Selected directory objects go to the main view model's AddPrivilege
                        // command, not to the creators child.
                        this.ViewModel.RunCommand("AddPrivilege", objetcs);
                    }
				}
			}
			catch (Exception ex)
			{
				// Any exception from the domain check or the picker is reported as a message
				// rather than propagated.
				VALVARIAMessageService.HandleMessage(ex.Message);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonReassign_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonDelete_Click(object sender, RoutedEventArgs e)
		{
            // The rows selected in the creators grid are passed to the first child view model's
            // RemoveRow.
            List<object> list = this.Creators.GetSelectDataRecords();
            IValvariaViewModel model = this.ViewModel.Children.FirstOrDefault();
            // The changed flag is set only if the child reports it can run RemoveRow, yet the
            // command runs whenever a child exists.
            if (model != null && model.CanRunCommand("RemoveRow", list))
            {
                this.TagButtomState = true;
            }
            if (model != null)
            {
                model.RunCommand("RemoveRow", list);
            } 
		}

        /// <summary>
        /// 
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }

            set
            {
                this._viewModel = value;
                // Each assignment re-applies the creators grid binding and the enabled state.
                this.ResetViewModel(this._viewModel);
            }
        }
        private IValvariaViewModel _viewModel;

        /// <summary>
        /// 
        /// </summary>
        public LibraryConfig OriginalConfig { get; set; }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="vm"></param>
		public void ResetViewModel(IValvariaViewModel vm)
		{
            //已获得修改环境的权限了
            if (IsHacked)
            {
                // With the override active, the creators grid binding and the creator check are
                // skipped entirely.
                this.EnableReassign(true);
                this.EnableAdd(true);
                return;
            }

            // 是否当前用户就是创建者
            bool isEnableNewUser = false;
            bool isEnableAdd = false;

            // The creators grid shows the first child view model of the main one.
            this.Creators.ViewModel = vm.Children.FirstOrDefault();
            LibraryConfig info = vm.GetDataObject() as LibraryConfig;
            // When CanChange fails, both flags stay false and all creator controls end up
            // disabled.
            if (info.CanChange())
            {
                List<string> creatorNames = null;
                List<string> creatorPaths = null;
                // Splits the privilege string into parallel lists of creator names and creator
                // paths.
                PrivilegeStringHelper.GetCreator(info.OtherPartPrivilege, out creatorNames, out creatorPaths);

                int i = 0;
                foreach (string creatorDomain in creatorPaths)
                {
                    bool localAccount = PrivilegeStringHelper.CreatorIsLocalAccount(info.OtherPartPrivilege, creatorDomain);
                    // A single match is enough: the current user being any listed creator, or any
                    // entry with an empty path, enables editing, and later entries cannot turn it
                    // off again.
                    if (ActiveDirectoryUtility.CurrentUserIsCreator(creatorDomain, localAccount) ||
                        string.IsNullOrEmpty(creatorDomain))
                    {
                        isEnableNewUser = true;
                        isEnableAdd = true;
                    }
                    
                    i++;
                }
            }

            this.EnableReassign(isEnableNewUser);
            this.EnableAdd(isEnableAdd);

		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="isEnable"></param>
        public void EnableReassign(bool isEnable)
        {
            // The reassign button, the creators grid and the delete button are always toggled
            // together.
            ButtonReassign.IsEnabled = isEnable;
            Creators.IsEnabled = isEnable;
            ButtonDelete.IsEnabled = isEnable;
        }

        public void EnableAdd(bool isEnable)
        {
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        public void InitializeCommands()
        {
            // AddCreatorCommand can always execute; ValidateModifyCommand follows TagButtomState.
            this.AddCreatorCommand = new DelegateCommand<object>(new Action<object>(this.ExecuteAddCreatorCommand),
                new Func<object, bool>(this.CanExecuteAddCreatorCommand));

            //Validate and Modify Library config File
            this.ValidateModifyCommand = new DelegateCommand<object>(new Action<object>(this.ExecuteValidateModifyCommand),
                new Func<object, bool>(this.CanExecuteValidateModifyCommand));
        }

        #region "ValidateModify after changed"
        /// <summary>
        /// The setter calls RaiseCanExecuteChanged, so bound controls re-query
        /// ValidateModifyCommand; setting the property rather than the field is what triggers this.
        /// </summary>
        public bool TagButtomState
        {
            get
            {
                return tagButtonState;
            }
            set
            {
                this.tagButtonState = value;
                (this.ValidateModifyCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Backing field; writing it directly would skip the can-execute notification.
        /// </summary>
        private Boolean tagButtonState;
        /// <summary>
        /// Determines whether this instance [can execute validate modify] the specified arg.
        /// </summary>
        /// <param name="arg">The arg.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute validate modify] the specified arg; otherwise, <c>false</c>.
        /// </returns>
        private Boolean CanExecuteValidateModifyCommand(object arg)
        {

            // The command stays disabled until some edit has set the flag.
            if (TagButtomState)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes the validate modify command.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ExecuteValidateModifyCommand(object obj)
        {
        }
        #endregion

        #region "AddCreatorCommand"
        /// <summary>
        /// Gets or sets the add creator command.
        /// </summary>
        /// <value>The add creator command.</value>
        public ICommand AddCreatorCommand { get; set; }

        /// <summary>
        /// Executes the add creator command.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ExecuteAddCreatorCommand(object args)
        {
            // A non-empty argument is a local user name from one of the split items built in the
            // constructor.
            if (args != null && !string.IsNullOrEmpty(args.ToString()))
            {
                this.TagButtomState = true;

                // Adds the local user as a creator, then ResetViewModel recomputes which controls
                // are enabled.
                this.ViewModel.RunCommand("AddLocalUser", args.ToString());

                this.ResetViewModel(this.ViewModel);

                return;
            }
           

            // A null or empty argument, from the find item, leads to the same domain check and
            // picker flow that the privilege button uses.
            try
            {
                if (!ActiveDirectoryUtility.IsLoginDomain())
                {
                    VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.WarningForLoginDomain);
                    return;
                }

                Window parentWindow = (VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window);

                ActiveDirectoryDialogWrapper wrapper = new ActiveDirectoryDialogWrapper();
                WindowInteropHelper interopHelper = new WindowInteropHelper((parentWindow == null) ? Application.Current.MainWindow : parentWindow);


                if (wrapper.PopupDialog(interopHelper.Handle))
                {
                    var objets = wrapper.GetSelectedActiveDirectoryObjects();
                    if (objets != null && objets.Count() > 0)
                    {
                        // The form is marked as changed only when at least one directory object
                        // was picked.
                        this.TagButtomState = true;

                        this.ViewModel.RunCommand("AddDomainUser", objets);

                        //重建视图
                        this.ResetViewModel(this.ViewModel);
                    }
                }
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        /// <summary>
        /// Determines whether this instance [can Execute add creator] the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can Execute add creator] the specified args; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteAddCreatorCommand(object args)
        {
            // Always executable, so every split item stays clickable.
            return true;
        }
        #endregion

		#region Validate and Modify Library Config File
		/// <summary>
		/// Its can-execute state follows TagButtomState.
		/// </summary>
		public ICommand ValidateModifyCommand
		{
			get;
			set;
		}
		#endregion
	}
}
