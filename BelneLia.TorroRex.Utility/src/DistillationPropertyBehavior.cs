/*
 * Drives the parameter editor for distillation properties. UpdateParameterUI picks the curve-type
 * choices from the property name and preselects D86. FillParameterData then reselects the saved
 * method, or D86 when nothing is saved. ApplyParameter writes the chosen curve type back and
 * refreshes the cell text, and ValidateData blocks incomplete input with a message box.
 * FillParameterData and ApplyParameter read CurveTypes, so UpdateParameterUI has to fill that list
 * before they run.
 */
namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Collections.Generic;
    using BelneLia.TorroRex.Infrastructure;
    using System.Windows;
    using System.Windows.Threading;
    using Infragistics.Controls.Editors;
    using BelneLia.TorroRex.Localization;

    public class DistillationPropertyBehavior : BasicParameterBehavior
    {
        #region Public Methods
        public override void UpdateParameterUI(IValvariaProperty prop)
        {
            base.UpdateParameterUI(prop);
            // Only these four exact names replace the list. For any other name, CurveTypes keeps
            // whatever value it already had.
            if (prop.Name.Equals("Distillation Vol @ X Pct") || prop.Name.Equals("Distillation Vol @ Temp"))
            {
                this.UI.CurveTypes = new List<ObjectWrapper> { new ObjectWrapper(VALVARIABasicScreensResource.TextTBP),
                                                               new ObjectWrapper(VALVARIABasicScreensResource.TextD86) };
            }
            else if (prop.Name.Equals("Distillation Mass @ X Pct") || prop.Name.Equals("Distillation Mass @ Temp"))
            {
                // Mass-based curves add D2887 as a third choice. Volume-based curves offer only
                // TBP and D86.
                this.UI.CurveTypes = new List<ObjectWrapper> { new ObjectWrapper(VALVARIABasicScreensResource.TextTBP),
                                                               new ObjectWrapper(VALVARIABasicScreensResource.TextD86),
                                                               new ObjectWrapper(VALVARIABasicScreensResource.TextD2887) };
            }

            this.UI.CurveTypePanel.Visibility = Visibility.Visible;

            // When D86 is not in the list, FindIndex returns -1, and that value is passed on to
            // SetCurveTypeIndex unchanged.
            int index = this.UI.CurveTypes.FindIndex(c => c.Name.Equals(VALVARIABasicScreensResource.TextD86));
            this.UI.SetCurveTypeIndex(index);
        }

        public override void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, VALVARIAComponentMap compMap)
        {
            // Without a UI the method returns before the base fill runs, so no field is touched.
            if (UI == null)
            {
                return;
            }

            base.FillParameterData(tag, curprop, compMap);

            int index;
            // With no saved property instance, D86 is the default, just as after
            // UpdateParameterUI.
            if (tag.PropertyInstance == null)
            {
                index = this.UI.CurveTypes.FindIndex(c => c.Name.Equals(VALVARIABasicScreensResource.TextD86));
                this.UI.SetCurveTypeIndex(index);
                return;
            }

            // The saved Method is matched against the option names. A Method equal to the TBP text
            // selects index 0 in either list, and an unmatched Method gives -1.
            index = this.UI.CurveTypes.FindIndex(c => c.Name.Equals(tag.PropertyInstance.Method));
            this.UI.SetCurveTypeIndex(index);
        }

        public override void ApplyParameter(VALVARIADataTag tag)
        {
            // A missing parameter returns before the base apply, so nothing is written back.
            VALVARIAPropertyParameter param = tag.PropertyParameter;
            if (param == null)
            {
                return;
            }
            
            base.ApplyParameter(tag);

            // The same selected text goes into both CurveType and Method. FillParameterData reads
            // Method back, so the selection survives a save and reload.
            if (this.UI.CurveTypeComboBox.SelectedItem != null)
            {
                param.CurveType = this.UI.CurveTypeComboBox.SelectedItem.ToString();
                param.Method = this.UI.CurveTypeComboBox.SelectedItem.ToString();
            }

            // The description is built from the parameter as just updated, using null units when
            // there is no current case. An empty description leaves the cell's existing text in
            // place.
            string description = VALVARIAUtility.GetDescriptionStringFromParameter(param, this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits);
            if (!string.IsNullOrEmpty(description))
            {
                this.UI.AdorningCell.Cell.Value = description;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its warning and returns false.
        /// Each call therefore shows at most one message.
        /// </summary>
        public override bool ValidateData(IValvariaProperty prop)
        {
            if (prop == null)
            {
                return false;
            }

            // Property units are required unless the dimension is "Unitless".
            if (prop.Units != null && !prop.UnitDimensionName.Equals("Unitless") && this.UI.PropertyUnitsComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillPropertyUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            if (prop.ParameterUnits != null && this.UI.ParameterUnitComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameterUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            // The value is checked only when the property names a parameter. It must parse as a
            // double under the current culture, and the parsed number is then discarded.
            if (!string.IsNullOrEmpty(prop.ParameterName))
            {
                string paramValue = this.UI.ParameterValue.Text;

                if (string.IsNullOrEmpty(paramValue))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                double dbparam;
                if (!double.TryParse(paramValue, out dbparam))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForDoubleParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }

            // The curve-type check comes last, so unit and value warnings take precedence over it.
            if (this.UI.CurveTypeComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillCurveType, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }

        #endregion
    }
}
