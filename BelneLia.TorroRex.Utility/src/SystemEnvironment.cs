/*
 * Exposes process-wide facts about the running application: fixed name and version strings, the
 * executable and entry directories, launch switches read from the command line, a shared file
 * logger, and the paths of settings and template files. Path and switch lookups run once on first
 * access and are cached in static fields. Later reads reuse the cached value. The nested logger
 * builds its log file path and its category filter lazily on the first Log call, so FilePath stays
 * null until something is logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Microsoft.Practices.Composite.Logging;

namespace BelneLia.TorroRex.Utility
{
    public static class SystemEnvironment
    {
        #region App private field

        #region private field

        /// <summary>
        /// Matched case-insensitively against every command-line argument by
        /// IsOpenFromExistingSession.
        /// </summary>
        public const string AppSessionFlag = "/sessioned";
        private static string _entryDir;
        /// <summary>
        /// The nullable flags mean "not yet computed" while null. After the first read they hold
        /// the answer for the rest of the process.
        /// </summary>
        private static bool? _isOpenFromExistingSession;
        private static bool? _isLaunchedByCreateNew;
        private static bool? _isLaunchedByOpenFile;
        private static string _executablePath = null;

        #endregion

        #region Import

        /// <summary>
        /// With a null module handle, the call reports the path of the current process's
        /// executable. It returns 0 on failure and the length on success, but that return value is
        /// ignored here.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetModuleFileName(    // Returns 0 on failure, file name length on success
            [In]     IntPtr hModule,      // Handle to the module containing the given resource (may be NULL)
            [Out] StringBuilder lpFilename,     // Ptr to a string buffer to return the module name in (in wide chars)
            [In]     [MarshalAs(UnmanagedType.U4)] Int32   nSize);       // Size of the above buffer (in wide chars);

        #endregion

        #endregion
        #region public field

        #region property
        /// <summary>
        /// The executable path: from which you start the Application. VS_HOST discard.
        /// </summary>
        public static string ExecutablePath
        {
            get
            {
                if ( _executablePath == null )
                {
                    var b = new StringBuilder(257);
                    // The buffer has room for 257 characters and the call is given a size of 256,
                    // so longer paths come back truncated.
                    GetModuleFileName(IntPtr.Zero, b, 256);

                    // Removes the ".vshost." part of a hosting-process name, for example
                    // "Tool.vshost.exe" becomes "Tool.exe".
                    _executablePath = b.ToString().Replace(".vshost.", ".");
                }

                return _executablePath;
            }
        }

        /// <summary>
        /// The current application name
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                return "Aspen Assay Management";
            }
        }
        /// <summary>
        /// Application name with version: such as Aspen Assay Management V10
        /// </summary>
        public static string ApplicationNameWithVersion
        {
            get
            {
                return ApplicationName + " " + ExternalVersionString;
            }
        }
        /// <summary>
        /// Internal major.minor.build.revision
        /// </summary>
        public static string InternalVersionString
        {
            get
            {
                return "7.0.0.389";
            }
        }
        public static string ExternalVersionString
        {
            get
            {
                return "V12";
            }
        }
        /// <summary>
        /// The root directory where the application starts is located.
        /// </summary>
        public static string EntryDir
        {
            get
            {
                // Checks for empty as well as null, so an empty result is computed again on the
                // next read.
                if ( string.IsNullOrEmpty(_entryDir) )
                {
                    string assemblyPath = Assembly.GetEntryAssembly().Location;
                    // Keeps everything before the last directory separator, for example
                    // "C:\Apps\Tool\Main.exe" gives "C:\Apps\Tool".
                    _entryDir = assemblyPath.Substring(0, assemblyPath.LastIndexOf(Path.DirectorySeparatorChar));
                }

                return _entryDir;
            }
        }


        /// <summary>
        /// Gets whether or not application was opened from an existing session.
        /// </summary>
        /// <remarks>The command line flag is /sessioned</remarks>
        public static bool IsOpenFromExistingSession
        {
            get
            {
                if ( !_isOpenFromExistingSession.HasValue )
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // Argument zero, the program path, is searched too. Any argument equal to
                    // "/SESSIONED" in any casing sets the flag.
                    _isOpenFromExistingSession = args.FirstOrDefault(x => string.Equals(x, AppSessionFlag, StringComparison.InvariantCultureIgnoreCase)) != null;
                }

                return _isOpenFromExistingSession.Value;
            }
        }


        /// <summary>
        /// Gets whether or not application is launched by create excel.
        /// </summary>
        /// <remarks>The command line flag is /new</remarks>
        public static bool IsLaunchedByCreateNew
        {
            get
            {
                if ( !_isLaunchedByCreateNew.HasValue )
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // Only the slash form is recognised; "-new" does not set this flag.
                    _isLaunchedByCreateNew = args.FirstOrDefault(x => string.Equals(x, "/new", StringComparison.InvariantCultureIgnoreCase)) != null;
                }

                return _isLaunchedByCreateNew.Value;
            }
        }


        /// <summary>
        /// Gets whether or not application is launched by open excel.
        /// </summary>
        /// <remarks>First command line flag is excel file path name.</remarks>
        public static bool IsLaunchedByOpenFile
        {
            get
            {
                if ( !_isLaunchedByOpenFile.HasValue )
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // Skips the program path, then counts the first non-empty argument that starts
                    // with neither '/' nor '-' as a file. For example, ["app.exe", "/new",
                    // "C:\a.xlsx"] gives true and ["app.exe", "/new"] gives false.
                    _isLaunchedByOpenFile = args.Skip(1).FirstOrDefault(x => x.Length > 0 && x[0] != '/' && x[0] != '-') != null;
                }

                return _isLaunchedByOpenFile.Value;
            }
        }


        #region Follow Case I logger

        /// <summary>
        /// A single logger is created when the class is first used and is shared through Logger.
        /// </summary>
        private static readonly ILoggerFacade _logger = new DebugLogger();

        /// <summary>
        /// The application logger.
        /// </summary>
        public static ILoggerFacade Logger
        {
            get
            {
                return _logger;
            }
        }

        /// <summary>
        /// Very simple logger, for use as a singleton in testing or debugging environments
        /// </summary>
        public class DebugLogger : ILoggerFacade
        {
            private string _filePath;
            private string _startTime;

            /// <summary>
            /// If you pass '/full_log' into the command line you'll get everything. Otherwise default is only exceptions.
            /// </summary>
            private List<Category> _logThese;

            public DebugLogger()
            {
                // The timestamp is fixed once per logger and becomes part of the log file name.
                // "hh" is a 12-hour clock with no AM/PM marker.
                _startTime = DateTime.Now.ToString("yyyyMMdd.hhmmss.fff");
            }

            private void Setup()
            {
                // The non-null file path marks setup as done, so the folder check and the argument
                // scan happen only on the first Log call.
                if ( _filePath != null )
                {
                    return;
                }

                // The folder sits under the per-user local application data folder.
                // CreateDirectory also creates any missing parent folders.
                string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\BelneLia\\Aspen Assay Management\\7.0.0.389\\";
                if ( !Directory.Exists(dir) )
                {
                    Directory.CreateDirectory(dir);
                }

                // Produces a name of the form " Logger.<timestamp>.log", with a leading space,
                // inside that folder.
                _filePath = dir + " Logger." + _startTime + ".log";


                // By default only exceptions are written. "/full_log" or "-full_log" in any casing
                // also enables Debug, Info and Warn. Repeating the switch adds duplicate entries,
                // which Contains tolerates.
                if ( _logThese == null )
                {
                    _logThese = new List<Category>();
                    _logThese.Add(Category.Exception);
                    foreach ( string arg in Environment.GetCommandLineArgs() )
                    {
                        if ( String.Compare(arg, "/full_log", true, CultureInfo.InvariantCulture) == 0 || String.Compare(arg, "-full_log", true, CultureInfo.InvariantCulture) == 0 )
                        {
                            _logThese.Add(Category.Debug);
                            _logThese.Add(Category.Info);
                            _logThese.Add(Category.Warn);
                        }
                    }
                }
            }

            /// <summary>
            /// Because of the Conditional attribute, calls to this method are compiled only into
            /// DEBUG builds. It replaces the filter with all four categories.
            /// </summary>
            [System.Diagnostics.Conditional("DEBUG")]
            private void LogAllIfDebug()
            {
                _logThese = new List<Category>();
                _logThese.Add(Category.Exception);
                _logThese.Add(Category.Debug);
                _logThese.Add(Category.Info);
                _logThese.Add(Category.Warn);
            }

            public void Log(string message, Category category, Priority priority)
            {
                Setup();

                // Messages that are null, empty or only whitespace are dropped, as are categories
                // not in the filter.
                if ( !String.IsNullOrWhiteSpace(message) && _logThese.Contains(category) )
                {
                    try
                    {
                        // Each line is prefixed with the time, for example "[03:15:42]:message"
                        // followed by a newline.
                        string m = string.Format("[{0}]:{1}{2}", DateTime.Now.ToString("hh:mm:ss"), message, Environment.NewLine);
                        // AppendAllText creates the file on the first write and appends after
                        // that.
                        File.AppendAllText(_filePath, m);

                    }
                    catch { }
                }
            }

            /// <summary>
            /// Null until the first Log call has run Setup.
            /// </summary>
            public string FilePath
            {
                get
                {
                    return _filePath;
                }
            }
        }

        #endregion

        #endregion

        #region file setting

        public static string ApplicationSettingFileName
        {
            get
            {
                return "application.settings";
            }
        }

        #region application.settings

        public static ApplicationSettings ApplicationSettings
        {
            get
            {
                // Delegates to the shared default settings instance, so every caller sees the same
                // object.
                return BelneLia.TorroRex.Utility.ApplicationSettings.Default;
            }
        }

        #region MRU

        public static StringCollection MostRecentlyUsedFiles
        {
            get
            {
                // Returns the collection held by the shared default settings.
                return BelneLia.TorroRex.Utility.ApplicationSettings.Default.MostRecentlyUsedFiles;
            }
        }
        #endregion
        #endregion
        public static string RecutTemplateFilePath
        {
            get
            {
                // The template lives in nested vendor folders under CommonPath, the machine-wide
                // data folder.
                return Path.Combine(CommonPath, "BelneLia", "Aspen Assay Management", "RecutTemplate.xml");
            }
        }

        #endregion

        #endregion

        #region private method

        private static string StartPath
        {
            get
            {
                // The directory of this library's assembly, which can differ from EntryDir when
                // the library is loaded from elsewhere.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        #endregion

        #region public method

        public static string CommonPath
        {
            get
            {
                // The machine-wide application data folder shared by all users.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        #endregion



        #region enum
        public static OSVersion CurrentOSVersion
        {
            get
            {
                int major = Environment.OSVersion.Version.Major;
                // Maps major 5 to XP, 6.0 to Vista and 6.1 to 7. Every other pair, for example 6.2
                // or 10.0, falls back to OSVersion.Default.
                switch ( major )
                {
                    case 5: return OSVersion.WindowXP;
                    case 6:
                        {
                            switch ( Environment.OSVersion.Version.Minor )
                            {
                                case 0: return OSVersion.WindowVista;
                                case 1: return OSVersion.Window7;
                                default:
                                    return OSVersion.Default;
                            }
                        }
                    default:
                        return OSVersion.Default;
                }
            }
        }
        #endregion

        #region Use for VALVARIA

        /// <summary>
        /// Gets the assay template file path.
        /// </summary>
        public static string AssayTemplateFilePath
        {
            get
            {
                // Built the same way as RecutTemplateFilePath, under the same folders.
                return Path.Combine(CommonPath, "BelneLia", "Aspen Assay Management", "AssayTemplate.xml");
            }
        }

        #endregion
    }
}
