/*
 * Finds assay libraries left under the customer folder by earlier versions and lets the user
 * choose one to migrate. Initialize does nothing when a "V12" subfolder already exists and no
 * argument was passed. Otherwise it lists version-named subfolders ranking below V12, searches
 * each one recursively for UserAssayLibrary.aal, and sorts the hits newest first. With no hits it
 * has the chooser view model run its CreateCustomizeDirectory command; with hits it shows a modal
 * chooser window bound to that view model. Version order comes from CompareVersionString, which
 * reads the first two digit runs of a folder name as the main and build numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.LibraryMigration
{
    using Microsoft.Practices.Composite;

    public class VALVARIALibraryMigrationAddIn : VALVARIABasicPlugIn
    {
        #region constructors

        public VALVARIALibraryMigrationAddIn()
        {
        }

        public VALVARIALibraryMigrationAddIn(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.UnityContainer = container;
            this.EvnetAggregator = eventAggregator;
            Error = false;
        }

        #endregion

        #region properties

        private IUnityContainer _container;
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
            // A non-null args always bypasses the early return, so the search runs even when the
            // V12 folder exists.
            var customPath = UnityContainer.Resolve<IValvariaOptions>().CustomerPath;
            if (Directory.Exists(Path.Combine(customPath, "V12"))
            && args == null)
                return true;

            var libsdic = new Dictionary<string, List<LibraryInfo>>();
            var allpath = GetSubFolder(customPath);
            // Only this one file name and one library type are searched, so libsdic ends with at
            // most the single key "UserAssayLibrary".
            var reslibfilename = "UserAssayLibrary.aal";
            var reslibtype = "UserAssayLibrary";
            this.SearchAllLibrary(libsdic, allpath, reslibfilename, reslibtype);

            // SearchAllLibrary adds only non-empty lists, so this loop sets foundlibs exactly when
            // libsdic has an entry.
            var foundlibs = false;
            foreach (var lib in libsdic)
            {
                if (lib.Value.Count > 0)
                {
                    foundlibs = true;
                    break;
                }
            }
            //没有找到适合的文件夹，默认迁移上最新版本的资源库
            var vm = new VALVARIAMigrationChooserViewModel();
            VALVARIAGlobalObjectAccessor.Instance.BuildUpInstance(vm);
            if (!foundlibs)
            {
                vm.RunCommand("CreateCustomizeDirectory", null);
                // The information message appears only when args is non-null; a call with null
                // args stays silent.
                if (args != null)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageNoPreviousVersion, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return true;
            }
            else
            {
                vm.LibraryDic = libsdic;
                var window = new VALVARIAChooseMigrationLibrary();
                // With a container, the window is centred on the application's main window;
                // otherwise it is centred on the screen with no owner.
                if (UnityContainer != null)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = Application.Current.MainWindow;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Owner = null;
                }
                window.ChooseGrid.ViewModel = vm;
                window.ShowDialog();
            }
            return true;
        }

        /// <summary>
        /// Collects matches from all candidate folders into one list and adds it under libtype only
        /// if the list is non-empty. Dictionary.Add throws if the same libtype is added twice.
        /// </summary>
        private void SearchAllLibrary(Dictionary<string, List<LibraryInfo>> libsdic,List<string> filepath,string libfilename, string libtype)
        {
            var libs = new List<LibraryInfo>();
            foreach (var item in filepath)
            {
                var templibs = this.GetLibraries(item, libfilename, libtype);
                libs.AddRange(templibs);
            }
            if (libs.Count > 0)
            {
                // Sorting ascending by version and then reversing puts the newest library first.
                // List.Sort is not stable, so libraries with equal versions may come out in any
                // order.
                libs.Sort((left, right) => CompareVersionString(left.Version, right.Version));
                libs.Reverse();
                libsdic.Add(libtype, libs);
            }
        }

        /// <summary>
        /// Returns 1, -1 or 0, like a comparer. If either string fails ValidPath the result is 0,
        /// so an invalid name compares equal to everything. Main numbers are compared first, then
        /// build numbers. A version with only one number gets build -1, so "V10" sorts below
        /// "V10.0" because -1 &lt; 0.
        /// </summary>
        private int CompareVersionString(string leftversion, string rightversion)
        {
            string main1 = string.Empty, build1 = string.Empty;
            var valid1 = this.ValidPath(leftversion);
            if (valid1)
            {
                // Every digit run in the whole string counts: "V11.2" gives main 11 and build 2.
                var collection = Regex.Matches(leftversion, @"\d+");
                if (collection.Count > 0)
                {
                    main1 = collection[0].Value;
                }
                if (collection.Count > 1)
                {
                    build1 = collection[1].Value;
                }
                else
                {
                    build1 = "-1";
                }
            }

            string main2 = string.Empty, build2 = string.Empty;
            var valid2 = this.ValidPath(rightversion);
            if (valid2)
            {
                var collection = Regex.Matches(rightversion, @"\d+");
                if (collection.Count > 0)
                {
                    main2 = collection[0].Value;
                }
                if (collection.Count > 1)
                {
                    build2 = collection[1].Value;
                }
                else
                {
                    build2 = "-1";
                }
            }

            if (valid1 && !valid2)
                return 0;
            if (!valid1 && valid2)
                return 0;
            if (valid1 && valid2)
            {
                if (int.TryParse(main1, out var m1))
                {
                    if (int.TryParse(main2, out var m2))
                    {
                        if (m1 > m2)
                            return 1;
                        if (m1 < m2)
                            return -1;
                        //主版本号相同
                        if (int.TryParse(build1, out var b1))
                        {
                            if (int.TryParse(build2, out var b2))
                            {
                                if (b1 > b2)
                                    return 1;
                                if (b1 < b2)
                                    return -1;
                                //build版本号相同
                                return 0;
                            }
                        }
                    }
                }
                return 0;
            }
            return 0;
        }

        private List<string> GetSubFolder(string parentpath)
        {
            var subdic = new List<string>();
            var dirinfo = new DirectoryInfo(parentpath);
            if (dirinfo.Exists)
            {
                var fileinfos = dirinfo.GetFileSystemInfos();
                for (var i = 0; i < fileinfos.Length; i++)
                {
                    if (fileinfos[i] is FileInfo)
                        continue;
                    // Keeps only subfolders ranking below V12. "V11.3" has main 11 < 12 and is
                    // kept. "V12.1" has main 12 and build 1 > -1, so it is dropped. "V12" compares
                    // equal, and a name failing ValidPath returns 0, so both are dropped too.
                    var valid = CompareVersionString(fileinfos[i].Name, "V12");
                    if (valid < 0)//只搜索小于V12的版本
                        subdic.Add(fileinfos[i].FullName);
                }
            }
            return subdic;
        }

        /// <summary>
        /// Checks the trimmed last path segment for a word boundary followed by V or v and a digit,
        /// for example "V10" or "v9.1". The trailing bracket group is optional, so a match needs
        /// only the letter and one digit.
        /// </summary>
        private bool ValidPath(string path)
        {
            var info = new DirectoryInfo(path);
            if (Regex.IsMatch(info.Name.Trim(), @"\b[Vv]\d+[\.\d+]?"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the folder tree depth first. Each file whose name equals libfilename exactly, with
        /// case, yields a LibraryInfo for the folder that holds it. A missing folder yields an
        /// empty list.
        /// </summary>
        private List<LibraryInfo> GetLibraries(string libraryfolder, string libfilename, string libtype)
        {
            var libs = new List<LibraryInfo>();
            var dirinfo = new DirectoryInfo(libraryfolder);
            if (dirinfo.Exists)
            {
                var fileinfos = dirinfo.GetFileSystemInfos();
                for (var i = 0; i < fileinfos.Length; i++)
                {
                    var fileinfo = fileinfos[i] as FileInfo;
                    if (fileinfo != null)
                    {
                        if (string.Equals(fileinfo.Name, libfilename))
                        {
                            var lib = new LibraryInfo();
                            lib.LibraryType = libtype;
                            lib.Path = dirinfo.FullName;
                            // Version is the name of the immediate parent folder. A file at
                            // V10\sub\UserAssayLibrary.aal therefore gets version "sub", which
                            // fails ValidPath in later comparisons.
                            lib.Version = dirinfo.Name;
                            libs.Add(lib);
                        }
                    }
                    else
                    {
                        var templibs = GetLibraries(fileinfos[i].FullName, libfilename, libtype);
                        libs.AddRange(templibs);
                    }
                }
            }
            return libs;
        }
    }

    /// <summary>
    /// Describes one found library: the folder that holds the file, the type key it was searched
    /// under, and the folder name used as its version.
    /// </summary>
    public class LibraryInfo
    {
        public string Path { get; set; }
        public string LibraryType { get; set; }
        public string Version { get; set; }
    }
}
