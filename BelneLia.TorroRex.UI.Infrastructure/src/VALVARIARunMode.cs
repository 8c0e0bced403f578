/*
 * Run modes are numbered implicitly from 0, so StandAlone is the default and inserting a member
 * shifts every later value.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIARunMode { StandAlone, AssayManager, SingleCrudeEvaluation,RefSys,
        Normal, Print, Light, LightStudio, View, Offline, ePIMS, RecutMix, ForBlend, Submit, MultiThreads, AMSBurnerTip,
        PIMSPathReCutMode, ChangeAssayPSD, rmDesign, valvariaRunWithInputFluidPkg, VALVARIA_RUNMODE_SCEAFAM }
}
