using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Enum VALVARIAWizardButton.
    /// </summary>
    public enum VALVARIAWizardButton
    {
        /// <summary>
        /// The back
        /// </summary>
        Back = 8,
        /// <summary>
        /// The next
        /// </summary>
        Next = 4,
        /// <summary>
        /// The close
        /// </summary>
        Close = 2,
        /// <summary>
        /// The cancel
        /// </summary>
        Cancel = 1,
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The apply
        /// </summary>
        Apply = 16,
        /// <summary>
        /// The finish
        /// </summary>
        Finish = 32,
        /// <summary>
        /// The OK
        /// </summary>
        OK = 64,
        /// <summary>
        /// The data input
        /// </summary>
        DataInput = 128,
        /// <summary>
        /// Raised by a step that has finished its setup and moves the wizard on, as Next does.
        /// </summary>
        SetupComplete = 256,
        /// <summary>
        /// The close button of the wizard window's title bar
        /// </summary>
        CloseButton = 512,
    }

    /// <summary>
    /// Delegate VALVARIAWizardButtonGroupClickEventHandler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="VALVARIAWizardButtonGroupClickEventArgs"/> instance containing the event data.</param>
    public delegate void VALVARIAWizardButtonGroupClickEventHandler(object sender, VALVARIAWizardButtonGroupClickEventArgs e);

    /// <summary>
    /// Delegate VALVARIAWizardUpdateWindowEventHandler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="VALVARIAWizardUpdateWindowEventArgs"/> instance containing the event data.</param>
    public delegate void VALVARIAWizardUpdateWindowEventHandler(object sender, VALVARIAWizardUpdateWindowEventArgs e);

    /// <summary>
    /// Interface IValvariaWizardUpdate
    /// </summary>
    public interface IValvariaWizardUpdate
    {
        /// <summary>
        /// Occurs when [update wizard].
        /// </summary>
        event VALVARIAWizardUpdateWindowEventHandler UpdateWizard;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is completed.
        /// </summary>
        /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
        bool IsCompleted { get; set; }
    }

    /// <summary>
    /// Interface IValvariaWizardWorkspaceControl
    /// </summary>
    public interface IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// Buttons listed here are supplied by the workspace control, in addition to the standard
        /// wizard buttons.
        /// </summary>
        List<Button> CustomerizedButtons { get; set; }
    }

    /// <summary>
    /// Delegate VALVARIAWizardNavPanSelItemChangedEventHandler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="VALVARIAWizardNavPanSelItemChangedEventArgs"/> instance containing the event data.</param>
    public delegate void VALVARIAWizardNavPanSelItemChangedEventHandler(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e);

    /// <summary>
    /// Interface IValvariaWizardCancel
    /// </summary>
    public interface IValvariaWizardCancel
    {
        /// <summary>
        /// Saves the change.
        /// </summary>
        void SaveChange();

        /// <summary>
        /// Gets a value indicating whether this instance is changed.
        /// </summary>
        /// <value><c>true</c> if this instance is changed; otherwise, <c>false</c>.</value>
        bool IsChanged { get; }
    }

    /// <summary>
    /// Interface IValvariaWizardCanNavigate.
    /// </summary>
    public interface IValvariaWizardCanNavigate
    {
        /// <summary>
        /// Determines whether this instance can be navigated the specified step.
        /// </summary>
        /// <param name="oldStep">The oldStep.</param>
        /// <returns><c>true</c> if this instance can be navigated the specified step; otherwise, <c>false</c>.</returns>
        bool CanBeNavigatedTo(VALVARIAWizardStep oldStep);
    }

    /// <summary>
    /// Delegate VALVARIAWizardCloseWizardEventHandler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="VALVARIAWizardCloseWizardEventArgs"/> instance containing the event data.</param>
    public delegate void VALVARIAWizardCloseWizardEventHandler(object sender, VALVARIAWizardCloseWizardEventArgs e);
}
