namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Application run modes; StandAlone is zero and so is the default.
    /// </summary>
    public enum VALVARIARunMode { StandAlone, AssayManager, SingleCrudeEvaluation,RefSys }
}
