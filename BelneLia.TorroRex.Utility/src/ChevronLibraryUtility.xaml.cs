using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Microsoft.Win32;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Chevron library utility.
    /// </summary>
    public partial class ChevronLibraryUtility : UserControl, IValvariaGenericWindowContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChevronLibraryUtility"/> class.
        /// </summary>
        public ChevronLibraryUtility()
        {
            this.InitializeComponent();
            // The option is read once, at construction. Changing IsShowChevronParser later has no
            // effect on this control's parser bar.
            if (VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaOptions>().IsShowChevronParser)
            {
                this.ParserBar.Visibility = Visibility.Visible;
            }
            else
            {
                this.ParserBar.Visibility = Visibility.Collapsed;
            }
        }

         /// <summary>
        /// Gets or sets Event aggregator
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets the custom library path.
        /// </summary>
        private string CurrentLibraryPath
        {
            get
            {
                // Re-resolved on every read. Library files go into a fixed subfolder of the
                // options' CustomerPath.
                return Path.Combine(VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaOptions>().CustomerPath, "V12");
            }
        }
        
        /// <summary>
        /// Handles the Click event of the GetLibraryButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GetLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any error starting the process is swallowed, so a failed click does nothing.
                Process.Start("https://esupport.example/S_Article?id=000097045");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the Click event of the OpenLibraryFolderButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OpenLibraryFolderButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder is created before the dialog opens so that the copy target exists.
                if (!Directory.Exists(this.CurrentLibraryPath))
                {
                    Directory.CreateDirectory(this.CurrentLibraryPath);
                }

                var dialog = new OpenFileDialog()
                {
                    DefaultExt = "aal",
                    Filter = "Aspen Assay Management Library|*.aal",
                    RestoreDirectory = true,
                    Multiselect = true
                };

                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    var configs = new List<LibraryConfig>();
                    foreach (var fileName in dialog.FileNames)
                    {
                        // Paths are lowercased, so the copied file and the library name taken from
                        // it are always lowercase.
                        var fullFilePath = fileName.ToLowerInvariant();
                        var onlyFileName = System.IO.Path.GetFileName(fullFilePath);
                        var desitationFileName = System.IO.Path.Combine(this.CurrentLibraryPath, onlyFileName).ToLowerInvariant();
                        // Any answer but Yes skips this file. Yes overwrites the existing copy.
                        if (System.IO.File.Exists(desitationFileName))
                        {
                            if (VALVARIAMessageService.HandleMessageWithVALVARIAStyle(string.Format(VALVARIABasicScreensResource.MessageFileAlreadyExistsInFolder, this.CurrentLibraryPath, onlyFileName), VALVARIAMessageBoxWindowButton.YesNo, VALVARIAMessageBoxWindowImage.Question) != MessageBoxResult.Yes)
                            {
                                continue;
                            }
                        }

                        System.IO.File.Copy(fullFilePath, desitationFileName, true);
                        var desFileInfo = new FileInfo(desitationFileName);
                        var libraryName = Path.GetFileNameWithoutExtension(desitationFileName);
                        var libraryConfig = new LibraryConfig()
                        {
                            ID = Guid.NewGuid(),
                            NodeText = libraryName,
                            LibraryText = libraryName,
                            FileName = libraryName,
                            Name = libraryName,
                            SourceID = 8,
                            IsBuildIn = false,
                            FilePath = desFileInfo.DirectoryName,
                            Access = 2
                        };

                        if (VALVARIALibraryConfiguration.Libraries.Any(x => x.Name.Equals(libraryConfig.Name)))
                        {
                            VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageDuplicateLibraryNameWithDetail, libraryConfig.Name));
                        }
                        else
                        {
                            var libraryManager = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaAssayLibraryManager>();
                            // Only libraries that load read-only are recorded. A library that
                            // fails to load is left out without a message.
                            if (libraryManager.LoadUserLibraryReadOnly(libraryConfig.FilePath, libraryConfig.FileName))
                            {
                                // Libraries is cast to List to append. If it is any other type,
                                // the cast throws and the outer catch reports it.
                                var libraryKey = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(libraryManager, libraryConfig.FilePath, libraryConfig.FileName);
                                libraryConfig.OtherPartPrivilege = libraryManager.GetUserLibraryPrivilege(libraryKey);
                                libraryConfig.IsLoaded = true;
                                ((List<LibraryConfig>)VALVARIALibraryConfiguration.Libraries).Add(libraryConfig);
                                configs.Add(libraryConfig);
                            }
                        }
                    }

                    // EventAggregator is set only when Unity builds up this control. The event is
                    // published even when no file was added, in which case Configs is empty.
                    this.EventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Publish(new VALVARIACustomLibraryChangedEventArgs()
                    {
                        Configs = configs,
                        ChangedType = VALVARIAAssayChangedType.Added
                    });

                    // The configuration file is rewritten after every confirmed dialog, so it
                    // follows the in-memory Libraries list.
                    VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(this.CurrentLibraryPath, "libraryconfiguration.xml"));
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining files. Files already copied and loaded stay
                // registered, but the event and the file rewrite are skipped.
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        /// <summary>
        /// Responds to click on Create Chevron Library button and runs the Chevron data converter plug-in.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CreateChevronLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The plug-in is resolved by its registration name. If none is registered under
                // that name, resolution throws and the catch shows the message.
                var chvOilLibPlugIn = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaPlugIn>("ChevronDataConverterPlugIn");
                chvOilLibPlugIn.Initialize(null);

                // Activate the PlugIn
                IEnumerable<IValvariaPlugInCommand> uiCommands = chvOilLibPlugIn.GetUICommandList();
                // Only the first UI command runs. A plug-in with no commands does nothing.
                if (uiCommands.Count() > 0)
                {
                    uiCommands.First().ImplementCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        /// <summary>
        /// Can close.
        /// </summary>
        /// <returns>>If window can close, return true.</returns>
        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Gets the UI.
        /// </summary>
        /// <returns>User control itself.</returns>
        public Control GetUI()
        {
            return this;
        }
    }
}
