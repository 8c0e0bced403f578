using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Automation peer for the property cut and unit selector column header.
    /// </summary>
    public class PropertyCutAndUnitSelectorColumnHeaderAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PropertyCutAndUnitSelectorColumnHeaderAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="T:System.Windows.FrameworkElement" /> that is
        /// associated with this <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />.
        /// </param>
        public PropertyCutAndUnitSelectorColumnHeaderAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        /// <summary>
        ///     Gets a value that indicates whether the element that is associated
        ///     with this
        ///     <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer" />
        ///     hosts content in another framework where child
        ///     elements must be exposed as <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> elements.
        /// </summary>
        protected override bool IsHwndHost
        {
            // Forwards to the base. A change here alters whether automation treats the header as
            // hosting a foreign window.
            get
            {
                return base.IsHwndHost;
            }
        }

        /// <summary>
        ///     Returns a string representation of this
        ///     <see
        ///         cref="T:System.Windows.Automation.Peers.AutomationPeer" />
        ///     object.
        /// </summary>
        /// <returns>The base string representation.</returns>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        ///     Gets a value indicating whether this instance equals the specified
        ///     object.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>
        ///     <c>true</c>
        ///     If the specified object equals this instance; otherwise,
        ///     <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality and hashing stay reference-based through the base, and they must be changed
            // together to stay consistent.
            return base.Equals(obj);
        }

        /// <summary>
        ///     Returns the hash code of this instance.
        /// </summary>
        /// <returns>The base hash code.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Automation.Peers.HostedWindowWrapper"/> for the element that is hosting the accessible child elements.
        /// </summary>
        /// <returns>
        /// Returns the HostedWindowWrapper for this element.
        /// </returns>
        protected override HostedWindowWrapper GetHostRawElementProviderCore()
        {
            return base.GetHostRawElementProviderCore();
        }

        /// <summary>
        /// Gets a string that describes the type of control that the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> represents.
        /// </summary>
        /// <returns>The localized control type.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return base.GetLocalizedControlTypeCore();
        }

        /// <summary>
        /// Returns the peer of the element at the specified point.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>The peer found by the base implementation.</returns>
        protected override AutomationPeer GetPeerFromPointCore(Point point)
        {
            // Hit testing is the base's. Children without peers are skipped, and the point
            // resolves to the nearest element that has one.
            return base.GetPeerFromPointCore(point);
        }

        /// <summary>
        /// Returns the collection of child elements of the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// Returns a collection that contains the child <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> elements.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Children come from the base peer, so any child control that supplies no peer of its
            // own, such as VALVARIAHeaderComboBox, is left out of this list.
            return base.GetChildrenCore();
        }

        /// <summary>
        /// Returns the object that supports the specified control pattern of the element that is
        /// associated with this peer.
        /// </summary>
        /// <param name="patternInterface">The pattern for the element.</param>
        /// <returns>The pattern provider from the base implementation.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // No extra control patterns are offered beyond those the base provides for the owner.
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Automation.Peers.AutomationControlType"/> of the associated control.
        /// </summary>
        /// <returns>The control type from the base implementation.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // The control type is the base's choice for a generic framework element. Overriding it
            // changes how screen readers announce the header.
            return base.GetAutomationControlTypeCore();
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Rect"/> that defines the location and size of the control.
        /// </summary>
        /// <returns>The bounding rectangle from the base implementation.</returns>
        protected override Rect GetBoundingRectangleCore()
        {
            return base.GetBoundingRectangleCore();
        }

        /// <summary>
        /// Gets a value indicating whether the control is off-screen.
        /// </summary>
        /// <returns>The value from the base implementation.</returns>
        protected override bool IsOffscreenCore()
        {
            return base.IsOffscreenCore();
        }

        /// <summary>
        /// Gets a value that indicates the direction that the control is oriented.
        /// </summary>
        /// <returns>The orientation from the base implementation.</returns>
        protected override AutomationOrientation GetOrientationCore()
        {
            return base.GetOrientationCore();
        }

        /// <summary>
        /// Gets a string that describes the type of item that the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> represents.
        /// </summary>
        /// <returns>The item type from the base implementation.</returns>
        protected override string GetItemTypeCore()
        {
            return base.GetItemTypeCore();
        }

        /// <summary>
        /// Gets the class name of the control that is associated with this peer.
        /// </summary>
        /// <returns>The class name from the base implementation.</returns>
        protected override string GetClassNameCore()
        {
            return base.GetClassNameCore();
        }

        /// <summary>
        /// Gets a value that communicates the visual status of the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/>.
        /// </summary>
        /// <returns>The item status from the base implementation.</returns>
        protected override string GetItemStatusCore()
        {
            return base.GetItemStatusCore();
        }

        /// <summary>
        /// Gets a value that indicates whether the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> is required to fill
        /// out a form.
        /// </summary>
        /// <returns>The value from the base implementation.</returns>
        protected override bool IsRequiredForFormCore()
        {
            return base.IsRequiredForFormCore();
        }

        /// <summary>
        /// Gets a value that indicates whether the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> can accept keyboard focus.
        /// </summary>
        /// <returns>
        /// Returns true if the <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> can accept keyboard focus; otherwise, false.
        /// </returns>
        protected override bool IsKeyboardFocusableCore()
        {
            return base.IsKeyboardFocusableCore();
        }

        /// <summary>
        /// Gets a value that indicates whether the associated element currently has keyboard focus.
        /// </summary>
        /// <returns>
        /// Returns true if the item currently has focus; otherwise, false.
        /// </returns>
        protected override bool HasKeyboardFocusCore()
        {
            return base.HasKeyboardFocusCore();
        }

        /// <summary>
        /// Returns a value that indicates whether the associated element is enabled.
        /// </summary>
        /// <returns>
        /// Returns true if the element is enabled; otherwise, false.
        /// </returns>
        protected override bool IsEnabledCore()
        {
            return base.IsEnabledCore();
        }

        /// <summary>
        /// Gets a value that indicates that the element that is associated with this <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/>
        /// contains protected content.
        /// </summary>
        /// <returns>The value from the base implementation.</returns>
        protected override bool IsPasswordCore()
        {
            return base.IsPasswordCore();
        }

        /// <summary>
        /// Gets a value that indicates whether the element is a content element.
        /// </summary>
        /// <returns>Returns true if the element is a content element; otherwise, false.
        /// </returns>
        protected override bool IsContentElementCore()
        {
            return base.IsContentElementCore();
        }

        /// <summary>
        /// Gets a value that indicates whether the element is a control or a
        /// layout element.
        /// </summary>
        /// <returns>Returns true if the element is a control; otherwise, false.
        /// </returns>
        protected override bool IsControlElementCore()
        {
            return base.IsControlElementCore();
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that represents the label
        /// that is targeted to the element that is associated with this peer.
        /// </summary>
        /// <returns>The Automation Peer.</returns>
        protected override AutomationPeer GetLabeledByCore()
        {
            return base.GetLabeledByCore();
        }

        /// <summary>
        /// Gets the accelerator key for the element that is associated with this <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/>.
        /// </summary>
        /// <returns>The accelerator key from the base implementation.</returns>
        protected override string GetAcceleratorKeyCore()
        {
            return base.GetAcceleratorKeyCore();
        }

        /// <summary>
        /// Gets the access key for the element that is associated with this <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/>.
        /// </summary>
        /// <returns>The access key from the base implementation.</returns>
        protected override string GetAccessKeyCore()
        {
            return base.GetAccessKeyCore();
        }

        /// <summary>
        /// Returns a point within the bounding rectangle of this <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> item.
        /// </summary>
        /// <returns>
        /// Returns a point within the bounding rectangle of this <see cref="T:System.Windows.Automation.Peers.UIElementAutomationPeer"/> item, if the element is visible on the
        /// screen; otherwise returns the <see cref="T:System.Windows.Point"/> (Double.NaN, Double.NaN).
        /// </returns>
        protected override Point GetClickablePointCore()
        {
            // When the header is off screen, the base returns a point of NaN, NaN. Callers that
            // click through automation must check for that.
            return base.GetClickablePointCore();
        }

        /// <summary>
        /// Sets the keyboard input focus on the associated element.
        /// </summary>
        protected override void SetFocusCore()
        {
            // Focus is set on the owner through the base, which has no effect if the owner cannot
            // take keyboard focus.
            base.SetFocusCore();
        }

        /// <summary>
        /// Gets the string that uniquely identifies the associated element.
        /// </summary>
        /// <returns>The automation id from the base implementation.</returns>
        protected override string GetAutomationIdCore()
        {
            // The automation id and name come from the owner's AutomationProperties. When those
            // are unset, the base falls back to the owner's Name for the id and to label or
            // content for the name.
            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Returns the owner name.
        /// </summary>
        /// <returns>The name.</returns>
        protected override string GetNameCore()
        {
            // Any custom accessible name for the header belongs here, since the base reads only
            // the owner's attached properties and labels.
            return base.GetNameCore();
        }

        /// <summary>
        /// Gets the help text of the <see cref="T:System.Windows.UIElement"/> that is associated with this peer.
        /// </summary>
        /// <returns>The help text from the base implementation.</returns>
        protected override string GetHelpTextCore()
        {
            return base.GetHelpTextCore();
        }
    }
}
