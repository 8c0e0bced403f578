using BelneLia.TorroRex.GridControls;
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A control shown over a grid cell, hidden through Hide.
    /// </summary>
    public interface IValvariaCompositeControl
    {
        event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        //key data will be used in child control and relative events
        void InitializeControl(object datacontext);

        /// <summary>
        /// isAcceptChange chooses whether edits are kept or thrown away when the control hides.
        /// </summary>
        void Hide(bool isAcceptChange);

        /// <summary>
        /// Enables or disables the child element with the given name.
        /// </summary>
        void EnableElement(bool isEnable, string name);

        /// <summary>
        /// Current Cell list
        /// </summary>
        GridControlCell AdorningCell { get; set; }
    }
}
