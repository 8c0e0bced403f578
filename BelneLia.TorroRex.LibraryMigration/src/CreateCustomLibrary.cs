namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Content of the Create Library window. AddCustomLibrary already holds the name and location
    /// boxes, the duplicate check and the command; with IsOpen left false its browse button opens
    /// a save dialog, so a new library file can be named.
    /// </summary>
    public class CreateCustomLibrary : AddCustomLibrary
    {
    }
}
