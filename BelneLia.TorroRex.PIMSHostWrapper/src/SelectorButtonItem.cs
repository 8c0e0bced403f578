namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One choice of a selector (assay source or branch) of the map crudes step.
    /// </summary>
    public class SelectorButtonItem
    {
        public SelectorButtonItem(string content, bool isEnabled, string toolTip = null)
        {
            Content = content;
            IsEnabled = isEnabled;
            ToolTip = toolTip;
        }

        public string Content { get; private set; }

        public bool IsEnabled { get; private set; }

        public string ToolTip { get; private set; }
    }
}
