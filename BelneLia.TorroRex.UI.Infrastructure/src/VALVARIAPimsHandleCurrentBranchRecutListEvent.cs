using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The same recut list edit as VALVARIAPimsHandleAllBranchRecutListEvent, for the one branch
    /// named in CurrentBranchName.
    /// </summary>
    public class VALVARIAPimsHandleCurrentBranchRecutListEvent : RoutedCompositePresentationEvent<VALVARIAPimsHandleCurrentBranchRecutListEventArgs>
    {
    }

    public class VALVARIAPimsHandleCurrentBranchRecutListEventArgs : VALVARIAPimsHandleAllBranchRecutListEventArgs
    {
        public string CurrentBranchName { get; set; }
    }
}
