using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Read-only grid of the basic properties of the crude under evaluation on the setup tab. The
    /// setup control binds its rows and builds the view model's data itself.
    /// </summary>
    public class VALVARIABasicCrudePropertyGridControl : VALVARIACompositeEditorControl
    {
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }
    }
}
