using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using System.Reflection;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// This class contains all feedstock libraries used in Hysys UI, by read/write configuration file "libraryconfiguration.xml"
    /// Customers can modify configuration file to add their own libraries, after hysys start, they can see new libraries
    /// </summary>
    public class VALVARIALibraryConfiguration
    {
        /// <summary>
        /// Null until first read; the Libraries getter fills it lazily from the configuration
        /// service.
        /// </summary>
        private static LibraryConfigs<LibraryConfig> _libraries = null;
        public static LibraryConfigs<LibraryConfig> Libraries
        {
            get
            {
                // A null value set through the setter makes the next get read the file again.
                if (_libraries == null)
                    _libraries = ReadLibraryConfigurationFile();
                return _libraries;
            }
            set
            {
                _libraries = value;
            }
        }

        /// <summary>
        /// Works on the backing field, so calling this before Libraries is first read throws a null
        /// reference.
        /// </summary>
        public static void RemoveLibraryConfig(LibraryConfig config)
        {
            _libraries.Remove(config);
        }

        /// <summary>
        /// Gets or sets the service. May be nul, and will set to suitable service by Hysys if you have more libraries
        /// </summary>
        public static IPredefineLibraryConfigService LibraryConfigService = new DefaultPredefineLibraryConfigService();

        /// <summary>
        /// Sets the library configuration service.
        /// </summary>
        /// <param name="service">The service.</param>
        public static void SetLibraryConfigService(IPredefineLibraryConfigService service)
        {
            LibraryConfigService = service;
        }

        /// <summary>
        /// Gets the built in library names.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetBuildInLibraryNames()
        {
            List<string> libnames = new List<string>();
            if (Libraries != null)
            {
                Libraries.ForEach(con=>
                {
                    if (con.IsBuildIn)
                        libnames.Add(con.Name);
                });
            }
            return libnames;
        }

        /// <summary>
        /// Gets the name of all library.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetAllLibraryNames()
        {
            List<string> libnames = new List<string>();
            if (Libraries != null)
            {
                Libraries.ForEach(con =>
                {
                    if(con.IsLoaded)
                        libnames.Add(con.Name);
                });
            }
            return libnames;
        }

        /// <summary>
        /// Gets the name of the user library.
        /// </summary>
        /// <returns></returns>
        public static string GetUserLibraryName()
        {
            if (Libraries != null)
            {
                // The first non-built-in entry in list order counts as the user library; others
                // after it are ignored.
                var lib = Libraries.FirstOrDefault(con => !con.IsBuildIn);
                if (lib != null)
                    return lib.Name;
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the built in library by name.
        /// </summary>
        /// <param name="lm">The lm.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static IValvariaAssayLibrary GetEngineLibraryObjectByLibraryName(IValvariaAssayLibraryManager lm,string name)
        {
            if (lm == null)
                return null;
            if (Libraries == null)
                return null;
            // Name match is ordinal and case-sensitive; a null or unknown name yields null config
            // and thus a null result.
            LibraryConfig con = Libraries.FirstOrDefault(c => string.Equals(c.Name, name));
            return GetEngineObjectByConfig(lm, con);
        }

        /// <summary>
        /// Gets the engine object by configuration.
        /// </summary>
        /// <param name="lm">The lm.</param>
        /// <param name="config">The library configuration.</param>
        /// <returns></returns>
        public static IValvariaAssayLibrary GetEngineObjectByConfig(IValvariaAssayLibraryManager lm,LibraryConfig config)
        {
            if (lm == null || config == null)
                return null;
            // Built-in libraries are looked up by FileName, not by Name; custom ones need both
            // FilePath and FileName.
            if (config.IsBuildIn)
                return lm.GetBuiltInLibraryByName(config.FileName);
            else
            {
                var obj = VALVARIAUtility.GetCustomAssayLibraryByFilePath(lm, config.FilePath, config.FileName);
                if (obj != null)
                    return obj;
            }
            return null;
        }

        /// <summary>
        /// Gets the library name by UI text.
        /// </summary>
        /// <param name="displaytext">The displaytext.</param>
        /// <returns></returns>
        public static string GetLibraryNameByUIText(string displaytext)
        {
            if (Libraries == null)
                return string.Empty;
            // Only the first entry with matching display text is used, so duplicate display texts
            // hide later libraries.
            LibraryConfig config = Libraries.FirstOrDefault(con => string.Equals(con.LibraryText, displaytext));
            if (config == null || string.IsNullOrEmpty(config.Name))
                return string.Empty;
            return config.Name;
        }

        /// <summary>
        /// Gets the UI text by library name.
        /// </summary>
        /// <param name="libname">The libname.</param>
        /// <returns></returns>
        public static string GetUITextByLibraryName(string libname)
        {
            if (Libraries == null)
                return string.Empty;
            LibraryConfig config = Libraries.FirstOrDefault(con => string.Equals(con.Name, libname));
            if (config == null || string.IsNullOrEmpty(config.LibraryText))
                return string.Empty;
            return config.LibraryText;
        }

        public static string GetUITextByEngineID(int id)
        {
            if (Libraries == null)
                return string.Empty;
            // Returns null rather than empty when the matching entry has no LibraryText.
            LibraryConfig config = Libraries.FirstOrDefault(con => con.SourceID == id);
            if (config == null)
                return string.Empty;
            return config.LibraryText;
        }

        /// <summary>
        /// Gets the engine ID by UI text.
        /// </summary>
        /// <param name="uitext">The uitext.</param>
        /// <returns></returns>
        public static int GetEngineIDByUIText(string uitext)
        {
            // -1 means no list or no match; callers must not treat it as a valid source ID.
            if (Libraries == null)
                return -1;
            LibraryConfig config = Libraries.FirstOrDefault(con => string.Equals(con.LibraryText, uitext));
            if (config == null)
                return -1;
            return config.SourceID;
        }

        /// <summary>
        /// Determines whether the specified uitext is library UI text.
        /// </summary>
        /// <param name="uitext">The uitext.</param>
        /// <returns></returns>
        public static bool IsLibraryUIText(string uitext)
        {
            if (Libraries == null)
                return false;
            if (Libraries.FirstOrDefault(con => string.Equals(con.LibraryText, uitext)) == null)
                return false;
            return true;
        }

        #region generate libconfig file
        public static void GenerateLibraryConfigurationFile(string filePath)
        {
            // With a null service nothing is written and no error is raised.
            if (LibraryConfigService != null)
                LibraryConfigService.GenerateLibraryConfigurationFile(filePath,Libraries);
        }
        #endregion

        #region read libconfig file
        /// <summary>
        /// Reads from the install folder, not the user folder, and replaces Libraries only when the
        /// file deserializes to a list.
        /// </summary>
        public static void LoadHysysLibraryConfig()
        {
            System.UriBuilder codeBase = new System.UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            string configpath = System.IO.Path.GetDirectoryName(System.Uri.UnescapeDataString(codeBase.Path)) + "\\libraryconfiguration.xml";  
            FileStream fs = null;
            if (System.IO.File.Exists(configpath))
            {
                XmlSerializer xz = new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>));
                fs = new FileStream(configpath, FileMode.Open, FileAccess.Read);
                // A deserialize failure throws here and leaves the stream open, since there is no
                // try block.
                LibraryConfigs<LibraryConfig> readfile = xz.Deserialize(fs) as LibraryConfigs<LibraryConfig>;
                fs.Close();
                if (readfile != null)
                    Libraries = readfile;
            }
        }

        public static LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
        {
            // A null service yields an empty list, so the lazy getter never returns null while a
            // service is set.
            if (LibraryConfigService != null)
                return LibraryConfigService.ReadLibraryConfigurationFile();
            return new LibraryConfigs<LibraryConfig>();
        }

        #endregion

        /// <summary>
        /// Syncs owner rights both ways for every library the engine can resolve; unresolved ones
        /// keep their config value untouched.
        /// </summary>
        public static void UpdateConfigsPrivilege()
        {
            IValvariaAssayLibraryManager lm = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            foreach (var c in Libraries)
            {
                if (GetEngineLibraryObjectByLibraryName(lm, c.Name) != null)
                {
                    // The engine keys a custom library by its file path, a built-in one by name.
                    string key = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(lm, c.FilePath, c.FileName) ?? c.Name;
                    // The engine's stored rights win over the config value and overwrite it.
                    string pr = lm.GetUserLibraryPrivilege(key);
                    if (!string.IsNullOrEmpty(pr))
                    {
                        c.OtherPartPrivilege = pr;
                        continue;
                    }
                    else if (!string.IsNullOrEmpty(c.OtherPartPrivilege))
                    {
                        // The engine has none but the config does, so the config value is pushed
                        // to the engine.
                        lm.SetUserLibraryPrivilege(key, c.OtherPartPrivilege);
                        continue;
                    }
                    else
                    {
                        // Neither side has rights: the current user becomes owner, as a domain
                        // path when logged into a domain, else as a local creator.
                        string allPrivileges = string.Empty;
                        if (ActiveDirectoryUtility.IsLoginDomain())
                        {
                            string domainUser = ActiveDirectoryUtility.GetCurrentDomainUserPath();

                            allPrivileges = PrivilegeStringHelper.AddPrivilegeInformation(string.Empty, domainUser);
                        }
                        else
                        {
                            string localUser = ActiveDirectoryUtility.GetLocalUserString();

                            allPrivileges = PrivilegeStringHelper.AddLocalCreator(string.Empty, localUser);
                        }
                        lm.SetUserLibraryPrivilege(key, allPrivileges);
                        c.OtherPartPrivilege = allPrivileges;
                        continue;
                    }
                }
            }
            
        }
    }
}
