using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The ways the micro cut dialog spaces the generated cuts: by a fixed interval, or by a
    /// number of cuts between the start and end FVT.
    /// </summary>
    public static class GenerateMicroCutsMethod
    {
        public static string Interval
        {
            get { return VALVARIAPimsWrapperResource.TextGenerateByInterval; }
        }

        public static string NumberOfCuts
        {
            get { return VALVARIAPimsWrapperResource.TextGenerateByNumberOfCuts; }
        }
    }
}
