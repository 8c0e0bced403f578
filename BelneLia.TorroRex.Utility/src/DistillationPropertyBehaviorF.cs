/*
 * Sets up the parameter editor for distillation properties by choosing which curve types are
 * offered, showing the curve-type panel and preselecting one. UpdateParameterUI builds the
 * CurveTypes list from the property name. FillParameterData then looks up entries in that list,
 * either the D86 default or the curve type stored on an existing instance. ValidateData checks
 * each required selection in turn and shows a message box at the first one missing. ApplyParameter
 * writes the chosen curve type onto the parameter and refreshes the cell's description text.
 */
using System;
using System.Collections.Generic;

using BelneLia.TorroRex.Infrastructure;

using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Localization;
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    public class DistillationPropertyBehaviorF : BasicParameterBehaviorF
    {
        #region Overridden Methods
        public override void UpdateParameterUI(IValvariaProperty prop)
        {
            base.UpdateParameterUI(prop);

            // Names are compared exactly and case-sensitively; any other name keeps whatever
            // CurveTypes the base call left.
            if (prop.Name.Equals("Distillation Vol @ X Pct")
                || prop.Name.Equals("Distillation Vol @ Temp"))
            {
                this.UI.CurveTypes = new List<ObjectWrapper>()
                {
                    new ObjectWrapper(VALVARIABasicScreensResource.TextTBP),
                    new ObjectWrapper(VALVARIABasicScreensResource.TextD86),
                };
            }
            else if (prop.Name.Equals("Distillation Mass @ X Pct")
                || prop.Name.Equals("Distillation Mass @ Temp"))
            {
                // Mass-based distillation adds D2887 as a third option beside TBP and D86.
                this.UI.CurveTypes = new List<ObjectWrapper>()
                {
                    new ObjectWrapper(VALVARIABasicScreensResource.TextTBP),
                    new ObjectWrapper(VALVARIABasicScreensResource.TextD86),
                    new ObjectWrapper(VALVARIABasicScreensResource.TextD2887),
                };
            }

            this.UI.CurveTypePanel.Visibility = Visibility.Visible;
            
            // FindIndex returns -1 when D86 is absent; for the volume list [TBP, D86] it returns
            // 1.
            int defaultIndex = this.UI.CurveTypes.FindIndex(
                c => c.Name.Equals(VALVARIABasicScreensResource.TextD86));

            this.UI.SetCurveTypeIndex(defaultIndex);
        }

        public override void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, IUnityContainer container)
        {
            // Without a UI there is nothing to fill, so even the base call is skipped.
            if (this.UI == null)
            {
                return;
            }

            base.FillParameterData(tag, curprop, container);

            // With no stored property instance, the entry is treated as new and D86 is
            // preselected.
            if (tag.PropertyInstance == null)
            {
                int defaultIndex = this.UI.CurveTypes.FindIndex(
                    c => c.Name.Equals(VALVARIABasicScreensResource.TextD86));

                this.UI.SetCurveTypeIndex(defaultIndex);
            }
            else
            {
                // The stored Method string must match a curve-type name exactly; otherwise the
                // index is -1.
                int CurveTypeIndex = this.UI.CurveTypes.FindIndex(
                    c => c.Name.Equals(tag.PropertyInstance.Method));
                this.UI.SetCurveTypeIndex(CurveTypeIndex);
            }
        }

        public override void ApplyParameter(VALVARIADataTag tag)
        {
            var param = tag.PropertyParameter;
            // Without a parameter object, nothing is written and the base call is skipped too.
            if (param == null)
            {
                return;
            }

            base.ApplyParameter(tag);

            // If no curve type is selected, param.CurveType keeps its previous value.
            if (this.UI.CurveTypeComboBox.SelectedItem != null)
            {
                param.CurveType = this.UI.CurveTypeComboBox.SelectedItem.ToString();
            }

            // The description uses the current case's units, or null units when no case is loaded.
            var text = VALVARIAUtility.GetDescriptionStringFromParameter(param, this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits);
            // An empty description leaves the cell's existing text unchanged.
            if (!string.IsNullOrEmpty(text))
            {
                this.UI.AdorningCell.Cell.Value = text;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees only one
        /// warning at a time.
        /// </summary>
        public override bool ValidateData(IValvariaProperty prop)
        {
            if (prop == null)
            {
                return false;
            }
            if (prop.Units != null && this.UI.PropertyUnitsComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillPropertyUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            if (prop.ParameterUnits != null && this.UI.ParameterUnitComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameterUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // A value is demanded only when the property names a parameter, and it must parse as a
            // double under the current culture.
            if (!string.IsNullOrEmpty(prop.ParameterName))
            {
                if (string.IsNullOrEmpty(this.UI.ParameterValue.Text))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                double dv;
                if (!Double.TryParse(this.UI.ParameterValue.Text, out dv))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForDoubleParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            // A curve type is always required, whatever the property.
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
