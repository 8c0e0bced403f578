/*
 * Add, Delete and Create are 0, 1 and 2; AddAssay and Del are aliases of Add and Delete.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAPimsRecutSetupAssayMapUpdatedType
    {
        Add= 0,
        Delete,
        Create,
        AddAssay = Add,
        Del = Delete
    }
}
