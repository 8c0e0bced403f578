using System.Windows.Input;
using System.Windows.Media;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Describes where a plug-in command appears in the ribbon.
    /// </summary>
    public interface IValvariaPlugInCommand
    {
        /// <summary>
        /// The internal tab, group and control names; the display names further down are used when
        /// the ribbon is in Chinese.
        /// </summary>
        string TabItemName { get; set; }

        string GroupItemName { get; set; }

        string ControlItemName { get; set; }

        /// <summary>
        /// Selects whether the ribbon control is a button or a check box.
        /// </summary>
        ControlType ControlType { get; set; }

        /// <summary>
        /// the tooltip string
        /// </summary>
        string sToolTip { get; set; }

        ImageSource Image { get; set; }

        /// <summary>
        /// The command the ribbon control runs.
        /// </summary>
        ICommand ImplementCommand { get; set; }

        /// <summary>
        /// whether shown in current context(in target view/tab/group) 
        /// </summary>
        bool IsShowInCurrentContext(string navtype);

        /// <summary>
        /// The size of the control in the ribbon.
        /// </summary>
        RibbonControlSize Size { get; set; }

        /// <summary>
        /// when ribbon is in chinese, use it
        /// </summary>
        string TabItemDisplayName { get; set; }

        /// <summary>
        /// when ribbon is in chinese, use it
        /// </summary>
        string GroupItemDisplayName { get; set; }

        /// <summary>
        /// when ribbon is in chinese, use it
        /// </summary>
        string ControlItemDisplayName { get; set; }

        /// <summary>
        /// Arg df the command
        /// </summary>
        /// <remarks><c>VALVARIAOpenCaseEventArgs</c>create new case event; <c>VALVARIAOpenCaseEventArgs</c> open case event; others just pass in</remarks>
        object CommandParameter { get; set; }
    }
}
