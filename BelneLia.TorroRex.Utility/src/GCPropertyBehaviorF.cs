/*
 * Sets up the parameter editor for properties whose parameter is a component rather than a number.
 * UpdateParameterUI fills the method list, disables the numeric parameter controls, shows the
 * component group and name panels, and hides the curve type. FillParameterData either defaults to
 * the first group and component, or maps a stored display name back to a component and selects its
 * group and entry later on the dispatcher. ApplyParameter writes group, property, dimension, unit
 * and, for composition properties, the component display name, then refreshes the cell
 * description. ValidateData requires a property, the needed units, a method when several exist,
 * and a component.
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
    public class GCPropertyBehaviorF : BasicParameterBehaviorF
    {
        /// <summary>
        /// There is no base call here; Methods is rebuilt from the property's own method list.
        /// </summary>
        public override void UpdateParameterUI(IValvariaProperty prop)
        {
            // Method
            this.UI.Methods = new List<ObjectWrapper>();
            foreach (var m in prop.Methods)
            {
                this.UI.Methods.Add(new ObjectWrapper(m));
            }

            // Component
            this.UI.ParameterRow.IsEnabled = false;
            this.UI.PropertyUnitsComboBox.IsEnabled = true;
            this.UI.CompGroupPanel.Visibility = Visibility.Visible;
            this.UI.CompNamePanel.Visibility = Visibility.Visible;
            this.UI.ParameterUnitComboBox.IsEnabled = false;

            // SetComponentGroup must run first so that index 0 refers to the rebuilt list, where
            // "All" comes first unless the groups already held it elsewhere.
            SetComponentGroup();            
            this.UI.ComponentGroupComboBox.SelectedIndex = 0;

            var tempStr = this.UI.ComponentGroupComboBox.SelectedItem.ToString();

            // Curve Type
            this.UI.CurveTypePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Copies the group names and inserts "All" at the front only when it is missing:
        /// [Hydrocarbons, Inerts] becomes [All, Hydrocarbons, Inerts], while [Inerts, All] stays as
        /// it is. The result replaces UI.ComponentGroup.
        /// </summary>
        private void SetComponentGroup()
        {
            var groupNames = this.UI.ComponentList.Groups.ToList();
            if (!groupNames.Contains("All"))
            {
                groupNames.Insert(0, "All");
            }

            var cgroup = new List<ObjectWrapper>();
            foreach (var gn in groupNames)
            {
                cgroup.Add(new ObjectWrapper(gn));
            }

            this.UI.ComponentGroup = cgroup;
        }

        public override void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, IUnityContainer container)
        {
            if (this.UI == null)
            {
                return;
            }

            // Only null is tested, so an empty parameter name goes on to the component logic. A
            // null name clears and disables the value and unit controls and leaves the component
            // selection untouched.
            if (curprop.ParameterName == null)
            {
                this.UI.ParameterUnits = null;
                this.UI.ParameterValue.IsEnabled = false;
                this.UI.ParameterUnitComboBox.IsEnabled = false;
                this.UI.ParameterValue.Clear();
                return;
            }

            // With no stored component, the first group and then its first component are selected,
            // each only if items exist.
            if (tag.PropertyParameter.ParameterObjectValue == null)
            {
                SetComponentGroup();                
                
                if (this.UI.ComponentGroupComboBox.Items.Count != 0)
                {
                    this.UI.ComponentGroupComboBox.SelectedItem = this.UI.ComponentGroupComboBox.Items.ElementAt(0);
                }

                // The component list is derived from whichever group is now selected.
                this.UI.Components = this.UI.ComponentList.ComponentsByGroup(this.UI.ComponentGroupComboBox.SelectedItem.ToString());

                if (this.UI.ComponentComboBox.Items.Count != 0)
                {
                    this.UI.ComponentComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                // The stored value is a display name, so it is mapped to the internal component
                // name before the lookup. An unknown name leaves the selection unchanged.
                SetComponentGroup();

                var componentMapping = new VALVARIAComponentMap(container);
                var compName = componentMapping.GetValvariaComponentNameByDisplayName(tag.PropertyParameter.ParameterObjectValue.ToString());
                var component = this.UI.ComponentList.FindComponent(compName);
               
                if (component != null)
                {
                    // Queued at Loaded priority, which the dispatcher runs after any
                    // higher-priority binding and layout work already pending, so the combo boxes
                    // can receive their items first.
                    this.UI.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var parentIndex = this.UI.ComponentGroup.FindIndex(cg => cg.ToString().Equals(component.GroupName));
                        // Resetting to -1 first means a selection change is raised even when
                        // parentIndex equals the current index.
                        this.UI.ComponentGroupComboBox.SelectedIndex = -1;
                        this.UI.ComponentGroupComboBox.SelectedIndex = parentIndex;

                        this.UI.Components = this.UI.ComponentList.ComponentsByGroup(component.GroupName);
                        // The first wrapper whose Name matches the component's name is selected,
                        // and the scan stops there.
                        foreach (var sg in this.UI.ComponentComboBox.ItemsSource)
                        {
                            var d = sg as ObjectWrapper;
                            if (d.Name.Equals(component.Name))
                            {
                                this.UI.ComponentComboBox.SelectedItem = d;
                                break;
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                }                   
            }
        }

        /// <summary>
        /// It returns early, before writing anything, when the parameter, UI, group selection or
        /// resolved property group is missing.
        /// </summary>
        public override void ApplyParameter(VALVARIADataTag tag)
        {
            var param = tag.PropertyParameter;
            if (param == null)
            {
                return;
            }

            if (this.UI == null)
            {
                return;
            }

            if (this.UI.Group.SelectedItem == null || string.IsNullOrEmpty(this.UI.Group.SelectedItem.ToString()))
            {
                return;
            }

            // "All" is stored literally; any other group is resolved through GetPropertyGroup, and
            // the method stops if that fails.
            if (this.UI.Group.SelectedItem.ToString().Equals("All"))
            {
                param.Group = "All";
            }
            else
            {
                var pg = this.UI.GetPropertyGroup();
                if (pg != null)
                {
                    param.Group = pg.Name;
                }
                else
                {
                    return;
                }
            }
            

            // If the selected item is not a property, PropertyName keeps its earlier value.
            var prop = this.UI.Property.SelectedItem as IValvariaProperty;
            if (prop != null)
            {
                param.PropertyName = prop.Name;
            }

            // The dimension is taken only from a resolved property that has units.
            if (prop != null && prop.Units != null)
            {
                param.DimensionName = prop.UnitDimensionName;
            }

            // The unit comes from the wrapper's Target, and it is written only when
            // PropertyUnitChanged is set, so an untouched combo box keeps the stored unit.
            IValvariaUnitValue unit = null;
            if (this.UI.PropertyUnitsComboBox.SelectedItem is ObjectWrapper)
            {
                unit =
                (this.UI.PropertyUnitsComboBox.SelectedItem as ObjectWrapper).Target as
                    IValvariaUnitValue;
            }

            if (unit != null && this.UI.PropertyUnitChanged)
            {
                param.UnitValue = unit.Name;
            }

            // Only these three exact names store the component; FillParameterData later maps this
            // DisplayName back to the component.
            if (param.PropertyName.Equals("VolumeComposition") || param.PropertyName.Equals("MassComposition") || param.PropertyName.Equals("MoleComposition"))
            {
                param.ParameterObjectValue = (this.UI.ComponentComboBox.SelectedItem as ObjectWrapper).DisplayName;
            }

            // The parameter unit is always blanked, so the description is built without one.
            param.ParameterUnitValue = string.Empty;
            var text = VALVARIAUtility.GetDescriptionStringFromParameter(param, this.UI.CurrentCase == null ? null : this.UI.CurrentCase.CurrentUnits);
            if (!string.IsNullOrEmpty(text))
            {
                this.UI.AdorningCell.Cell.Value = text;
            }
        }

        /// <summary>
        /// Collects component names from every group, sorts them with the default string comparer,
        /// then looks each one up again. For example, A:[Water] and B:[Methane, Ethane] give
        /// [Ethane, Methane, Water]. A name listed under two groups appears twice, and names that
        /// FindComponent cannot resolve are dropped.
        /// </summary>
        public List<IValvariaComponent> getSortedComponentsForAllGroup(IValvariaComponentList ComponentList)
        {
            var SortedComponentNames = new List<string>();
            List<IValvariaComponent> SortedComponents = new List<IValvariaComponent>();
            List<IValvariaComponent> unSortedComponents = new List<IValvariaComponent>();

            foreach (var group in ComponentList.Groups.ToList())
            {
                foreach (var comp in ComponentList.ComponentsByGroup(group))
                {
                    SortedComponentNames.Add(comp.Name);
                    unSortedComponents.Add(comp);
                }
            }
            SortedComponentNames.Sort();
            foreach (var sortedStr in SortedComponentNames)
            {
                IValvariaComponent component = ComponentList.FindComponent(sortedStr);
                if (component != null)
                {
                    SortedComponents.Add(component);
                }
            }

            return SortedComponents;
        }

        /// <summary>
        /// A null property always fails, but the warning appears only when nothing is selected.
        /// After that, checks stop at the first failure.
        /// </summary>
        public override bool ValidateData(IValvariaProperty prop)
        {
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
            // A method must be chosen only when more than one exists.
            if (prop.Methods != null && prop.Methods.Count() > 1 && this.UI.MethodComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // A component is always required.
            if (this.UI.ComponentComboBox.SelectedItem == null)
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForFillComponent, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }
    }
}
