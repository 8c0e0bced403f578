/*
 * Provides the content of a dialog for naming a new stream and choosing whether it is heavy or
 * light. The hosting window can call CanClose to validate the input before closing, and can then
 * read CutName and StreamType. The caller fills HeavyCutsTable and LightCutsTable beforehand so
 * that CanClose can reject a name already used by a cut in either table. StreamType is set only by
 * the radio button handler.
 */
namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Interaction logic for NewBackBlendingStream.xaml
    /// </summary>
    public partial class NewBackBlendingStream : UserControl, IValvariaGenericWindowContent
    {
        /// <summary>
        /// Existing heavy cuts that are checked for duplicate names; when it is null, no heavy
        /// names are compared.
        /// </summary>
        private IValvariaPropertiesForCutsTable _heavycutsTable;
        private IValvariaPropertiesForCutsTable _lightcutsTable;

        public NewBackBlendingStream()
        {
            this.InitializeComponent();

            // Starts with the heavy option selected. StreamType stays null until
            // RadioButton_Checked runs, and CanClose rejects the form while it is null or empty.
            this.rbHeavyStream.IsChecked = true;
        }

        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        public Control GetUI()
        {
            return (this);
        }

        #region IValvariaGenericWindowContent Members

        /// <summary>
        /// Returns false after showing a warning when the name or type is empty, or when the name
        /// equals the Name of any cut in either table; otherwise it returns true. The comparison is
        /// ordinal and case-sensitive, so "Naphtha" passes when only "naphtha" exists.
        /// </summary>
        public bool CanClose()
        {
            if (string.IsNullOrEmpty(this.EditableText.Text) ||
                string.IsNullOrEmpty(this.StreamType))
            {
                MessageBox.Show(
                            VALVARIAShellResource.Message_FillAllField,
                            VALVARIAShellResource.Shell_MainWndTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                return (false);
            }
            // A table that was never assigned is skipped, so with both tables null only the
            // empty-field check applies.
            if (this.HeavyCutsTable != null)
            {
                foreach (IValvariaCutDescription cutDesc in this.HeavyCutsTable.Cuts.Cuts)
                {
                    if (string.Equals(this.EditableText.Text, cutDesc.Name))
                    {
                        MessageBox.Show(
                                VALVARIABasicScreensResource.MessageDuplicateStreamName,
                                VALVARIAShellResource.Shell_MainWndTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        return (false);
                    }
                }
            }
            if (this.LightCutsTable != null)
            {
                foreach (IValvariaCutDescription cutDesc in this.LightCutsTable.Cuts.Cuts)
                {
                    if (string.Equals(this.EditableText.Text, cutDesc.Name))
                    {
                        MessageBox.Show(
                                VALVARIABasicScreensResource.MessageDuplicateStreamName,
                                VALVARIAShellResource.Shell_MainWndTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        return (false);
                    }
                }
            }
            return (true);
        }
        #endregion

        public string CutName
        {
            get
            {
                return (this.EditableText.Text);
            }
        }

        public IValvariaPropertiesForCutsTable HeavyCutsTable
        {
            get
            {
                return (this._heavycutsTable);
            }
            set
            {
                this._heavycutsTable = value;
            }
        }

        public IValvariaPropertiesForCutsTable LightCutsTable
        {
            get
            {
                return (this._lightcutsTable);
            }
            set
            {
                this._lightcutsTable = value;
            }
        }

        /// <summary>
        /// Holds "HeavyStream" or "LightStream", depending on which radio button was checked last.
        /// </summary>
        public string StreamType
        {
            get;
            private set;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            // Routes on the control name given in markup; a sender with any other name leaves
            // StreamType unchanged.
            switch (rb.Name)
            {
                case "rbHeavyStream":
                    this.StreamType = "HeavyStream";
                    break;
                case "rbLightStream":
                    this.StreamType = "LightStream";
                    break;
            }
        }
    }
}
