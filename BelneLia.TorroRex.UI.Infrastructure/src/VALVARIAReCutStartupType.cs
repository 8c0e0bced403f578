/*
 * Lists startup kinds; the first four are numbered 0 to 3 explicitly, and Default continues at 4.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAReCutStartupType { MappingButton = 0, CutCrudesNode = 1, SCE = 2, RefreshData = 3,
        Default, OpenExisting, StartOver, AnotherUOMSetting, BackToCutCrudes, DownloadedFromPims };
}
