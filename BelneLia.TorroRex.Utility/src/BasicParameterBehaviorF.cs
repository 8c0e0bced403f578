/*
 * Binds a property-parameter editing control, held in UI, to the VALVARIAPropertyParameter stored
 * in a data tag. UpdateParameterUI sets up units, the value box and the methods when a property is
 * chosen. FillParameterData loads a saved parameter back into those controls. ValidateData checks
 * the entries and shows a message box for the first problem. ApplyParameter calls Update to copy
 * the control state into the parameter, then writes a description into the adorning cell. UI must
 * be assigned first: some methods return early when it is null, but UpdateParameterUI and
 * ValidateData use it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Localization;
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Holds no state besides the UI control, and every method reads or writes through it. The
    /// virtual members let subclasses replace the handling for a property.
    /// </summary>
    public class BasicParameterBehaviorF
    {
        /// <summary>
        /// Reconfigures the control for a newly chosen property in stages: the parameter unit list,
        /// then the value box, then the method list, then the extra panels. As a side effect it
        /// writes the unit name, or clears the name and unit, on the tag's PropertyParameter.
        /// </summary>
        public virtual void UpdateParameterUI(IValvariaProperty prop)
        {
            //Parameter unit
            if (prop.ParameterUnits != null)
            {
                UI.ParameterRow.IsEnabled = true;
                UI.ParameterUnitComboBox.IsEnabled = true;
                UI.SetParameterUnit(prop);
                // The open case's current unit for this dimension decides the initial selection.
                // For example, a case unit whose Name matches the third entry gives index 2. With
                // no case or no match the index stays -1 and nothing is selected.
                var caseUnit = UI.CurrentCase == null ? null : UI.CurrentCase.CurrentUnits.GetUnitValueForDimension(prop.ParameterUnits.Name);
                int index = caseUnit == null ? -1 : UI.ParameterUnits.FindIndex(u => u.Name.Equals(caseUnit.Name));
                UI.SetParameterUnitIndex(index);
            }
            else
            {
                // Without parameter units the row stays enabled, but the unit list is emptied and
                // its combo disabled.
                UI.ParameterRow.IsEnabled = true;
                UI.ParameterUnits = null;
                UI.ParameterUnitComboBox.IsEnabled = false;
            }

            //Parameter value
            VALVARIADataTag tag = UI.Tag as VALVARIADataTag;
            if (!String.IsNullOrEmpty(prop.ParameterName))
            {
                UI.ParameterValue.IsEnabled = true;
                if (prop.ParameterUnits != null)
                {
                    if (tag != null && tag.PropertyParameter != null)
                    {
                        tag.PropertyParameter.ParameterUnit = prop.ParameterUnits.Name;
                    }

                    // The default value is shown when tag or PropertyParameter is missing.
                    if ((tag == null || tag.PropertyParameter == null || !tag.PropertyParameter.ParameterValue.HasValue) && prop.ParameterUnits != null)
                    {
                        UI.ParameterValue.Text = prop.ParameterDefaultValue.ToString();
                    }
                    else  if (tag.PropertyInstance.ParameterUnitValue != null)
                    {
                        UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(tag.PropertyInstance.ParameterUnitValue).ToString();
                        // If the instance's unit differs from the property's unit, the combo is
                        // set to -1 before the found index. This way, assigning the index always
                        // counts as a new selection for WPF, even if it equals the old one.
                        if (!tag.PropertyInstance.ParameterUnitValue.Name.Equals(prop.ParameterUnits.Name))
                        {
                            var index = UI.ParameterUnits.FindIndex(u => u.Name.Equals(tag.PropertyInstance.ParameterUnitValue.Name));
                            UI.ParameterUnitComboBox.SelectedIndex = -1;
                            UI.ParameterUnitComboBox.SelectedIndex = index;
                        }
                    }
                    else
                    {
                        // When the instance has no unit stored, the case's current unit for the
                        // dimension is used. If the case has none, the SI value string is shown.
                        var unt = tag.Case.CurrentUnits.GetUnitValueForDimension(prop.ParameterUnits.Name);
                        if (unt != null)
                        {
                            UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(unt).ToString();
                        }
                        else
                        {
                            UI.ParameterValue.Text = tag.PropertyInstance.Parameter.ValueStringSI;
                        }
                    }
                }
                else
                {
                    // Unitless parameter: the unit combo is disabled and the property's parameter
                    // name is copied onto the tag's parameter.
                    UI.ParameterUnitComboBox.IsEnabled = false;
                    tag.PropertyParameter.ParameterName = prop.ParameterName;
                    if (!tag.PropertyParameter.ParameterValue.HasValue && prop.ParameterUnits != null)
                    {
                        UI.ParameterValue.Text = prop.ParameterDefaultValue.ToString();
                    }
                }
            }
            else
            {
                // No parameter name: the value box is disabled, and any name and unit left on the
                // tag's parameter are cleared.
                UI.ParameterValue.IsEnabled = false;
                if (tag != null && tag.PropertyParameter != null)
                {
                    tag.PropertyParameter.ParameterUnit = null;
                    tag.PropertyParameter.ParameterName = null;
                }
            }

            //methods
            if (prop.Methods != null && prop.Methods.Count() > 1)
            {
                UI.Methods = new List<ObjectWrapper>();
                foreach (var method in prop.Methods)
                {
                    UI.Methods.Add(new ObjectWrapper(method));
                }
                if (UI.Methods.Count > 0)
                {
                    UI.SetMethodIndex(0);
                }
                if (prop.GroupName.Equals("Distillation"))
                {
                    UI.MethodPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    UI.MethodPanel.Visibility = Visibility.Visible;
                }

            }
            else
            {
                // With zero or one method, the selection is cleared and the panel collapsed, but
                // only if a method list exists from an earlier property.
                if (UI.Methods != null)
                {
                    UI.Methods.ToList().Clear();
                    UI.MethodComboBox.SelectedItem = null;
                    UI.MethodPanel.Visibility = Visibility.Collapsed;
                }
            }
            //comp control
            UI.CompGroupPanel.Visibility = Visibility.Collapsed;
            UI.CompNamePanel.Visibility = Visibility.Collapsed;
            UI.CurveTypePanel.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Loads a saved parameter into the control when an existing entry is edited. It first
        /// picks a unit entry: the stored unit name, or else the property's unit while a case is
        /// open. It then shows the stored value in that unit. It returns early when there is no UI,
        /// no parameter name or no unit list.
        /// </summary>
        public virtual void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, IUnityContainer container)
        {
            if (UI == null)
            {
                return;
            }

            // Only a null name takes this path. It empties and disables the value box and clears
            // the unit list.
            if (curprop.ParameterName == null)
            {
                UI.ParameterUnits = null;
                UI.ParameterValue.IsEnabled = false;
                UI.ParameterValue.Clear();
                return;
            }

            if (curprop.ParameterUnits != null)
            {
                UI.SetParameterUnit(curprop);
            }

            // If no unit list was set for this or an earlier property, nothing further is filled
            // in.
            if (UI.ParameterUnits == null)
            {
                return;
            }

            IValvariaUnitValue unit = null;
            // The stored unit name takes priority. If that name is no longer in the list,
            // FindIndex returns -1, the selection is cleared, and unit stays null, so the value is
            // later shown in SI.
            if (!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue))
            {
                var index = UI.ParameterUnits.FindIndex(u => u.Name.Equals(tag.PropertyParameter.ParameterUnitValue));
                UI.SetParameterUnitIndex(index);

                //set propery parameter unit value into propery combo
                if (index >= 0)
                {
                    var item = UI.ParameterUnits.ElementAtOrDefault(index);
                    if (item != null && item.Target != null)
                    {
                        unit = item.Target as IValvariaUnitValue;
                    }                
                }
            }
            else if (UI.CurrentCase != null && curprop.ParameterUnits != null)
            {
                var index = UI.ParameterUnits.FindIndex(u => u.Name.Equals(curprop.ParameterUnits.Name));
                UI.SetParameterUnitIndex(index);

                // As above, a matching entry also supplies the unit used to show the value.
                if (index >= 0)
                {
                    var item = UI.ParameterUnits.ElementAtOrDefault(index);
                    if (item != null && item.Target != null)
                    {
                        unit = item.Target as IValvariaUnitValue;
                    }
                }              
            }

            UI.ParameterValue.IsEnabled = true;
            // With no stored value, the property's default is shown. A stored numeric value is
            // converted into the resolved unit, or shown in SI when no unit was resolved. A
            // string-typed parameter leaves the text as it was.
            if (!tag.PropertyParameter.ParameterValue.HasValue && curprop.ParameterUnits != null)
            {
                UI.ParameterValue.Text = curprop.ParameterDefaultValue.ToString();
            }
            else if (tag.PropertyParameter.ParameterValue.HasValue && tag.PropertyInstance.Parameter != null && tag.PropertyInstance.Parameter.VType != ValvariaValueType.string_)
            {
                if (unit != null)
                {
                    UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(unit).ToString();
                }
                else
                {
                    UI.ParameterValue.Text = tag.PropertyInstance.Parameter.ValueSI.ToString();
                }
            }
        }

        /// <summary>
        /// The control this behavior reads and writes. It is public and settable, and it is not
        /// created here.
        /// </summary>
        public VALVARIAPropertyParaControl UI { get; set; }

        /// <summary>
        /// Commits the control into the tag's parameter through Update. It then builds a
        /// description string in the case's current units and puts it into the adorning cell when
        /// both exist. A null parameter or a null UI makes it a no-op.
        /// </summary>
        public virtual void ApplyParameter(VALVARIADataTag tag)
        {
            var param = tag.PropertyParameter;
            if (param == null)
            {
                return;
            }

            if (UI == null)
            {
                return;
            }

            Update(param);

            var sDesc = VALVARIAUtility.GetDescriptionStringFromParameter(param, UI.CurrentCase == null ? null : UI.CurrentCase.CurrentUnits);
            if (!String.IsNullOrEmpty(sDesc) && UI.AdorningCell != null)
            {
                UI.AdorningCell.Cell.Value = sDesc;
                var root = UI.AdorningCell.Cell.Row;
            }
        }

        /// <summary>
        /// Copies the control into the parameter in a fixed order: group, property, dimension,
        /// property unit, value, parameter unit, method. If no group is selected, or the group
        /// cannot be resolved, it returns before any later field is written.
        /// </summary>
        public void Update(VALVARIAPropertyParameter param)
        {
            if (UI == null)
            {
                return;
            }
            if (UI.Group.SelectedItem == null || String.IsNullOrEmpty(UI.Group.SelectedItem.ToString()))
            {
                return;
            }
            //Parameter validation
            if (UI.Group.SelectedItem.ToString().Equals("All"))
            {
                // The literal "All" entry is stored as is, without looking up a group object.
                param.Group = "All";
            }
            else
            {
                // Any other entry must resolve to a group object. If it does not, the method
                // returns and no later field is touched.
                var g = UI.GetPropertyGroup();
                if(g != null)
                {
                    param.Group = g.Name;   
                }
                else
                {
                    return;
                }
            }

            var cprop = UI.Property.SelectedItem as IValvariaProperty;
            if (cprop != null)
            {
                param.PropertyName = cprop.Name;
            }

            // Without a selected property no dimension is stored.
            if (cprop != null && cprop.Units != null)
            {
                param.DimensionName = cprop.UnitDimensionName;
            }
            else
            {
                param.DimensionName = null;
            }

            // Both unit combos hold ObjectWrapper entries whose Target is the unit object. With no
            // usable selection, UnitValue becomes an empty string, not null.
            IValvariaUnitValue item = null;
            if (UI.PropertyUnitsComboBox.SelectedItem is ObjectWrapper)
            {
                item = (UI.PropertyUnitsComboBox.SelectedItem as ObjectWrapper).Target as IValvariaUnitValue;
            }
   
            if (item != null)
            {
                param.UnitValue = item.Name;
            }
            else
            {
                param.UnitValue = String.Empty;
            }

            // Records whether the user changed the property unit, as tracked by the control.
            param.IsCustomizedPropertyUnitValue = UI.PropertyUnitChanged;

            // For the three composition properties, the raw text is also kept as an object value,
            // in addition to the numeric parse below.
            if (param.PropertyName.Equals("VolumeComposition") || param.PropertyName.Equals("MassComposition") || param.PropertyName.Equals("MoleComposition"))
            {
                param.ParameterObjectValue = UI.ParameterValue.Text;
            }

            // The value is stored only if the box is enabled and its text parses as a double in
            // the current culture. Otherwise it is null, so empty text or "abc" clears it.
            double paramValue = 0.0;
            if (UI.ParameterValue.IsEnabled && !String.IsNullOrEmpty(UI.ParameterValue.Text) && Double.TryParse(UI.ParameterValue.Text, out paramValue))
            {
                param.ParameterValue = paramValue;
            }
            else
            {
                param.ParameterValue = null;
            }

            if (UI.ParameterUnitComboBox.SelectedItem is ObjectWrapper)
            {
                item = (UI.ParameterUnitComboBox.SelectedItem as ObjectWrapper).Target as IValvariaUnitValue;
            }

            // The parameter unit is stored only while its combo is enabled, so a unitless
            // parameter gets null.
            if (item != null && UI.ParameterUnitComboBox.IsEnabled)
            {
                param.ParameterUnitValue = item.Name;
            }
            else
            {
                param.ParameterUnitValue = null;
            }

            param.IsCustomizedParameterUnitValue = UI.PropertyParameterUnitChanged;

            // The method is stored as the ToString text of the selected entry. Without a method
            // list or a selection it is null.
            if (UI.Methods != null && UI.MethodComboBox.SelectedItem != null)
            {
                param.Method = UI.MethodComboBox.SelectedItem.ToString();
            }
            else
            {
                param.Method = null; 
            }
        }

        /// <summary>
        /// Does nothing in this base class; it is a virtual hook.
        /// </summary>
        public virtual void ClearSetting()
        {
        }

        /// <summary>
        /// Checks the control in order: property chosen, property unit, parameter unit, then
        /// parameter value present and numeric, then method. It shows one information box for the
        /// first failure and returns false. It returns true only when every check passes.
        /// </summary>
        public virtual bool ValidateData(IValvariaProperty prop)
        {
            // A null property always fails, but the "cannot be blank" message appears only when
            // nothing is selected in the property list.
            if (prop == null)
            {
                if (UI.Property.SelectedItem == null)
                {
                    MessageBox.Show(VALVARIAShellResource.Message_PropertyCannotBlank, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                return false;
            }
            if (prop.Units != null )
            {
                if (UI.PropertyUnitsComboBox.SelectedItem == null)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillPropertyUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            if (prop.ParameterUnits != null )
            {
                if (UI.ParameterUnitComboBox.SelectedItem == null)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameterUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            if (!String.IsNullOrEmpty(prop.ParameterName))
            {
                if (String.IsNullOrEmpty(UI.ParameterValue.Text))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                // Uses the same current-culture parse as Update, so text that passes here is the
                // value that gets stored.
                double value;
                if (!Double.TryParse(UI.ParameterValue.Text, out value))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForDoubleParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            // Matches UpdateParameterUI: a method must be chosen only when the property offers
            // more than one.
            if (prop.Methods != null && prop.Methods.Count() > 1 && UI.MethodComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            return true;
        }
    }
}
