using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Values the library manager stores in LibraryConfig.Access. They are the UserAccessType
    /// numbers that PrivilegeStringHelper and LibraryConfig.CanChange read.
    /// </summary>
    public class VALVARIABasicConfigurationCommons
    {
        public enum AccessType
        {
            ReadWrite = UserAccessType.ReadWrite,
            ReadOnly = UserAccessType.ReadOnly,
            Invalid = UserAccessType.None
        }
    }

    /// <summary>
    /// Values of LibraryConfig.SourceID for custom libraries: 4 is what create and modify write for
    /// a user library file; 8 is a sold, read-only library (the Chevron utility writes 8, and the
    /// manage window lets such a library be deleted by anyone).
    /// </summary>
    public enum LibrarySourceType
    {
        AFAML = 4,
        AFAMLDirectory = 8
    }
}
