/*
 * Assay creation contract. One call makes a named assay in a case; the other copies a named
 * library assay into a case under a case name.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaCreateAssayService
    {
        IValvariaAssay CreateAssay(IValvariaCase curcase, string name);
        IValvariaAssay CopyAssayToCase(IValvariaAssayLibrary selectLib, string assaylibraryname, IValvariaCase curcase, string assaycasename);
    }
}
