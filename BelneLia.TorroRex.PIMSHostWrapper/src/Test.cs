/*
 * Method constructs a Crude and calls two extension methods directly, each with null;
 * GetMyAssayName returns the assay's Name with "-aam" appended.
 */
using BelneLia.TorroRex.Infrastructure;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class Test
    {
        public void Method()
        {
            new Crude();
            AssayExtension.GetMyAssayName(null);
            VALVARIAPimsCutCrudesSetupInfoExtensions.GetUiAction(null);
        }
    }

    public static class AssayExtension
    {
        public static string GetMyAssayName(this IValvariaAssay assay)
        {
            return assay.Name + "-aam";
        }
    }
}
