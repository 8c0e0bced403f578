/*
 * Holds a single shared string constant naming an assay library branch.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AssayBranchName
    {

        public const string AspenAssayLibraryBranchName = "Aspen Assay Library";

    }
}
