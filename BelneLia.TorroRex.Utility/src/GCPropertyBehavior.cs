/*
 * Drives the parameter editor for properties that take a component instead of a numeric value.
 * UpdateParameterUI loads estimation methods, disables the numeric parameter row, shows the
 * component group and component pickers, and hides the curve-type panel. FillParameterData
 * restores a saved component by mapping its display name to an internal name. It then defers the
 * combo selection through the dispatcher. ApplyParameter writes the group, property, dimension,
 * unit and component back to the parameter and clears numeric parameter fields. SetComponentGroup
 * is shared by both paths so that the group list always offers "All".
 */
namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BelneLia.TorroRex.Infrastructure;
    using System.Windows;
    using System.Windows.Threading;
    using Infragistics.Controls.Editors;
    using BelneLia.TorroRex.Localization;

    public class GCPropertyBehavior : BasicParameterBehavior
    {
        #region Public Methods

        /// <summary>
        /// Unlike the distillation behavior, this override does not call the base
        /// UpdateParameterUI.
        /// </summary>
        public override void UpdateParameterUI(IValvariaProperty prop)
        {
            // The method list is rebuilt from scratch on every call.
            this.UI.Methods = new List<ObjectWrapper>();

            foreach (string method in prop.EstimationMethods)
            {
                this.UI.Methods.Add(new ObjectWrapper(method));
            }

            this.UI.ParameterRow.IsEnabled = false;
            // The units combo is enabled only when the property has units and its dimension is not
            // "Unitless".
            if (prop.Units != null && !prop.UnitDimensionName.Equals("Unitless"))
            {
                this.UI.PropertyUnitsComboBox.IsEnabled = true;
            }
            else
            {
                this.UI.PropertyUnitsComboBox.IsEnabled = false;
            }

            this.UI.CompGroupPanel.Visibility = Visibility.Visible;
            this.UI.CompNamePanel.Visibility = Visibility.Visible;
            this.UI.ParameterUnitComboBox.IsEnabled = false;

            // Index 0 is "All" when SetComponentGroup inserted it. If Groups already contained
            // "All" further down, index 0 is whatever group came first.
            this.SetComponentGroup();
            this.UI.SetComponentGroupIndex(0);
            this.UI.CurveTypePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The list copies the component groups and puts "All" at the front when it is missing. For
        /// example, [A, B] becomes [All, A, B], while [A, All] stays as it is.
        /// </summary>
        private void SetComponentGroup()
        {
            List<string> names = this.UI.ComponentList.Groups.ToList();

            if (!names.Contains("All"))
            {
                names.Insert(0, "All");
            }

            List<ObjectWrapper> allComponentGroups = new List<ObjectWrapper>();
            foreach (string str in names)
            {
                allComponentGroups.Add(new ObjectWrapper(str));
            }

            this.UI.ComponentGroup = allComponentGroups;
        }

        public override void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, VALVARIAComponentMap compMap)
        {
            if (UI == null)
            {
                return;
            }
            
            // With no parameter name, the numeric inputs are cleared and disabled. The method
            // returns before any component is selected.
            if (curprop.ParameterName == null)
            {
                this.UI.ParameterUnits = null;
                this.UI.ParameterValue.IsEnabled = false;
                this.UI.ParameterUnitComboBox.IsEnabled = false;
                this.UI.ParameterValue.Clear();
                return;
            }

            // Nothing saved: the editor selects the first group and the first component listed for
            // that group's text.
            if (tag.PropertyParameter.ParameterObjectValue == null)
            {                
                this.SetComponentGroup();
                this.UI.SetComponentGroupIndex(0);
                this.UI.Components = this.UI.ComponentList.ComponentsByGroup(UI.ComponentGroupComboBox.SelectedItem.ToString());
                this.UI.ComponentComboBox.SelectedIndex = 0;
            }
            else
            {
                this.SetComponentGroup();

                // The saved value is a display name, so compMap turns it into the internal name
                // before the lookup. When no component is found, only the group list is refreshed.
                string internalname = compMap.GetValvariaComponentNameByDisplayName(tag.PropertyParameter.ParameterObjectValue.ToString());
                IValvariaComponent component = this.UI.ComponentList.FindComponent(internalname);

                if (component != null)
                {
                    // The selection is queued at Loaded priority. It runs after FillParameterData
                    // returns and after pending higher-priority dispatcher work such as data
                    // binding and rendering.
                    this.UI.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The group is found by name. An absent group yields -1, which is assigned
                        // to SelectedIndex as is.
                        int index = this.UI.ComponentGroup.FindIndex(cg => cg.ToString().Equals(component.GroupName));
                        this.UI.ComponentGroupComboBox.SelectedIndex = index;

                        this.UI.Components = this.UI.ComponentList.ComponentsByGroup(component.GroupName);
                        // The loop selects the first wrapper whose Name equals the component's
                        // Name. With no match, the current selection is left alone.
                        foreach (var item in this.UI.ComponentComboBox.ItemsSource)
                        {
                            ObjectWrapper w = item as ObjectWrapper;
                            if (w.Name.Equals(component.Name))
                            {
                                this.UI.ComponentComboBox.SelectedItem = w;
                                break;
                            }
                        }
                    }), DispatcherPriority.Loaded);
                }
            }
        }

        /// <summary>
        /// Any failed guard returns before the parameter is changed: a null parameter, a null UI,
        /// or an empty group selection.
        /// </summary>
        public override void ApplyParameter(VALVARIADataTag tag)
        {
            VALVARIAPropertyParameter param = tag.PropertyParameter;
            if (param == null)
            {
                return;
            }

            if (UI == null)
            {
                return;
            }

            if (this.UI.Group.SelectedItem == null )
            {
                return;
            }

            if (string.IsNullOrEmpty(this.UI.Group.SelectedItem.ToString()))
            {
                return;
            }

            // "All" is stored literally. Any other group comes from the UI, and a null group
            // aborts the apply.
            if (this.UI.Group.SelectedItem.ToString().Equals("All"))
            {
                param.Group = "All";
            }
            else
            {
                IValvariaPropertyGroup group = this.UI.GetPropertyGroup();
                if (group == null)
                {
                    return;
                }
                param.Group = group.Name;
            }

            // A selected property overwrites the Group set above with its own GroupName. The group
            // chosen above therefore persists only when no property is selected.
            IValvariaProperty property = this.UI.Property.SelectedItem as IValvariaProperty;
            if (property != null)
            {
                param.PropertyName = property.Name;
                param.Group = property.GroupName;
            }

            // The dimension name is written only for properties with units that are not
            // "Unitless".
            if (property != null && property.Units != null && !property.UnitDimensionName.Equals("Unitless"))
            {
                param.DimensionName = property.UnitDimensionName;
            }

            IValvariaUnitValue unit = null;
            if (this.UI.PropertyUnitsComboBox.SelectedItem is ObjectWrapper)
            {
                unit = (this.UI.PropertyUnitsComboBox.SelectedItem as ObjectWrapper).Target as IValvariaUnitValue;
            }

            // The unit is written only when the selected wrapper holds a unit value and the UI
            // reports a unit change. Otherwise the previous UnitValue stays.
            if (unit != null && this.UI.PropertyUnitChanged)
            {
                param.UnitValue = unit.Name;
            }

            // For the three composition properties, the component is stored by display name.
            // FillParameterData maps that same form back to an internal name.
            if (param.PropertyName.Equals("VolumeComposition") ||
                    param.PropertyName.Equals("MassComposition") ||
                    param.PropertyName.Equals("MoleComposition"))
            {
                param.ParameterObjectValue = (this.UI.ComponentComboBox.SelectedItem as ObjectWrapper).DisplayName;
            }

            // These fields are reset on every apply, so this behavior never saves a numeric
            // parameter.
            param.ParameterUnit = string.Empty;
            param.ParameterUnitValue = string.Empty;
            param.ParameterValue = null;

            // An empty description keeps the cell's current text.
            string description = VALVARIAUtility.GetDescriptionStringFromParameter(param, this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits);
            if (!string.IsNullOrEmpty(description))
            {
                this.UI.AdorningCell.Cell.Value = description;
            }
        }

        /// <summary>
        /// The method gathers component names from every group and sorts them with the default
        /// string comparer. It then looks each name up again. For example, groups G1 [C3, C1] and
        /// G2 [C2] give C1, C2, C3. A component listed in two groups appears twice, and names that
        /// FindComponent cannot resolve are dropped.
        /// </summary>
        public List<IValvariaComponent> getSortedComponentsForAllGroup(IValvariaComponentList ComponentList)
        {
            List<IValvariaComponent> sortedComponetsList = new List<IValvariaComponent>();

            List<string> allcompname = new List<string>();
            List<IValvariaComponent> allcomponets = new List<IValvariaComponent>();
            List<string> groups = ComponentList.Groups.ToList();

            foreach (string gname in groups)
            {
                foreach (IValvariaComponent comp in ComponentList.ComponentsByGroup(gname))
                {
                    allcompname.Add(comp.Name);
                    allcomponets.Add(comp);
                }
            }

            allcompname.Sort();

            foreach (string name in allcompname)
            {
                IValvariaComponent searchIItem = ComponentList.FindComponent(name);
                if (searchIItem != null)
                {
                    sortedComponetsList.Add(searchIItem);
                }
            }

            return sortedComponetsList;            
        }

        public override bool ValidateData(IValvariaProperty prop)
        {
            // A null property with nothing selected shows the blank-property message. A null
            // property with a selection fails silently.
            if (prop == null)
            {
                if (this.UI.Property.SelectedItem == null)
                {
                    MessageBox.Show(VALVARIAShellResource.Message_PropertyCannotBlank, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                else
                {
                    return false;
                }
            }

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

            // A method must be chosen only when more than one estimation method exists.
            if (prop.EstimationMethods != null && prop.EstimationMethods.Count() > 1 && this.UI.MethodComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            // The component check comes last, so unit and method warnings take precedence over it.
            if (this.UI.ComponentComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillComponent, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }
        #endregion
    }
}
