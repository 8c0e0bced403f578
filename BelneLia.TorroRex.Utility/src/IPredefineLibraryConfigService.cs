using BelneLia.TorroRex.UI.Infrastructure;


namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// This interface provides ways to read and write files with the different Library Configs.
    /// </summary>
    public interface IPredefineLibraryConfigService
    {
        /// <summary>
        /// This method reads the file with the information that contains the libraries configs
        /// </summary>
        LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile();

        /// <summary>
        /// This method creates the file with the information from the storage of libraries.
        /// </summary>
        /// <param name="filePath">Name and path of the file</param>
        /// <param name="libraries">Storage of library configuration.</param>
        void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries);
    }
}
