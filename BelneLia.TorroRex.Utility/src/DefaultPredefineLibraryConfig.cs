/*
 * Supplies two implementations of the library-configuration service: one reads and writes an XML
 * list of library entries, the other returns a fixed in-memory list and persists nothing. Reading
 * finds the file in a subfolder of the customer path taken from resolved options, copies it in
 * from beside the executing assembly when it is missing, clears its read-only flag and
 * deserializes it, deleting the file if parsing fails. Writing serializes a given collection over
 * a target path. A separate step adds a fixed built-in entry to a loaded list when no entry
 * carries its name.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using System.Reflection;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The default library configuration service
    /// </summary>
    public class DefaultPredefineLibraryConfigService : IPredefineLibraryConfigService
    {
        /// <summary>
        /// Read library configuration file.
        /// </summary>
        /// <returns></returns>
        public LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
        {
            // Options come from the global Unity container, so it must be set up before this is
            // called.
            IValvariaOptions _valvariaOptions = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaOptions>();
            string path = System.IO.Path.Combine(_valvariaOptions.CustomerPath, "V12");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string configFilePath = System.IO.Path.Combine(path, "libraryconfiguration.xml");

            if (!System.IO.File.Exists(configFilePath))
            {
                // CodeBase is a URI; the unescape turns sequences such as %20 back into spaces to
                // give a usable directory path.
                System.UriBuilder codeBase = new System.UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                string appInstallPath = System.IO.Path.GetDirectoryName(System.Uri.UnescapeDataString(codeBase.Path));
                string sourceFilePath = System.IO.Path.Combine(appInstallPath, "libraryconfiguration.xml");

                //try to copy default libraryconfiguration.xml from installation folder.
                if (System.IO.File.Exists(sourceFilePath))
                {
                    System.IO.File.Copy(sourceFilePath, configFilePath, true);
                }
            }

            if (System.IO.File.Exists(configFilePath))
            {
                System.IO.FileInfo readerInfo = new System.IO.FileInfo(configFilePath);
                // Clearing read-only here lets the delete below and later writes succeed, since
                // File.Delete throws on a read-only file.
                if ((readerInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    readerInfo.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                }

                XmlSerializer xz = new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>));//不用修改！
                FileStream fs = new FileStream(configFilePath, FileMode.Open, FileAccess.Read);
                LibraryConfigs<LibraryConfig> readfile = new LibraryConfigs<LibraryConfig>();
                try
                {
                    readfile = xz.Deserialize(fs) as LibraryConfigs<LibraryConfig>;
                }
                catch (Exception ex)
                {
                    // The stream is closed first so the file is not held open when it is deleted.
                    fs.Close();
                    //delete the broken file.
                    System.IO.File.Delete(configFilePath);
                    // Deserialize threw, so this is still the empty collection created above; on
                    // the next call the file is missing and the installed copy is copied in again.
                    return readfile;
                }
                fs.Close();
                return readfile;
            }
            // Neither a customer file nor an installed copy exists, so an empty list is returned.
            return new LibraryConfigs<LibraryConfig>();
        }

        /// <summary>
        /// Matches Name by exact, case-sensitive comparison; edits the passed collection in place
        /// and writes nothing to disk.
        /// </summary>
        public void ValidateChevronLibraryConfig(LibraryConfigs<LibraryConfig> libraryConfigs)
        {
            foreach (LibraryConfig config in libraryConfigs)
            {
                //has chevron assay libaray, just exit
                if (string.Equals(config.Name, "Chevron Assay Library"))
                {
                    return;
                }
            }

            //there is no chevron assay library, need insert it
            LibraryConfig chevronAssayConfig = new LibraryConfig();
            chevronAssayConfig.FileName = "ChevronAssayLibrary";
            chevronAssayConfig.Name = "Chevron Assay Library";
            chevronAssayConfig.NodeText = "Chevron Assay Library";
            chevronAssayConfig.LibraryText = "Chevron Assay Library";
            chevronAssayConfig.ID = new Guid("C7040A09-224B-468F-894C-435DA0785F87");
            chevronAssayConfig.SourceID = 2;
            chevronAssayConfig.IsBuildIn = true;
            chevronAssayConfig.Access = 0;

            // Index 1 places the new entry right after the first existing one.
            libraryConfigs.Insert(1, chevronAssayConfig);
        }

        /// <summary>
        /// Generate library configuration file.
        /// </summary>
        /// <param name="filePath"></param>
        public void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries)
        {
            try
            {
                System.IO.FileInfo sourceFileInfo = new System.IO.FileInfo(filePath);
                if (sourceFileInfo.Exists && (sourceFileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    sourceFileInfo.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                }

                // FileMode.Create truncates an existing file or creates a new one.
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                XmlSerializer xz = new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>));//不用修改！
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                // Newlines in text are normalized to the writer's newline characters and entitized
                // in attribute values.
                xmlWriterSettings.NewLineHandling = NewLineHandling.Replace;
                // The writer is flushed before the stream is closed, so no buffered output is lost.
                XmlWriter xmlwriter = XmlWriter.Create(fs, xmlWriterSettings);
                xz.Serialize(xmlwriter, libraries);
                xmlwriter.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                // Failures are only shown to the user; the caller gets no exception or return
                // value.
                MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName);
            }
        }
    }

    /// <summary>
    /// Predefines only the built-in assay library
    /// </summary>
    public class NoPredefineLibraryConfigService : IPredefineLibraryConfigService
    {
        /// <summary>
        /// Returns only the built-in assay library
        /// </summary>
        /// <returns></returns>
        public LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
        {
            // A new one-entry list is built on every call, so changes made by callers are not
            // kept.
            LibraryConfig aspenassayconfig = new LibraryConfig() 
            { 
                ID = new Guid("C7040A09-224B-468F-894C-435DA0785F85"),
                IsBuildIn = true,
                Name = "Assay Library 2013",
                LibraryText = "Aspen Assay Library",
                NodeText = "Aspen Assay Library",
                FileName = "AspenAssayLibrary",
                IsFail = false,
                IsLoaded = true,
                SourceID = 2
            };
            LibraryConfigs<LibraryConfig> _libraries = new LibraryConfigs<LibraryConfig>();
            _libraries.Add(aspenassayconfig);
            return _libraries;
        }


        /// <summary>
        /// Nothing is persisted by this service.
        /// </summary>
        public void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries)
        {
        }
    }
}
