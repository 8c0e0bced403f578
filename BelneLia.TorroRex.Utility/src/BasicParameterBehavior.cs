/*
 * Drives a property-parameter editing control. UpdateParameterUI and FillParameterData push a
 * selected property and a stored parameter into the control's unit combo, value box and method
 * panel. Update and ApplyParameter copy the control's state back into a VALVARIAPropertyParameter
 * and refresh the adorning cell's text, and ValidateData checks the inputs before that copy. All
 * methods share the control held in UI, and units are matched by name throughout. Values are shown
 * converted into the chosen unit, or in SI when no unit is found.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using Infragistics.Controls.Editors;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.Utility {

    /// <summary>
    /// Virtual members let subclasses replace the UI filling, applying, clearing and validation
    /// steps; Update is not virtual, so the copy from control to parameter is shared by all of
    /// them.
    /// </summary>
    public class BasicParameterBehavior {
        /// <summary>
        /// Resets the parameter row for a newly chosen property: selects units and a value for the
        /// parameter, builds the estimation-method list for the Index and Distillation groups, and
        /// always collapses the component group, component name and curve type panels at the end.
        /// </summary>
        public virtual void UpdateParameterUI(IValvariaProperty prop) {
            if(prop.ParameterUnits != null) {
                this.UI.ParameterRow.IsEnabled = true;
                this.UI.ParameterUnitComboBox.IsEnabled = true;
                this.UI.SetParameterUnit(prop);
                // Preselects the unit that the case's current unit set uses for the parameter's
                // dimension; index is -1 when there is no such unit or it is not in the list.
                IValvariaUnitValue caseunit = this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits.GetUnitValueForDimension(prop.ParameterUnits.Name);
                int index = caseunit == null ? -1 : this.UI.ParameterUnits.FindIndex(u => u.Name.Equals(caseunit.Name));
                this.UI.SetParameterUnitIndex(index);
            } else {
                // Without parameter units the row stays enabled, but the unit list is emptied and
                // its combo disabled, so Update will store an empty ParameterUnitValue.
                this.UI.ParameterRow.IsEnabled = true;
                this.UI.ParameterUnits = null;
                this.UI.ParameterUnitComboBox.IsEnabled = false;
            }

            // Where the branches below read tag without a null check, the DataContext must be a
            // VALVARIADataTag.
            VALVARIADataTag tag = this.UI.DataContext as VALVARIADataTag;
            if(!string.IsNullOrEmpty(prop.ParameterName)) {
                this.UI.ParameterValue.IsEnabled = true;
                if(prop.ParameterUnits != null) {
                    // The branch below falls back to the default value when tag or
                    // PropertyParameter is missing.
                    if(tag != null && tag.PropertyParameter != null) { 
                        tag.PropertyParameter.ParameterUnit = prop.ParameterUnits.Name;
                    }
                    if((tag == null || tag.PropertyParameter == null || !tag.PropertyParameter.ParameterValue.HasValue) && prop.ParameterUnits != null) {
                        this.UI.ParameterValue.Text = prop.ParameterDefaultValue.ToString();
                    } else if(tag.PropertyInstance.ParameterUnitValue != null) {
                        this.UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(tag.PropertyInstance.ParameterUnitValue).ToString();
                        // When the instance's unit differs from the parameter's own unit name, the
                        // combo selection moves to the instance's unit so the shown text and the
                        // selected unit agree; a name not in the list gives index -1.
                        if(!tag.PropertyInstance.ParameterUnitValue.Name.Equals(prop.ParameterUnits.Name)) {
                            int index = this.UI.ParameterUnits.FindIndex(u => u.Name.Equals(tag.PropertyInstance.ParameterUnitValue.Name));
                            this.UI.ParameterUnitComboBox.SelectedIndex = index;
                        }
                    } else {
                        IValvariaUnitValue unitvalue = tag.Case.CurrentUnits.GetUnitValueForDimension(prop.ParameterUnits.Name);
                        if(unitvalue != null) {
                            this.UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(unitvalue).ToString();
                        } else {
                            this.UI.ParameterValue.Text = tag.PropertyInstance.Parameter.ValueStringSI;
                        }
                    }
                } else {
                    // Parameters without units show the stored raw value, or the property default
                    // when none is stored.
                    this.UI.ParameterUnitComboBox.IsEnabled = false;
                    tag.PropertyParameter.ParameterName = prop.ParameterName;
                    if(tag.PropertyParameter.ParameterValue.HasValue) {
                        this.UI.ParameterValue.Text = tag.PropertyParameter.ParameterValue.ToString();
                    } else {
                        this.UI.ParameterValue.Text = prop.ParameterDefaultValue.ToString();
                    }
                }
            } else {
                // With no parameter name the value box is disabled, and the stored parameter's
                // unit and name are reset to null.
                this.UI.ParameterValue.IsEnabled = false;
                if(tag != null && tag.PropertyParameter != null) {
                    tag.PropertyParameter.ParameterUnit = null;
                    tag.PropertyParameter.ParameterName = null;
                }
            }
            // Set only when a method list is built below; otherwise any previous method selection
            // is cleared further down.
            bool methodsShown = false;
            if(prop.EstimationMethods != null && prop.EstimationMethods.Count() > 0) {
                // Methods are offered only for the Index and Distillation groups; other groups
                // with estimation methods fall through to the clearing step.
                if(string.Equals("Index", prop.GroupName) || string.Equals(prop.GroupName, "Distillation")) {
                    this.UI.Methods = new List<ObjectWrapper>();
                    foreach(string em in prop.EstimationMethods) {
                        this.UI.Methods.Add(new ObjectWrapper(em));
                    }
                    if(this.UI.Methods.Count > 0) {
                        // The instance's current method wins; if it is missing or not in the list,
                        // the property's default EstimationMethod is selected, and index stays -1
                        // when neither matches.
                        string methodname = tag.PropertyInstance == null ? string.Empty : tag.PropertyInstance.Method;
                        int index = prop.EstimationMethods.ToList().FindIndex(em => em.Equals(methodname));
                        if(index == -1) {
                            index = prop.EstimationMethods.ToList().FindIndex(em => em.Equals(prop.EstimationMethod));
                        }
                        this.UI.SetMethodIndex(index);
                    }
                    // Distillation still gets a method list and a selection but keeps the panel
                    // hidden, so Update writes its Method without the choice being shown.
                    if(prop.GroupName.Equals("Distillation")) {
                        this.UI.MethodPanel.Visibility = Visibility.Collapsed;
                    } else {
                        this.UI.MethodPanel.Visibility = Visibility.Visible;
                    }
                    methodsShown = true;
                }
            }
            // Clearing the selection and hiding the panel makes Update write a null Method for
            // properties without a method list.
            if(!methodsShown && this.UI.Methods != null) {
                this.UI.Methods.ToList().Clear();
                this.UI.MethodComboBox.SelectedItem = null;
                this.UI.MethodPanel.Visibility = Visibility.Collapsed;
            }
            this.UI.CompGroupPanel.Visibility = Visibility.Collapsed;
            this.UI.CompNamePanel.Visibility = Visibility.Collapsed;
            this.UI.CurveTypePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Loads a stored parameter into the control: selects its saved unit, or the case's unit
        /// for the dimension when none was saved, and shows its value converted into that unit.
        /// </summary>
        public virtual void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, VALVARIAComponentMap compMap) {
            if(this.UI == null) {
                return;
            }

            // Only null stops here; an empty ParameterName continues into the unit steps.
            if(curprop.ParameterName == null) {
                this.UI.ParameterUnits = null;
                this.UI.ParameterValue.IsEnabled = false;
                this.UI.ParameterValue.Clear();
                return;
            }
            if(curprop.ParameterUnits != null) {
                this.UI.SetParameterUnit(curprop);
            }
            // When the control still has no unit list, the method returns with the value box
            // untouched.
            if(this.UI.ParameterUnits == null) {
                return;
            }

            IValvariaUnitValue paramunitvalue = null;
            // A unit name saved on the parameter takes priority over the case's unit for the
            // dimension.
            if(!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue)) {
                int index = this.UI.ParameterUnits.FindIndex(u => u.Name.Equals(tag.PropertyParameter.ParameterUnitValue));
                this.UI.SetParameterUnitIndex(index);
                // Any found index, including the first unit, supplies the unit used for
                // conversion.
                if(index >= 0) {
                    ObjectWrapper ow = this.UI.ParameterUnits.ElementAtOrDefault(index);
                    if(ow != null && ow.Target != null) {
                        paramunitvalue = ow.Target as IValvariaUnitValue;
                    }
                }
            } else if(this.UI.CurrentCase != null && curprop.ParameterUnits != null) {
                IValvariaUnitValue paramunitvalue2 = this.UI.CurrentCase.CurrentUnits.GetUnitValueForDimension(curprop.ParameterUnits.Name);
                // index is -1 when the case has no unit for the dimension.
                int index = paramunitvalue2 == null ? -1 : this.UI.ParameterUnits.FindIndex(u => u.Name.Equals(paramunitvalue2.Name));
                this.UI.SetParameterUnitIndex(index);
                if(index >= 0) {
                    ObjectWrapper ow = this.UI.ParameterUnits.ElementAtOrDefault(index);
                    if(ow != null && ow.Target != null) {
                        paramunitvalue = ow.Target as IValvariaUnitValue;
                    }
                }
            }
            this.UI.ParameterValue.IsEnabled = true;
            // No stored value gives the property default; a stored value with a defined parameter
            // type is shown in the resolved unit, or as ValueSI when no unit was resolved; any
            // other case leaves the previous text in place.
            if(!tag.PropertyParameter.ParameterValue.HasValue && curprop.ParameterUnits != null) {
                this.UI.ParameterValue.Text = curprop.ParameterDefaultValue.ToString();
            } else if(tag.PropertyParameter.ParameterValue.HasValue && tag.PropertyInstance.Parameter.VType != ValvariaValueType.Undefined) {
                if(paramunitvalue != null) {
                    this.UI.ParameterValue.Text = tag.PropertyInstance.Parameter.GetValueInUnits(paramunitvalue).ToString();
                } else {
                    this.UI.ParameterValue.Text = tag.PropertyInstance.Parameter.ValueSI.ToString();
                } 
            }
        }

        /// <summary>
        /// The control every method reads and writes; FillParameterData, ApplyParameter and Update
        /// return early while it is null, but UpdateParameterUI and ValidateData use it directly.
        /// </summary>
        public VALVARIAPropertyParameterControl UI { get; set; }

        /// <summary>
        /// Copies the control's state into the tag's parameter through Update, then formats it with
        /// the case's current units (null when there is no case) and shows the text in the adorning
        /// cell; an empty string leaves the cell's old value.
        /// </summary>
        public virtual void ApplyParameter(VALVARIADataTag tag) {
            VALVARIAPropertyParameter propParameter = tag.PropertyParameter;
            if(propParameter == null) {
                return;
            }
            if(this.UI == null) {
                return;
            }

            Update(propParameter);
            string displayString = VALVARIAUtility.GetDescriptionStringFromParameter(propParameter, this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits);
            if(!string.IsNullOrEmpty(displayString)) {
                this.UI.AdorningCell.Cell.Value = displayString;
            }
        }

        /// <summary>
        /// Writes the control's selections into param; nothing is written unless the group combo
        /// has a selection with non-empty text.
        /// </summary>
        public void Update(VALVARIAPropertyParameter param) {
            if(this.UI == null) {
                return;
            }

            if(this.UI.Group.SelectedItem != null && !string.IsNullOrEmpty(this.UI.Group.SelectedItem.ToString())) {
                if(this.UI.Group.SelectedItem.ToString().Equals("All")) {
                    param.Group = "All";
                } else {
                    // A selected group the control cannot resolve stops the update here, leaving
                    // every field of param as it was.
                    IValvariaPropertyGroup propertyGroup = this.UI.GetPropertyGroup();
                    if(propertyGroup != null) {
                        param.Group = propertyGroup.Name;
                    } else {
                        return;
                    }
                }
                // The selected property's own group replaces the group chosen above, so "All" is
                // stored only when no property is selected.
                IValvariaProperty property = this.UI.Property.SelectedItem as IValvariaProperty;
                if(property != null) {
                    param.PropertyName = property.Name;
                    param.Group = property.GroupName;
                }
                // With no property selected, the dimension is cleared.
                if(property != null && property.Units != null && !property.UnitDimensionName.Equals("Unitless")) { 
                    param.DimensionName = property.UnitDimensionName;
                } else {
                    param.DimensionName = null;
                }
                IValvariaUnitValue propertyunit = null;
                // A selected item that is not an ObjectWrapper, or whose Target is not a unit,
                // stores an empty string rather than null.
                if(this.UI.PropertyUnitsComboBox.SelectedItem is ObjectWrapper) {
                    propertyunit = (this.UI.PropertyUnitsComboBox.SelectedItem as ObjectWrapper).Target as IValvariaUnitValue;
                }
                if(propertyunit != null) {
                    param.UnitValue = propertyunit.Name;
                } else {
                    param.UnitValue = string.Empty;
                }
                param.IsCustomizedPropertyUnitValue = this.UI.PropertyUnitChanged;
                // Composition properties also keep the raw text in ParameterObjectValue; the
                // numeric parse below still runs, so non-numeric text there ends with
                // ParameterValue null.
                if( param.PropertyName.Equals("VolumeComposition")
                    || param.PropertyName.Equals("MassComposition")
                    || param.PropertyName.Equals("MoleComposition")
                    ) { 
                    param.ParameterObjectValue = this.UI.ParameterValue.Text;
                }
                double dnum = 0;
                // Stored only when the row is visible, the box enabled and the text parses with
                // the current culture; for example "12.5" gives 12.5, while "abc" or a hidden row
                // gives null.
                if(this.UI.ParameterRow.Visibility == Visibility.Visible && this.UI.ParameterValue.IsEnabled && !string.IsNullOrEmpty(this.UI.ParameterValue.Text) && double.TryParse(this.UI.ParameterValue.Text, out dnum)) {
                    param.ParameterValue = dnum;
                } else {
                    param.ParameterValue = null;
                }
                IValvariaUnitValue paramunit = null;
                if(this.UI.ParameterUnitComboBox.SelectedItem is ObjectWrapper) {
                    paramunit = (this.UI.ParameterUnitComboBox.SelectedItem as ObjectWrapper).Target as IValvariaUnitValue;
                }
                // A unit is saved only while the unit combo is enabled, so parameters whose combo
                // UpdateParameterUI disabled store an empty string.
                if(paramunit != null && this.UI.ParameterUnitComboBox.IsEnabled) {
                    param.ParameterUnitValue = paramunit.Name;
                } else {
                    param.ParameterUnitValue = string.Empty;
                }
                param.IsCustomizedParameterUnitValue = this.UI.PropertyParameterUnitChanged;
                // Method needs both a method list and a selected item; otherwise it is null.
                if(this.UI.Methods != null && this.UI.MethodComboBox.SelectedItem != null) {
                    param.Method = this.UI.MethodComboBox.SelectedItem.ToString();
                } else {
                    param.Method = null;
                }
            }
        }

        /// <summary>
        /// Does nothing here; subclasses can override it.
        /// </summary>
        public virtual void ClearSetting() {
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure, showing a message and returning
        /// false; true means every check passed.
        /// </summary>
        public virtual bool ValidateData(IValvariaProperty prop) {
            // A null prop always fails; the blank-property message is shown only when nothing is
            // selected in the property combo.
            if(prop == null) {
                if(this.UI.Property.SelectedItem == null) {
                    System.Windows.MessageBox.Show(VALVARIAShellResource.Message_PropertyCannotBlank, VALVARIAShellResource.Shell_MainWndTitle,
                         MessageBoxButton.OK, MessageBoxImage.Information);
                    return false; 
                } else { 
                    return false; 
                };
            }
            if(prop.Units != null && !prop.UnitDimensionName.Equals("Unitless") && this.UI.PropertyUnitsComboBox.SelectedItem == null) {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillPropertyUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            if(prop.ParameterUnits != null && this.UI.ParameterUnitComboBox.SelectedItem == null) {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameterUnit, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // The value must be present and parse as a double with the same TryParse call Update
            // uses, so accepted text is stored as ParameterValue when the row is visible and
            // enabled.
            if(!string.IsNullOrEmpty(prop.ParameterName)) {
                if(string.IsNullOrEmpty(this.UI.ParameterValue.Text)) {
                    MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                } else {
                    double dnum;
                    if(!double.TryParse(this.UI.ParameterValue.Text, out dnum)) {
                        MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForDoubleParameter, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                }
            }
            // A method selection is required only when there are at least two methods; with a
            // single method no selection is checked.
            if(prop.EstimationMethods != null && prop.EstimationMethods.Count() > 1) {
                if(string.Equals("Index", prop.GroupName) || string.Equals(prop.GroupName, "Distillation")) {
                    if(this.UI.MethodComboBox.SelectedItem == null) {
                        MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
