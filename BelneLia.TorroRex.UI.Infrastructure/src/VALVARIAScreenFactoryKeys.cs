namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Keys under which the screen classes are registered with the screen factory catalog.
    /// </summary>
    public static class VALVARIAScreenFactoryKeys
    {
        public const string ReCutScreenFactory = "VALVARIAReCutScreenFactory";
        public const string CaseScreenFactory = "VALVARIACaseScreenFactory";
        public const string BlendScreenFactory = "VALVARIABlendScreenFactory";
        public const string ComponentManagerScreenFactory = "VALVARIAComponentManagerScreenFactory";
        public const string InputSummaryScreenFactory = "VALVARIAInputSummaryScreenFactory";
        public const string VALVARIAPropertyManagerScreenFactory = "VALVARIAPropertyManagerScreenFactory";
    }
}
