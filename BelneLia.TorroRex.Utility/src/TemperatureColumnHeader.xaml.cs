/*
 * A user control that labels two header elements, LT and UT, with localized header text plus the
 * current temperature unit name, and opens a temperature unit picker when either is clicked. Its
 * DataTag tracks the Tag of its DataContext. On load, the unit comes from the enclosing
 * VALVARIACompositeEditorControl. The picker is shown through that editor's adorning editor
 * manager. UpdateLUTempUnit relabels the headers and pushes the unit back to the editor,
 * UpdateUnit only relabels, and Closing releases the DataTag binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for TemperatureColumnHeader.xaml
    /// </summary>
    public partial class TemperatureColumnHeader : System.Windows.Controls.UserControl
    {
        public TemperatureColumnHeader()
        {
            this.InitializeComponent();
            // Both elements share one handler; the clicked element arrives as sender, so the
            // picker is adorned around whichever one was pressed.
            this.LT.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.TextBoxMouseLeftButtonDown);
            this.UT.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.TextBoxMouseLeftButtonDown);
            this.Loaded += new RoutedEventHandler(this.TemperatureColumnHeader_Loaded);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(TemperatureColumnHeader_IsEnabledChanged);
            // The binding has no explicit source, so "Tag" is resolved against this control's
            // DataContext, and DataTag changes whenever the DataContext changes.
            BindingOperations.SetBinding(this, DataTagProperty, new Binding() { Path = new PropertyPath("Tag") });
        }

        void TemperatureColumnHeader_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only disabling is handled; re-enabling leaves both backgrounds transparent.
            if (IsEnabled == false)
            {
                LT.Background = new SolidColorBrush(Colors.Transparent);
                UT.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        private void TextBoxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without an enclosing editor or its adorning manager, the click does nothing.
            VALVARIACompositeEditorControl ParentEditor = VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl;
            if (ParentEditor != null && ParentEditor.AdorningEditorManager != null)
            {
                // The editor's registered picker is reused when present; otherwise a new one is
                // created for this click only.
                VALVARIATemperatureUnitControl control = ParentEditor.GetCompositeControl("TemperatureUnitControl") as VALVARIATemperatureUnitControl;
                if (control == null)
                {
                    control = new VALVARIATemperatureUnitControl();
                }

                // DataTag, its UnitTable and the returned dimension are all dereferenced, so they
                // must be set before the first click.
                BelneLia.TorroRex.Infrastructure.IValvariaUnitDimension unitDimension = this.DataTag.UnitTable.FindDimension("Temperature");
                control.DataContext = this.DataTag;
                control.AdorningControl = sender as Control;
                control.AdorningCell = null;
                control.PropertyUnits = unitDimension.Values;
                // The picker starts on the editor's current unit rather than a value held by this
                // header.
                control.EnumBox.SelectedValue = ParentEditor.GetLUTempUnit();
                ParentEditor.AdorningEditorManager.ShowAdornerAroundGeneralControl(sender as Control, control);
            }
        }

        public static readonly System.Windows.DependencyProperty DataTagProperty = DependencyProperty.Register("DataTag", typeof(VALVARIADataTag), typeof(TemperatureColumnHeader), new UIPropertyMetadata(null));
        public VALVARIADataTag DataTag
        {
            get
            {
                return (VALVARIADataTag)GetValue(DataTagProperty);
            }
            set
            {
                SetValue(DataTagProperty, value);
            }
        }

        private void TemperatureColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            VALVARIACompositeEditorControl ParentEditor = VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl;
            if (ParentEditor != null && ParentEditor.AdorningEditorManager != null)
            {
                BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit = ParentEditor.GetLUTempUnit();
                if (unit != null)
                {
                    // For a unit whose Name is "K", the text becomes the LT header resource
                    // followed by " (K) ", including the trailing space.
                    this.LT.Text = VALVARIABasicScreensResource.TextLTHeader + " (" + unit.Name + ") ";
                    this.UT.Text = VALVARIABasicScreensResource.TextUTHeader + " (" + unit.Name + ") ";
                }
                else
                {
                    // With an editor but no unit, only the bare resources are shown; with no
                    // editor, the text is left untouched.
                    this.LT.Text = VALVARIABasicScreensResource.TextLTHeader;
                    this.UT.Text = VALVARIABasicScreensResource.TextUTHeader;
                }
            }
        }

        private void LT_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        public void UpdateLUTempUnit (BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit)
        {
            // A null unit leaves the current labels in place and is not forwarded to the editor.
            if (unit == null)
                return;
            this.LT.Text = VALVARIABasicScreensResource.TextLTHeader + " (" + unit.Name + ") ";
            this.UT.Text = VALVARIABasicScreensResource.TextUTHeader + " (" + unit.Name + ") ";
            VALVARIACompositeEditorControl ParentEditor = VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl;
            if (ParentEditor != null)
            {
                // The editor is updated after relabelling, so this header already shows the new
                // unit whatever the editor does next.
                ParentEditor.UpdateLUTempUnit(unit);
            }
        }

        /// <summary>
        /// Same relabelling as UpdateLUTempUnit but without notifying the parent editor.
        /// </summary>
        public void UpdateUnit (BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit)
        {
            if (unit == null)
                return;
            this.LT.Text = VALVARIABasicScreensResource.TextLTHeader + " (" + unit.Name + ") ";
            this.UT.Text = VALVARIABasicScreensResource.TextUTHeader + " (" + unit.Name + ") ";
        }

        public void Closing()
        {
            // After this call, DataTag no longer follows the DataContext's Tag and keeps its last
            // value.
            BindingOperations.ClearBinding(this, TemperatureColumnHeader.DataTagProperty);
        }
    }
}
