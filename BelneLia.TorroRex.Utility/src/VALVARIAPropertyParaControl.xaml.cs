/*
 * Lets the user pick a property from grouped lists, along with its unit, an optional parameter
 * value and unit, and a method, curve type or component, and encodes the choice as a
 * colon-separated property string. Initialize reads properties from the container's property list,
 * sorts groups and properties by name, and selects the "All" group; SetDefaultPropertyPara then
 * parses an existing string back into the selections. Selecting a property creates a parameter
 * behavior (basic, GC or distillation, chosen by group name) that fills the parameter controls and
 * shows or hides them. The Add and Update buttons rebuild PropertyString and raise bubbling routed
 * events. Escape and Return raise HideControl, while the adorned grid cell has its keyboard input
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Controls.Editors;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIAPropertyParaControl.xaml
    /// </summary>

    public partial class VALVARIAPropertyParaControl : UserControl
    {
        #region Private member variables
        /// <summary>
        /// Set by Initialize and read by GetAvailableProperties, so Initialize assigns it before
        /// calling that method. Property_SelectionChanged also passes it to the behavior's
        /// FillParameterData.
        /// </summary>
        private IUnityContainer Container;

        /// <summary>
        /// Gets or sets the user control element UI component map.
        /// </summary>
        /// <value>
        /// The user control element UI component map.
        /// </value>
        public VALVARIAComponentMap ComponentMap { get; set; }

        /// <summary>
        /// Holds the properties of every group in one list, sorted by name, and is shown when the
        /// "All" group is selected. It is filled only while empty, so later calls to
        /// SortAvailableGroupAndProperty keep the first list built.
        /// </summary>
        List<IValvariaProperty> _SortedAllPropertyList = new List<IValvariaProperty>();
        /// <summary>
        /// Maps each group to its properties. Initialize replaces it with the result of
        /// GetAvailableProperties, and SortAvailableGroupAndProperty then clears it and re-adds the
        /// groups in name order with sorted property lists.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> AvailableProperties = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
        /// <summary>
        /// Name of a property that GetAvailableProperties leaves out of the available list; set by
        /// Initialize.
        /// </summary>
        private string _PropertyName = string.Empty;

        #endregion Private member variables

        #region Control Initialization

        /// <summary>
        /// The DataContext starts as a fresh data tag holding an empty property parameter. This
        /// lets Return handling and Property_SelectionChanged find a tag before InitializeControl
        /// supplies the real one.
        /// </summary>
        public VALVARIAPropertyParaControl()
        {
            InitializeComponent();

            // PropertyFilter and DispContext must not be null, because FilterProperties calls
            // Contains on both. An empty PropertyFilter makes that method return nothing.
            PropertyFilter = new List<ValvariaPropertyClass>();
            TemperatureUnits = new ObservableCollection<string>();
            VALVARIADataTag tag = new VALVARIADataTag();
            tag.PropertyParameter = new VALVARIAPropertyParameter();
            DataContext = tag;
            PreviewKeyDown += VALVARIAPropertyParameterControl_PreviewKeyDown;
            Unloaded += VALVARIAPropertyParameterControl_Unloaded;
            Loaded += VALVARIAPropertyParameterControl_Loaded;
            // These handlers tie the visibility of the parameter row and both unit combos to their
            // IsEnabled state, so code elsewhere only has to enable or disable them.
            ParameterValue.IsEnabledChanged += ParameterValue_IsEnabledChanged;
            PropertyUnitsComboBox.IsEnabledChanged += PropertyUnitComboBox_IsEnabledChanged;
            ParameterUnitComboBox.IsEnabledChanged += ParameterUnitComboBox_IsEnabledChanged;
            InitialTempValue.TextChanged += InitialAndFinalTempValue_TextChanged;
            FinalTempValue.TextChanged += InitialAndFinalTempValue_TextChanged;

            // Both handlers only raise the unit-changed flags. Initialize and
            // Property_SelectionChanged clear the flags again after setting units themselves.
            PropertyUnitsComboBox.SelectionChanged += PropertyUnitComboBox_SelectionChanged;
            ParameterUnitComboBox.SelectionChanged += ParameterUnitComboBox_SelectionChanged;

            // By default only user-defined display contexts pass FilterProperties.
            DispContext = new List<ValvariaDisplayContext> { ValvariaDisplayContext.UserDefineProperties };
            // The curve-type list is fixed at three resource strings. SetDefaultPropertyPara and
            // GetPropertyCurveType compare against their names.
            CurveTypes = new List<ObjectWrapper> { new ObjectWrapper(VALVARIABasicScreensResource.TextTBP), new ObjectWrapper(VALVARIABasicScreensResource.TextD86), new ObjectWrapper(VALVARIABasicScreensResource.TextD2887) };
        }

        /// <summary>
        /// Enables Add only when the cut range text is acceptable: either the literal "IBP" with
        /// "FBP"; or "IBP" with a number above the preset IBP; or a number below the preset FBP
        /// with "FBP"; or two numbers where the initial is below the preset FBP, the final is above
        /// the preset IBP, and initial &lt; final. For example, initial "300" with final "100"
        /// fails the last test, so Add is disabled.
        /// </summary>
        private void InitialAndFinalTempValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler does nothing when the event carries no change list, leaving Add in
            // whatever state it had.
            if (e.Changes != null)
            {
                double initialTemp = 0;
                double finalTemp = 0;
                string initialText = InitialTempValue.Text.ToString();
                string finalText = FinalTempValue.Text.ToString();
                if ((String.Equals(initialText, "IBP") && String.Equals(finalText, "FBP")) ||
                    (String.Equals(initialText, "IBP") && double.TryParse(finalText, out finalTemp) &&
                    finalTemp > VALVARIAPreDefineValue.IBP) ||
                    (double.TryParse(initialText, out initialTemp) && initialTemp < VALVARIAPreDefineValue.FBP &&
                     String.Equals(finalText, "FBP")))
                {
                    btnAdd.IsEnabled = true;
                    return;
                }
                // Reached only when the literal-text cases above failed. Text that parses as
                // neither a number nor the expected literal falls through to the else branch and
                // disables Add.
                if (double.TryParse(initialText, out initialTemp) &&
                    double.TryParse(finalText, out finalTemp) &&
                    (initialTemp < VALVARIAPreDefineValue.FBP && finalTemp > VALVARIAPreDefineValue.IBP) && initialTemp < finalTemp)
                {
                    btnAdd.IsEnabled = true;
                    return;
                }
                else
                {
                    btnAdd.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// true puts the control in edit mode (Update on, Add off) and false restores add mode.
        /// Later edits in the cut text boxes can change Add again.
        /// </summary>
        public void SetUpdateStatus(bool b)
        {
            if (b)
            {
                btnAdd.IsEnabled = false;
                btnUpdate.IsEnabled = true;
                return;
            }
            btnAdd.IsEnabled = true;
            btnUpdate.IsEnabled = false;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ParameterUnitComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Controls.Editors.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void ParameterUnitComboBox_SelectionChanged(object sender, Infragistics.Controls.Editors.SelectionChangedEventArgs e)
        {
            PropertyParameterUnitChanged = true;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the PropertyUnitComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Controls.Editors.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void PropertyUnitComboBox_SelectionChanged(object sender, Infragistics.Controls.Editors.SelectionChangedEventArgs e)
        {
            PropertyUnitChanged = true;
        }

        /// <summary>
        /// Get called when ParameterUnitComboBox isIsEnabled gets changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParameterUnitComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A disabled unit combo is collapsed rather than greyed out, so it takes no layout
            // space.
            if (e.NewValue.Equals(true))
            {
                ParameterUnitComboBox.Visibility = Visibility.Visible;
            }
            else
            {
                ParameterUnitComboBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        ///  Get called when IsEnabled property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyUnitComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                PropertyUnitsComboBox.Visibility = Visibility.Visible;
            }
            else
            {
                PropertyUnitsComboBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Get called when parameter value IsEnabled property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParameterValue_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The enabled state of the parameter value box drives the visibility of the whole
            // ParameterRow, not just the box.
            if (e.NewValue.Equals(true))
            {
                ParameterRow.Visibility = Visibility.Visible;
            }
            else
            {
                ParameterRow.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the VALVARIAPropertyParameterControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void VALVARIAPropertyParameterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed before it is added, so repeated Loaded events leave exactly
            // one subscription even when OnAdorningCellChanged has already attached them. Removing
            // a handler that is not attached does nothing.
            if (AdorningCell != null)
            {
                AdorningCell.PreviewTextInput -= AdorningCell_PreviewTextInput;
                AdorningCell.PreviewKeyDown -= AdorningCell_PreviewKeyDown;
                AdorningCell.PreviewTextInput += AdorningCell_PreviewTextInput;
                AdorningCell.PreviewKeyDown += AdorningCell_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the AdorningCell control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        void AdorningCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //disable the key to change the value.
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Space)
            {
                // Delete, Backspace and Space are swallowed here as key presses. PreviewTextInput
                // below swallows all other typed text, so the cell's value cannot be edited by
                // keyboard while the control adorns it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the AdorningCell control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs"/> instance containing the event data.</param>
        void AdorningCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //disable the key to change the value through keyboard
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Unloaded event of the VALVARIAPropertyParameterControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void VALVARIAPropertyParameterControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches from the cell so that it stops calling into a control that is no longer in
            // the tree. Loaded attaches the handlers again if the control returns.
            if (AdorningCell != null)
            {
                AdorningCell.PreviewTextInput -= AdorningCell_PreviewTextInput;
                AdorningCell.PreviewKeyDown -= AdorningCell_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the VALVARIAPropertyParameterControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        void VALVARIAPropertyParameterControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Do not handle key events raised by the combobox arrow button or XamComboEditor
            if (((e.OriginalSource as Infragistics.Controls.Editors.Primitives.SpecializedTextBox) != null) ||
                ((e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton) != null))
            {
                // Keys raised inside a combo editor's text box or its drop-down toggle are left to
                // that combo, so Escape or Return there does not close this control.
                return;
            }

            // Escape notifies listeners with isCommitChange false and marks the key handled, so it
            // goes no further up the tree.
            if (e.Key == Key.Escape)
            {
                //if there is a datapoint selected, turn off the selection of the datapoint(turn off the highlights)
                if (HideControl != null) HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = false });
                e.Handled = true;
                ClearSetting();
            }
            else if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Return first applies the parameter to the tag through the current behavior, then
                // raises HideControl with commit true. This order lets listeners read the updated
                // tag.
                VALVARIADataTag tag = DataContext as VALVARIADataTag;
                if (tag != null && tag.PropertyParameter != null)
                {
                    ApplyParameter(tag);
                }

                if (HideControl != null) HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = true });
                e.Handled = true;
                ClearSetting();
            }
        }

        /// <summary>
        /// Sets the group name list.
        /// </summary>
        private void SortAvailableGroupAndProperty()
        {
            // Builds the flat sorted list if needed, then returns early when GroupNameList is
            // already filled, so the group rebuild below runs only while the list is null or
            // empty.
            if (_SortedAllPropertyList.Count == 0)
            {
                InitializeSortedAllPropertyLst();
            }

            if (GroupNameList != null && GroupNameList.Count > 0)
            {
                return;
            }

            List<string> sortedNames = new List<string>();

            foreach (IValvariaPropertyGroup group in AvailableProperties.Keys)
            {
                sortedNames.Add(group.Name);
            }

            sortedNames.Sort();

            // Each group's properties are copied into new lists before AvailableProperties is
            // cleared, because the rebuild below reads from these copies.
            Dictionary<IValvariaPropertyGroup, List<IValvariaProperty>> availableGroupPropDic = new Dictionary<IValvariaPropertyGroup, List<IValvariaProperty>>();

            foreach (IValvariaPropertyGroup group in AvailableProperties.Keys)
            {
                List<IValvariaProperty> properties = new List<IValvariaProperty>();
                foreach (IValvariaProperty prop in AvailableProperties[group])
                {
                    properties.Add(prop);
                }

                availableGroupPropDic.Add(group, properties);
            }

            AvailableProperties.Clear();

            // Groups are re-added in sorted name order, each with its properties sorted by
            // GetSortedPropertyList. FindPropGroupByName returns the first group with a matching
            // name.
            foreach (string groupname in sortedNames)
            {
                IValvariaPropertyGroup groupOri = FindPropGroupByName(groupname, availableGroupPropDic.Keys.ToList());
                if (groupOri != null)
                {
                    AvailableProperties.Add(groupOri, GetSortedPropertyList(groupname, availableGroupPropDic));
                }
            }

            // "All" is put at index 0 after sorting, so it always heads the group list.
            // Group_SelectionChanged treats that exact string as the flat list, and
            // SetDefaultPropertyPara selects index 0.
            sortedNames.Insert(0, "All");
            GroupNameList = new List<ObjectWrapper>();

            foreach (string name in sortedNames)
            {
                GroupNameList.Add(new ObjectWrapper(name));
            }
        }

        /// <summary>
        /// Builds the flat list by collecting every property name, sorting the names, and mapping
        /// each name back to the first property seen with it. A name in two groups stays twice in
        /// the name list, so groups A{X,Y} and B{X} give [X from A, X from A, Y].
        /// </summary>
        private void InitializeSortedAllPropertyLst()
        {
            List<string> sortedPropNames = new List<string>();
            Dictionary<string, IValvariaProperty> sortedPropDic = new Dictionary<string, IValvariaProperty>();
            foreach (IValvariaPropertyGroup group in AvailableProperties.Keys)
            {
                foreach (IValvariaProperty prop in AvailableProperties[group])
                {
                    sortedPropNames.Add(prop.Name);
                    if (!sortedPropDic.ContainsKey(prop.Name))
                    {
                        sortedPropDic.Add(prop.Name, prop);
                    }
                }
            }

            sortedPropNames.Sort();

            foreach (string propName in sortedPropNames)
            {
                _SortedAllPropertyList.Add(sortedPropDic[propName]);
            }
        }

        /// <summary>
        /// Returns the named group's properties sorted by name, or null when the group is not
        /// found. Duplicate names are handled as in InitializeSortedAllPropertyLst: both entries
        /// refer to the first property with that name.
        /// </summary>
        private List<IValvariaProperty> GetSortedPropertyList(string groupName, Dictionary<IValvariaPropertyGroup, List<IValvariaProperty>> availablePropDic)
        {
            List<string> sortedPropNames = new List<string>();
            Dictionary<string, IValvariaProperty> sortedPropDic = new Dictionary<string, IValvariaProperty>();
            IValvariaPropertyGroup group = FindPropGroupByName(groupName, availablePropDic.Keys.ToList());
            if (group == null || availablePropDic.ContainsKey(group) == false)
            {
                return null;
            }

            foreach (IValvariaProperty prop in availablePropDic[group])
            {
                sortedPropNames.Add(prop.Name);
                if (!sortedPropDic.ContainsKey(prop.Name))
                {
                    sortedPropDic.Add(prop.Name, prop);
                }
            }

            sortedPropNames.Sort();
            List<IValvariaProperty> properties = new List<IValvariaProperty>();

            foreach (string propName in sortedPropNames)
            {
                properties.Add(sortedPropDic[propName]);
            }

            return properties;
        }

        /// <summary>
        /// Finds the group of the property group.
        /// </summary>
        /// <returns>the current selection group</returns>
        public IValvariaPropertyGroup GetPropertyGroup()
        {
            if (Group.SelectedItem == null || string.IsNullOrEmpty(Group.SelectedItem.ToString()))
            {
                return null;
            }

            if (AvailableProperties.Count <= 0)
            {
                return null;
            }

            return (FindPropGroupByName(Group.SelectedItem.ToString(), AvailableProperties.Keys.ToList()));
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive string comparison; the first match wins and
        /// null means no match.
        /// </summary>
        private IValvariaPropertyGroup FindPropGroupByName(string groupName, List<IValvariaPropertyGroup> availableGroupLst)
        {
            foreach (IValvariaPropertyGroup group in availableGroupLst)
            {
                if (group.Name == groupName)
                {
                    return group;
                }
            }

            return null;
        }

        /// <summary>
        /// Initializes the specified tag.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="PropertyParaString">The property para string.</param>
        /// <param name="propName">Name of the prop.</param>
        public void Initialize(IUnityContainer container, string PropertyParaString, string propName)
        {
            // The call order matters: Container is set before GetAvailableProperties resolves from
            // it, and ComponentMap is created here before UpdateComponents uses it. The new data
            // tag goes into Tag, while DataContext keeps whatever was set earlier.
            _PropertyName = propName;
            Container = container;
            ComponentMap = new VALVARIAComponentMap(container);
            VALVARIADataTag tag = new VALVARIADataTag();
            tag.PropertyParameter = new VALVARIAPropertyParameter();
            this.Tag = tag;

            CurrentCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            AvailableProperties = GetAvailableProperties();
            ComponentList = Container.Resolve<IValvariaComponentList>();

            // With no available properties the method stops here, so GroupNameList, PropertyList
            // and the temperature units stay unset.
            if (AvailableProperties == null || AvailableProperties.Count == 0)
            {
                return;
            }

            // Getting the group list and selecting the first element
            SortAvailableGroupAndProperty();

            //update property list
            Group.SelectedItem = GroupNameList.FirstOrDefault(g => g.Name.Equals("All"));
            // The flat list is non-empty at this point, because GetAvailableProperties adds a
            // group only together with at least one property.
            PropertyList = _SortedAllPropertyList;

            if (PropertyList == null)
            {
                return;
            }


            IValvariaProperty fProp = PropertyList.First();

            if (fProp.Units != null)
            {
                SetPropertyUnits(fProp);
            }
            else
            {
                PropertyUnits = null;
            }

            IValvariaUnitValue propunitvalue = null;

            // The initial unit is the first property's default unit; failing that, it is the
            // current case's unit for the property's dimension.
            if (fProp.DefaultUnit != null)
            {
                propunitvalue = fProp.DefaultUnit;
            }
            else if (fProp.Units != null)
            {
                propunitvalue = CurrentCase.CurrentUnits.GetUnitValueForDimension(fProp.Units.Name);
            }


            if (propunitvalue != null)
            {
                // FindIndex gives -1 when the name is missing. SetPropertyUnitIndex then sets
                // SelectedIndex to -1, because Items.Count > -1 always holds, which clears the
                // selection.
                int index = PropertyUnits.FindIndex(u => u.Name.Equals(propunitvalue.Name));

                SetPropertyUnitIndex(index);
            }
            //to make sure the PropertyParameterControl be updated
            PropertyUnitChanged = false;
            // The flags are cleared synchronously, while the unit index above is applied later
            // through the dispatcher.
            PropertyParameterUnitChanged = false;

            // Parsing runs after the property lists exist, because it looks the property up in
            // PropertyList.
            SetDefaultPropertyPara(PropertyParaString);


            //Retrieve temperature unit list
            IValvariaProperty Temprature = container.Resolve<IValvariaPropertyList>().Find("Temperature");

            TemperatureUnits.Clear();
            foreach (IValvariaUnitValue unitvalue in Temprature.Units.Values)
            {
                TemperatureUnits.Add(unitvalue.Name);
            }

            //Set the default unit to the default unit in current unit set
            IValvariaUnitValue currentdefault = CurrentCase.CurrentUnits.GetUnitValueForDimension("Temperature");
            // This runs after SetDefaultPropertyPara, so SelectedUnit ends as the current unit
            // set's temperature unit.
            SelectedUnit = currentdefault.Name;
        }

        /// <summary>
        /// Expects "Name(unit:value:paraunit:method)" and optionally ":init:final:tempunit" before
        /// the closing parenthesis. For "P(u:v:w:m)", the "(" is at index 1, so PropStr is "P" and
        /// the substring from 2 of length 10-1-1-1 = 7 is "u:v:w:m". The string needs a "(" and at
        /// least four tokens, otherwise Substring or the token indexing throws.
        /// </summary>
        public void SetDefaultPropertyPara(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            string PropStr = str.Substring(0, str.IndexOf("("));
            string splitstr = str.Substring(str.IndexOf("(") + 1, str.Length - 1 - PropStr.Length - 1);
            string splitchar = ":";
            string[] tokenStr = splitstr.Split(splitchar.ToArray());

            string UnitStr = tokenStr[0];
            string ParaUnitStr = tokenStr[2];
            string ParaValue = tokenStr[1];
            string MethodStr = tokenStr[3];

            // Setting the default selection(First index) for Group
            Group.SelectedIndex = 0;
            IValvariaProperty matchProp = PropertyList.FirstOrDefault(p => p.Name == PropStr);
            if (matchProp == null)
            {
                return;
            }
            Property.SelectedItem = matchProp;

            // Each block below applies a token only to a control that is currently visible. A name
            // that is not in the list falls back to the first entry, and First throws on an empty
            // list.
            if (PropertyUnitsComboBox.IsVisible)
            {
                if (PropertyUnits.Count > 0 &&
                    PropertyUnits.Count(p => p.Name == UnitStr) > 0)
                {
                    PropertyUnitsComboBox.SelectedItem = PropertyUnits.FirstOrDefault(p => p.Name == UnitStr);
                }
                else
                {
                    PropertyUnitsComboBox.SelectedItem = PropertyUnits.First();
                }
            }
            if (ParameterValue.IsVisible)
            {
                ParameterValue.Text = ParaValue;
            }
            if (ParameterUnitComboBox.IsVisible)
            {
                if (ParameterUnits.Count > 0 &&
                    ParameterUnits.Count(p => p.Name == ParaUnitStr) > 0)
                {
                    ParameterUnitComboBox.SelectedItem = ParameterUnits.FirstOrDefault(p => p.Name == ParaUnitStr);
                }
                else
                {
                    ParameterUnitComboBox.SelectedItem = ParameterUnits.First();
                }
            }

            // The fourth token is matched against whichever of the component, method and
            // curve-type lists is visible first, checked in that order.
            if (ComponentComboBox.IsVisible)
            {
                if (ComponentWrappers.Count > 0 &&
                    ComponentWrappers.Count(p => p.Name == MethodStr) > 0)
                {
                    ComponentComboBox.SelectedItem = ComponentWrappers.FirstOrDefault(p => p.Name == MethodStr);
                }
                else
                {
                    ComponentComboBox.SelectedItem = ComponentWrappers.First();
                }
            }
            else if (MethodComboBox.IsVisible)
            {
                if (Methods.Count > 0 &&
                    Methods.Count(p => p.Name == MethodStr) > 0)
                {
                    MethodComboBox.SelectedItem = Methods.FirstOrDefault(p => p.Name == MethodStr);
                }
                else
                {
                    MethodComboBox.SelectedItem = Methods.First();
                }
            }
            else if (CurveTypeComboBox.IsVisible)
            {
                if (CurveTypes.Count > 0 &&
                    CurveTypes.Count(p => p.Name == MethodStr) > 0)
                {
                    CurveTypeComboBox.SelectedItem = CurveTypes.FirstOrDefault(p => p.Name == MethodStr);
                }
                else
                {
                    CurveTypeComboBox.SelectedItem = CurveTypes.First();
                }
            }

            // Seven or more tokens carry the cut settings. Empty init and final mean the current
            // cut is used. Otherwise each value is parsed separately, and text such as "IBP" fails
            // to parse and leaves that value unchanged, so "IBP:350:C" sets only FBPValue to 350.
            if (tokenStr.Count() >= 7)
            {
                string cutinit = tokenStr[4];
                string cutfinal = tokenStr[5];
                string temperatureunit = tokenStr[6];

                if (TemperatureUnits.Contains(temperatureunit))
                    SelectedUnit = temperatureunit;

                if (string.IsNullOrEmpty(cutinit) && string.IsNullOrEmpty(cutfinal))
                    UseCurrentCut = true;
                else
                {
                    UseCurrentCut = false;
                    double initcut;
                    if (double.TryParse(cutinit, out initcut))
                        IBPValue = initcut;
                    double finalcut;
                    if (double.TryParse(cutfinal, out finalcut))
                        FBPValue = finalcut;
                }
            }


            // This is queued on the dispatcher after any default index queued by property
            // selection. Equal-priority items run in order, so the parsed unit is applied last.
            if (!string.IsNullOrEmpty(UnitStr))
            {
                int index = PropertyUnits.FindIndex(u => u.Name.Equals(UnitStr));

                SetPropertyUnitIndex(index);
            }
        }

        /// <summary>
        /// Gets the available properties.
        /// </summary>
        /// <returns>the group and property as dictionary</returns>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            // Builds the group map while leaving out properties whose GroupName is "User Defined",
            // the property named by _PropertyName, and "CurveFitData". A group whose properties
            // are all left out does not appear in the result.
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> result = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();

            foreach (IValvariaPropertyGroup group in Container.Resolve<IValvariaPropertyList>().GroupList.Groups)
            {
                foreach (IValvariaProperty prop in group.Properties)
                {
                    if (!string.Equals(prop.GroupName, "User Defined") && !prop.Name.Equals(_PropertyName) && !string.Equals(prop.Name, "CurveFitData"))
                    {
                        if (result.ContainsKey(group))
                        {
                            result[group].Add(prop);
                        }
                        else
                        {
                            List<IValvariaProperty> plist = new List<IValvariaProperty>();
                            plist.Add(prop);
                            result.Add(group, plist);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the property unit index.
        /// </summary>
        /// <param name="selindex">Selected index</param>
        private void SetPropertyUnitIndex(int selindex)
        {
            // Deferred to Loaded priority so that it runs after bindings at higher priorities have
            // updated, letting Items reflect a unit list assigned just before. An index beyond the
            // item count is ignored, and -1 clears the selection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (PropertyUnitsComboBox.Items.Count > selindex)
                {
                    PropertyUnitsComboBox.SelectedIndex = selindex;
                }
            }),
            System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Sets the parameter unit index.
        /// </summary>
        /// <param name="selindex">Selected index</param>
        public void SetParameterUnitIndex(int selindex)
        {
            // Same deferred pattern as SetPropertyUnitIndex, applied to the parameter unit combo.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ParameterUnitComboBox.Items.Count > selindex)
                {
                    ParameterUnitComboBox.SelectedIndex = selindex;
                }
            }),
            System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Sets the method index.
        /// </summary>
        /// <param name="selindex">Selected index</param>
        public void SetMethodIndex(int selindex)
        {
            // Same deferred pattern, applied to the method combo; an index past the end is
            // ignored.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MethodComboBox.Items.Count > selindex)
                {
                    MethodComboBox.SelectedIndex = selindex;
                }
            }),
            System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Sets the curve type index.
        /// </summary>
        /// <param name="selindex">Selected index</param>
        public void SetCurveTypeIndex(int selindex)
        {
            // Same deferred pattern, applied to the curve-type combo.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CurveTypeComboBox.Items.Count > selindex)
                {
                    CurveTypeComboBox.SelectedIndex = selindex;
                }
            }),
            System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Re initializes the control.
        /// </summary>
        public void SetGroupNameList()
        {
            // Does nothing before Initialize has found properties. Otherwise the sort it calls
            // rebuilds groups only while GroupNameList is empty.
            if (AvailableProperties.Count == 0)
            {
                return;
            }

            //Renew the property group list to avoid scrambling, because group list may change if we use right-click-add-scatter-plot
            SortAvailableGroupAndProperty();
        }

        #endregion Control Initialization

        #region Data Manipulation

        /// <summary>
        /// The behavior does the filling; before any property has been selected there is no
        /// behavior and nothing happens.
        /// </summary>
        private void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, IUnityContainer container)
        {
            if (ParameterBehavior == null)
            {
                return;
            }

            ParameterBehavior.FillParameterData(tag, curprop, container);
        }

        public bool IsAllowChangeProperty { get; set; }

        /// <summary>
        /// Keeps a property only when both its class is in PropertyFilter and its display context
        /// is in DispContext.
        /// </summary>
        private List<IValvariaProperty> FilterProperties(IList<IValvariaProperty> inputprops)
        {
            List<IValvariaProperty> lsResult = new List<IValvariaProperty>();

            foreach (IValvariaProperty prop in inputprops)
            {
                if (PropertyFilter.Contains(prop.PropertyClass) && DispContext.Contains(prop.DisplayContext))
                {
                    lsResult.Add(prop);
                }
            }

            return lsResult;
        }

        /// <summary>
        /// Raised by Escape, Return and Hide, carrying the adorning cell and whether the change
        /// should be committed.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        /// <summary>
        /// Enables or disables the named element.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        public void EnableElement(bool isEnable, string name)
        {
            // The name must match a FrameworkElement registered in this control's XAML name scope;
            // otherwise element is null and setting IsEnabled throws.
            FrameworkElement element = this.FindName(name) as FrameworkElement;

            element.IsEnabled = isEnable;
        }

        /// <summary>
        /// Returns an empty string, not null, when nothing is selected. UpdatePropertyString then
        /// writes just "(" after an empty name.
        /// </summary>
        public string GetPropertyName()
        {
            string propName = string.Empty;
            if (Property != null && Property.SelectedItem != null)
            {
                IValvariaProperty _prop = Property.SelectedItem as IValvariaProperty;

                if (_prop != null)
                {
                    string _strValue = _prop.Name;
                    if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                        propName = _strValue;
                }
            }
            return propName;
        }

        /// <summary>
        /// Returns null when the combo is disabled or not visible, which UpdatePropertyString turns
        /// into an empty token. When the combo is shown, its SelectedItem must be an ObjectWrapper
        /// or the cast result is null and reading Name throws.
        /// </summary>
        public string GetPropertyUnit()
        {
            string unit = null;
            if (PropertyUnitsComboBox.IsEnabled == false ||
                PropertyUnitsComboBox.IsVisible == false)
            {
                return null;
            }
            string _strValue = (PropertyUnitsComboBox.SelectedItem as ObjectWrapper).Name;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }

        public string GetPropertyParaUnit()
        {
            string unit = null;
            if (ParameterUnitComboBox.IsEnabled == false || ParameterUnitComboBox.IsVisible == false)
            {
                return null;
            }
            string _strValue = (ParameterUnitComboBox.SelectedItem as ObjectWrapper).Name;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }

        /// <summary>
        /// Returns the raw text without checking that it is numeric, or null when the box is
        /// hidden, disabled or blank.
        /// </summary>
        public string GetPropertyParaValue()
        {
            string unit = null;
            if (ParameterValue.IsEnabled == false || ParameterValue.IsVisible == false)
            {
                return null;
            }
            string _strValue = ParameterValue.Text;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }

        /// <summary>
        /// Same visibility and enabled rule as GetPropertyUnit, applied to the method combo.
        /// </summary>
        public string GetPropertyMethod()
        {
            string unit = null;
            if (MethodComboBox.IsEnabled == false ||
                MethodComboBox.IsVisible == false)
            {
                return null;
            }
            string _strValue = (MethodComboBox.SelectedItem as ObjectWrapper).Name;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }
        public string GetPropertyCurveType()
        {
            string unit = null;
            if (CurveTypeComboBox.IsEnabled == false ||
                CurveTypeComboBox.IsVisible == false)
            {
                return null;
            }
            string _strValue = (CurveTypeComboBox.SelectedItem as ObjectWrapper).Name;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }

        /// <summary>
        /// Same rule applied to the component combo. UpdatePropertyString uses the component only
        /// when no parameter value is available.
        /// </summary>
        public string GetPropertyComponent()
        {
            string unit = null;
            if (ComponentComboBox.IsEnabled == false ||
                ComponentComboBox.IsVisible == false)
            {
                return null;
            }
            string _strValue = (ComponentComboBox.SelectedItem as ObjectWrapper).Name;
            if (!string.IsNullOrEmpty(_strValue) && !string.IsNullOrWhiteSpace(_strValue))
                unit = _strValue;
            return unit;
        }

        /// <summary>
        /// Applying the parameter to the tag is delegated to the current behavior; nothing happens
        /// before a property has been selected.
        /// </summary>
        private void ApplyParameter(VALVARIADataTag tag)
        {
            if (ParameterBehavior == null) return;

            ParameterBehavior.ApplyParameter(tag);
        }

        /// <summary>
        /// Determines whether the data is valid
        /// </summary>
        /// <returns></returns>
        private bool ValidateUIData()
        {
            // Reports invalid when no behavior exists yet; otherwise the behavior checks the
            // selected property.
            if (ParameterBehavior == null) return false;

            return ParameterBehavior.ValidateData(Property.SelectedItem as IValvariaProperty);
        }

        /// <summary>
        /// Closes the control from code with the given commit flag, using this control as sender,
        /// unlike the key handler, which passes the key event's sender.
        /// </summary>
        public void Hide(bool isAcceptChange)
        {
            if (HideControl != null)
            {
                HideControl(this, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = isAcceptChange });
            }

            ClearSetting();
        }

        /// <summary>
        /// Clear the user selection
        /// </summary>
        public void ClearSetting()
        {

        }

        #endregion Data Manipulation

        #region Public properties

        /// <summary>
        /// Gets or sets the group name list.
        /// </summary>
        /// <value>
        /// The group name list.
        /// </value>
        public List<ObjectWrapper> GroupNameList
        {
            get { return (List<ObjectWrapper>)GetValue(GroupNameListProperty); }
            set { SetValue(GroupNameListProperty, value); }
        }

        /// <summary>
        /// Set by SortAvailableGroupAndProperty. Its being empty or null is what lets that method
        /// rebuild the groups.
        /// </summary>
        public static readonly DependencyProperty GroupNameListProperty = DependencyProperty.Register("GroupNameList", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public IList<IValvariaProperty> PropertyList
        {
            get { return (IList<IValvariaProperty>)GetValue(PropertyListProperty); }
            set { SetValue(PropertyListProperty, value); }
        }
        public static readonly DependencyProperty PropertyListProperty = DependencyProperty.Register("PropertyList", typeof(IList<IValvariaProperty>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> PropertyUnits
        {
            get { return (List<ObjectWrapper>)GetValue(PropertyUnitsProperty); }
            set { SetValue(PropertyUnitsProperty, value); }
        }
        /// <summary>
        /// Null when the selected property has no units or is unitless. Property_SelectionChanged
        /// then also disables the unit combo.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitsProperty = DependencyProperty.Register("PropertyUnits", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> ParameterUnits
        {
            get { return (List<ObjectWrapper>)GetValue(ParameterUnitsProperty); }
            set { SetValue(ParameterUnitsProperty, value); }
        }
        public static readonly DependencyProperty ParameterUnitsProperty = DependencyProperty.Register("ParameterUnits", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> ParameterUnitWrappers
        {
            get { return (List<ObjectWrapper>)GetValue(ParameterUnitWrappersProperty); }
            set { SetValue(ParameterUnitWrappersProperty, value); }
        }
        public static readonly DependencyProperty ParameterUnitWrappersProperty = DependencyProperty.Register("ParameterUnitWrappers", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> ComponentGroup
        {
            get { return (List<ObjectWrapper>)GetValue(ComponentGroupProperty); }
            set { SetValue(ComponentGroupProperty, value); }
        }
        public static readonly DependencyProperty ComponentGroupProperty = DependencyProperty.Register("ComponentGroup", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public IEnumerable<IValvariaComponent> Components
        {
            get { return (IEnumerable<IValvariaComponent>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }
        public static readonly DependencyProperty ComponentsProperty = DependencyProperty.Register("Components", typeof(IEnumerable<IValvariaComponent>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> ComponentWrappers
        {
            get { return (List<ObjectWrapper>)GetValue(ComponentWrappersProperty); }
            set { SetValue(ComponentWrappersProperty, value); }
        }
        public static readonly DependencyProperty ComponentWrappersProperty = DependencyProperty.Register("ComponentWrappers", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public IValvariaComponentList ComponentList { get; set; }

        public List<ObjectWrapper> Methods
        {
            get { return (List<ObjectWrapper>)GetValue(MethodsProperty); }
            set { SetValue(MethodsProperty, value); }
        }
        public static readonly DependencyProperty MethodsProperty = DependencyProperty.Register("Methods", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public List<ObjectWrapper> CurveTypes
        {
            get { return (List<ObjectWrapper>)GetValue(CurveTypesProperty); }
            set { SetValue(CurveTypesProperty, value); }
        }
        public static readonly DependencyProperty CurveTypesProperty = DependencyProperty.Register("CurveTypes", typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public bool PropertyUnitChanged
        {
            get { return (bool)GetValue(PropertyUnitChangedProperty); }
            set { SetValue(PropertyUnitChangedProperty, value); }
        }
        /// <summary>
        /// Set to true by the property-unit combo's SelectionChanged and cleared after programmatic
        /// unit setup.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitChangedProperty = DependencyProperty.Register("PropertyUnitChanged", typeof(bool), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(false));

        public bool PropertyParameterUnitChanged
        {
            get { return (bool)GetValue(PropertyParameterUnitChangedProperty); }
            set { SetValue(PropertyParameterUnitChangedProperty, value); }
        }

        public static readonly DependencyProperty PropertyParameterUnitChangedProperty = DependencyProperty.Register("PropertyParameterUnitChanged", typeof(bool), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(false));

        public string PropertyString
        {
            get { return (string)GetValue(PropertyStringProperty); }
            set { SetValue(PropertyStringProperty, value); }
        }

        /// <summary>
        /// The encoded selection built by UpdatePropertyString just before ApplyButtonClick or
        /// UpdateButtonClick is raised.
        /// </summary>
        public static readonly DependencyProperty PropertyStringProperty = DependencyProperty.Register("PropertyString", typeof(string), typeof(VALVARIAPropertyParaControl), new UIPropertyMetadata(null));

        public bool UseCurrentCut
        {
            get { return (bool)GetValue(UseCurrentCutProperty); }
            set { SetValue(UseCurrentCutProperty, value); }
        }

        /// <summary>
        /// Defaults to true. While it is true, UpdatePropertyString writes empty cut tokens, and
        /// SetDefaultPropertyPara sets it from whether both cut tokens are empty.
        /// </summary>
        public static readonly DependencyProperty UseCurrentCutProperty = DependencyProperty.Register("UseCurrentCut",
            typeof(bool), typeof(VALVARIAPropertyParaControl), new PropertyMetadata(true, CurrentCutCheckBox_Checked));

        public ObservableCollection<string> TemperatureUnits
        {
            get { return (ObservableCollection<string>)GetValue(TemperatureUnitsProperty); }
            set { SetValue(TemperatureUnitsProperty, value); }
        }
        /// <summary>
        /// The default metadata value is a single collection shared by all instances. The
        /// constructor gives each control its own collection, so Initialize's Clear affects only
        /// this control.
        /// </summary>
        public static readonly DependencyProperty TemperatureUnitsProperty = DependencyProperty.Register(
          "TemperatureUnits",
          typeof(ObservableCollection<string>), typeof(VALVARIAPropertyParaControl),
          new PropertyMetadata(new ObservableCollection<string>()));

        public string SelectedUnit
        {
            get { return (string)GetValue(SelectedUnitProperty); }
            set { SetValue(SelectedUnitProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string. Initialize sets it to the current temperature unit, and
        /// UpdatePropertyString writes it as the last cut token.
        /// </summary>
        public static readonly DependencyProperty SelectedUnitProperty = DependencyProperty.Register(
          "SelectedUnit",
          typeof(string), typeof(VALVARIAPropertyParaControl), new PropertyMetadata(string.Empty));

        public IValvariaCase CurrentCase { get; set; }

        #endregion Public properties

        #region public event handlers

        /// <summary>
        /// On the selection changed. Repopulate the properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Group_SelectionChanged(object sender, EventArgs e)
        {
            // "All" shows the flat sorted list; any other name shows that group's list. Setting
            // SelectedIndex to -1 and then 0 forces a selection change even when index 0 was
            // already selected, so the property handlers run for the new list.
            XamComboEditor groupComedit = sender as XamComboEditor;

            if (groupComedit.SelectedItem == null)
            {
                return;
            }

            string selectionstr = groupComedit.SelectedItem.ToString();

            if (string.IsNullOrEmpty(selectionstr))
            {
                return;
            }

            if (selectionstr.Equals("All"))
            {
                // Get the list of properties
                PropertyList = _SortedAllPropertyList;
                if (PropertyList.Count > 0)
                {
                    Property.SelectedIndex = -1;
                    Property.SelectedIndex = 0;
                }
            }
            else
            {
                IValvariaPropertyGroup group = FindPropGroupByName(selectionstr, AvailableProperties.Keys.ToList());

                if (group != null)
                {
                    // A group found by name always comes from the keys, so this check only guards
                    // against the map changing between the lookup and the read.
                    if (!AvailableProperties.ContainsKey(group))
                    {
                        return;
                    }

                    // Get the list of properties
                    PropertyList = AvailableProperties[group];

                    if (PropertyList.Count > 0)
                    {
                        Property.SelectedIndex = -1;
                        Property.SelectedIndex = 0;
                    }
                }
            }
        }


        /// <summary>
        /// On the selection changed. Repopulate the property units
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Property_SelectionChanged(object sender, EventArgs e)
        {
            // The order matters: the behavior is created first, then it fills the tag, then units
            // are set, and finally the behavior updates which parameter controls are shown.
            XamComboEditor propsel = sender as XamComboEditor;
            IValvariaProperty prop = propsel.SelectedItem as IValvariaProperty;

            VALVARIADataTag tag = DataContext as VALVARIADataTag;

            if (prop != null)
            {
                CreateParameterBehavior(prop);

                //Fill the data into the control.
                FillParameterData(tag, prop, Container);

                // Units are offered only for properties with a unit set whose dimension name is
                // not "Unitless". The default index comes from the property's default unit, else
                // the current case's unit for the dimension, and is -1 if that name is not listed.
                if (prop.Units != null && !string.Equals(prop.UnitDimensionName, "Unitless"))
                {
                    PropertyUnitsComboBox.IsEnabled = true;
                    SetPropertyUnits(prop);

                    if (PropertyUnits.Count() > 0)
                    {
                        int index = -1;

                        if (prop.DefaultUnit != null)
                        {
                            index = PropertyUnits.FindIndex(u => u.Name.Equals(prop.DefaultUnit.Name));
                        }
                        else
                            index = PropertyUnits.FindIndex(u => u.Name.Equals(CurrentCase.CurrentUnits.GetUnitValueForDimension(prop.Units.Name).Name));
                        SetPropertyUnitIndex(index);
                    }
                }
                else
                {
                    PropertyUnits = null;
                    PropertyUnitsComboBox.IsEnabled = false;
                }

                UpdateParameterUI(prop);
            }
            else
            {
                // With no property selected, the parameter box and both unit combos are disabled,
                // and their enabled handlers collapse them.
                ParameterValue.IsEnabled = false;
                PropertyUnits = null;
                PropertyUnitsComboBox.IsEnabled = false;
                ParameterUnits = null;
                ParameterUnitComboBox.IsEnabled = false;
            }

            //to make sure the PropertyParameterControl be updated
            PropertyUnitChanged = false;
            PropertyParameterUnitChanged = false;
        }

        /// <summary>
        /// Create the ParameterBehavior according to the input propterty class and activegroup name
        /// </summary>
        /// <param name="prop"></param>
        private void CreateParameterBehavior(IValvariaProperty prop)
        {
            // Chooses the behavior by exact group name: "GC Properties" or "Distillation" get
            // their own behavior, and anything else, including a null property, gets the basic
            // one. Each behavior keeps a back-reference to this control in UI. A property with a
            // null GroupName makes Equals throw.
            if (prop == null)
            {
                ParameterBehavior = new BasicParameterBehaviorF() { UI = this };
                return;
            }

            if (prop.GroupName.Equals("GC Properties"))
            {
                ParameterBehavior = new GCPropertyBehaviorF() { UI = this };
            }
            else if (prop.GroupName.Equals("Distillation"))
            {
                ParameterBehavior = new DistillationPropertyBehaviorF() { UI = this };
            }
            else
            {
                ParameterBehavior = new BasicParameterBehaviorF() { UI = this };
            }
        }

        /// <summary>
        /// Calls UpdateParameterUI on the current Parameter Behavior
        /// to update UI components based on class type and modes
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private void UpdateParameterUI(IValvariaProperty prop)
        {
            if (ParameterBehavior != null)
            {
                ParameterBehavior.UpdateParameterUI(prop);
            }
        }

        #endregion public events

        #region Handling AdorningCell

        public GridControlCell AdorningCell
        {
            get { return (GridControlCell)GetValue(AdorningCellProperty); }
            set { SetValue(AdorningCellProperty, value); }
        }
        /// <summary>
        /// Changing this property moves the input-blocking handlers from the old cell to the new
        /// one through OnAdorningCellChanged.
        /// </summary>
        public static readonly DependencyProperty AdorningCellProperty =
            DependencyProperty.Register("AdorningCell", typeof(GridControlCell), typeof(VALVARIAPropertyParaControl),
            new UIPropertyMetadata(null, OnAdorningCellChanged));

        /// <summary>
        /// Called when [adorning cell changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAPropertyParaControl ctrl = d as VALVARIAPropertyParaControl;
            if (ctrl == null) return;

            ctrl.OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);
        }

        /// <summary>
        /// Called when [adorning cell changed].
        /// </summary>
        /// <param name="oldcell">The oldcell.</param>
        /// <param name="newcell">The newcell.</param>
        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell)
        {
            // Detaches from the previous cell before attaching to the new one, so only the current
            // cell has its typing blocked.
            if (oldcell != null)
            {
                oldcell.PreviewTextInput -= AdorningCell_PreviewTextInput;
                oldcell.PreviewKeyDown -= AdorningCell_PreviewKeyDown;
            }

            if (newcell != null)
            {
                newcell.PreviewTextInput += AdorningCell_PreviewTextInput;
                newcell.PreviewKeyDown += AdorningCell_PreviewKeyDown;
            }
        }

        #endregion Handling AdorningCell

        #region taginfo implementation
        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="datacontext">The data context.</param>
        public void InitializeControl(object datacontext)
        {
            // Replaces the data tag that Return handling and property selection write into.
            ClearSetting();
            DataContext = datacontext;
        }
        /// <summary>
        /// Gets or sets the property filter.
        /// </summary>
        /// <value>
        /// The property filter.
        /// </value>
        public List<ValvariaPropertyClass> PropertyFilter
        {
            get;
            set;
        }
        public List<ValvariaDisplayContext>  DispContext
        {
             get;
             set;
        }
        /// <summary>
        /// Null until a property has been selected; every delegating method checks for null first.
        /// </summary>
        public BasicParameterBehaviorF ParameterBehavior { get; set; }
        #endregion taginfo implementation

        #region Component wrapper methods
        /// <summary>
        /// Handles the SelectionChanged event of the ComponentGroupComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ComponentGroupComboBox_SelectionChanged(object sender, EventArgs e)
        {
            UpdateComponents();
        }

        private void UpdateComponents()
        {
            // "All" combined with a GC behavior takes the behavior's sorted list for all groups;
            // any other case asks the component list for the selected group. When
            // DisplayPredictableComps is true, only predictable components are wrapped. Display
            // names come from ComponentMap, which Initialize must have created.
            if (ComponentGroupComboBox.SelectedItem != null)
            {
                string selectedItem = ComponentGroupComboBox.SelectedItem.ToString();

                if (selectedItem == "All" && ParameterBehavior is GCPropertyBehaviorF)
                {
                    Components = (ParameterBehavior as GCPropertyBehaviorF).getSortedComponentsForAllGroup(ComponentList);
                    IEnumerable<IValvariaComponent> filteredComps = Components;

                    List<ObjectWrapper> compWrappers = new List<ObjectWrapper>();

                    foreach (IValvariaComponent item in filteredComps)
                    {
                        if (DisplayPredictableComps == false || item.IsPredictable)
                            compWrappers.Add(new ObjectWrapper(item) { Name = item.Name, DisplayName = ComponentMap.GetComponentDisplayNameByName(item.Name) });
                    }

                    ComponentWrappers = compWrappers;
                }
                else
                {
                    Components = ComponentList.ComponentsByGroup(selectedItem);
                    IEnumerable<IValvariaComponent> filteredComps = Components;

                    List<ObjectWrapper> compWrappers = new List<ObjectWrapper>();

                    foreach (IValvariaComponent item in filteredComps)
                    {
                        if (DisplayPredictableComps == false || item.IsPredictable)
                            compWrappers.Add(new ObjectWrapper(item) { Name = item.Name, DisplayName = ComponentMap.GetComponentDisplayNameByName(item.Name) });
                    }

                    ComponentWrappers = compWrappers;
                }

                if (ComponentComboBox.Items.Count > 0)
                {
                    // Resetting to -1 before 0 raises a selection change even when the first
                    // component was already selected.
                    ComponentComboBox.SelectedIndex = -1;
                    ComponentComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ComponentComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ComponentComboBox_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the parameter units for the given property in the object
        /// </summary>
        /// <param name="prop"></param>
        public void SetParameterUnit(IValvariaProperty prop)
        {
            // Wraps each parameter unit value with its name. ParameterUnits of the property must
            // not be null.
            ParameterUnits = new List<ObjectWrapper>();
            foreach (IValvariaUnitValue uvalue in prop.ParameterUnits.Values)
            {
                ParameterUnits.Add(new ObjectWrapper(uvalue) { Name = uvalue.Name });
            }
        }

        /// <summary>
        /// Sets the property parameter units.
        /// </summary>
        /// <param name="curprop">The curprop.</param>
        private void SetPropertyUnits(IValvariaProperty curprop)
        {
            // Wraps each unit value with its name. Callers check that Units is not null before
            // calling.
            PropertyUnits = new List<ObjectWrapper>();
            foreach (IValvariaUnitValue uvalue in curprop.Units.Values)
            {
                PropertyUnits.Add(new ObjectWrapper(uvalue) { Name = uvalue.Name });
            }
        }

        #endregion Component wrapper methods

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            IValvariaProperty g = Property.SelectedItem as IValvariaProperty;

            // Uses the help id mapped to the selected property's name, or a fixed fallback id when
            // there is no selection or no entry. The Help command then targets this control, where
            // the id has been set.
            if (g != null && VALVARIAPropertyHelpIdMap.PropNameAndHelpIdMapDic.ContainsKey(g.Name))
            {
                KeyValuePair<String, String> dicItem = VALVARIAPropertyHelpIdMap.PropNameAndHelpIdMapDic.FirstOrDefault(p => p.Key.Equals(g.Name));
                SetValue(VALVARIAHelpProvider.HelpIdProperty, dicItem.Value);
            }
            else
            {
                this.SetValue(VALVARIAHelpProvider.HelpIdProperty, "169");
            }
            ApplicationCommands.Help.Execute(null, this);
        }

        /// <summary>
        /// Updates the property string.
        /// </summary>
        private void UpdatePropertyString()
        {
            // Builds "Name(unit:value-or-component:paraunit:method-or-curve)" with empty tokens
            // where a getter returns null. A property P with unit u and nothing else gives
            // "P(u:::)". When the cut area is visible, three more tokens are added; with
            // UseCurrentCut true they are empty, giving "P(u::::::)", which SetDefaultPropertyPara
            // reads back as using the current cut.
            string propertyStr = GetPropertyName();
            propertyStr += "(";

            if (GetPropertyUnit() != null)
            {
                propertyStr += GetPropertyUnit();
            }
            propertyStr += ":";
            if (GetPropertyParaValue() != null)
            {
                propertyStr += GetPropertyParaValue();
            }
            else if (GetPropertyComponent() != null)
            {
                propertyStr += GetPropertyComponent();
            }
            propertyStr += ":";
            if (GetPropertyParaUnit() != null)
            {
                propertyStr += GetPropertyParaUnit();
            }
            propertyStr += ":";
            if (GetPropertyMethod() != null)
            {
                propertyStr += GetPropertyMethod();
            }
            else if (GetPropertyCurveType() != null)
            {
                propertyStr += GetPropertyCurveType();
            }
            if (ShowCutDefine == Visibility.Visible)
            {
                propertyStr += ":";
                if (!UseCurrentCut)
                {
                    double ivalue = 0;
                    double.TryParse(IBPValue.ToString(), out ivalue);
                    // An initial value at or below the preset IBP is written as the literal "IBP"
                    // rather than a number.
                    if (ivalue <= VALVARIAPreDefineValue.IBP)
                    {
                        propertyStr += @"IBP";
                    }
                    else
                    {
                        propertyStr += IBPValue.ToString();
                    }
                }

                propertyStr += ":";
                if (!UseCurrentCut)
                {
                    double fvalue = 0;
                    double.TryParse(FBPValue.ToString(), out fvalue);
                    // A final value at or above the preset FBP is written as the literal "FBP".
                    if (fvalue >= VALVARIAPreDefineValue.FBP)
                    {
                        propertyStr += @"FBP";
                    }
                    else
                    {
                        propertyStr += FBPValue.ToString();
                    }
                }
                propertyStr += ":";
                if (!UseCurrentCut)
                {
                    propertyStr += SelectedUnit;
                }
            }

            propertyStr += ")";
            PropertyString = propertyStr;
        }

        /// <summary>
        /// The string is rebuilt before the event is raised, so handlers read a current
        /// PropertyString from the source control.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            UpdatePropertyString();

            RoutedEventArgs newEventArgs = new RoutedEventArgs(VALVARIAPropertyParaControl.ApplyButtonClickEvent, this);

            this.RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler ApplyButtonClick
        {
            add { AddHandler(ApplyButtonClickEvent, value); }
            remove { RemoveHandler(ApplyButtonClickEvent, value); }
        }

        /// <summary>
        /// Bubbles from this control, so containing elements can handle Add without a direct
        /// reference to the control.
        /// </summary>
        public static readonly RoutedEvent ApplyButtonClickEvent = EventManager.RegisterRoutedEvent(
    "ApplyButtonClickEvent",
    RoutingStrategy.Bubble,
    typeof(RoutedEventHandler),
    typeof(VALVARIAPropertyParaControl));

        public event RoutedEventHandler UpdateButtonClick
        {
            add { AddHandler(UpdateButtonClickEvent, value); }
            remove { RemoveHandler(UpdateButtonClickEvent, value); }
        }

        public static readonly RoutedEvent UpdateButtonClickEvent = EventManager.RegisterRoutedEvent(
    "UpdateButtonClickEvent",
    RoutingStrategy.Bubble,
    typeof(RoutedEventHandler),
    typeof(VALVARIAPropertyParaControl));

        /// <summary>
        /// Same as Add, but raises UpdateButtonClick for editing an existing entry.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdatePropertyString();

            RoutedEventArgs newEventArgs = new RoutedEventArgs(VALVARIAPropertyParaControl.UpdateButtonClickEvent, this);

            this.RaiseEvent(newEventArgs);
        }

        #region DisplayPredictableComps
        public bool DisplayPredictableComps
        {
            get { return (bool)GetValue(DisplayPredictableCompsProperty); }
            set { SetValue(DisplayPredictableCompsProperty, value); }
        }

        /// <summary>
        /// Defaults to false, which shows all components. Any change re-runs UpdateComponents to
        /// rebuild the component list.
        /// </summary>
        public static readonly DependencyProperty DisplayPredictableCompsProperty =
            DependencyProperty.Register("DisplayPredictableComps", typeof(bool), typeof(VALVARIAPropertyParaControl),
            new PropertyMetadata(false, OnDisplayPredictableCompsPropertyChanged));

        private static void OnDisplayPredictableCompsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAPropertyParaControl ctrl = d as VALVARIAPropertyParaControl;
            if (d == null) return;

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            ctrl.OnDisplayPredictableCompsChanged(oldValue, newValue);
        }

        private void OnDisplayPredictableCompsChanged(bool oldValue, bool newValue)
        {
            UpdateComponents();
        }

        #endregion DisplayPredictableComps

        public Visibility ShowCutDefine
        {
            get { return (Visibility)GetValue(ShowCutDefineProperty); }
            set { SetValue(ShowCutDefineProperty, value); }
        }

        /// <summary>
        /// Collapsed by default. Only when it is Visible does UpdatePropertyString append the three
        /// cut tokens.
        /// </summary>
        public static readonly DependencyProperty ShowCutDefineProperty =
            DependencyProperty.Register("ShowCutDefine", typeof(Visibility), typeof(VALVARIAPropertyParaControl),
            new PropertyMetadata(Visibility.Collapsed));

        private void CurrentCutCheckBox_Checked(bool? oldvalue, bool? newvalue)
        {
        }

        private static void CurrentCutCheckBox_Checked(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAPropertyParaControl).CurrentCutCheckBox_Checked(args.OldValue as bool?, args.NewValue as bool?);
        }

        public double IBPValue
        {
            get { return (double)GetValue(IBPValueProperty); }
            set { SetValue(IBPValueProperty, value); }
        }

        /// <summary>
        /// Starts at the preset IBP, which UpdatePropertyString writes as "IBP".
        /// </summary>
        public static readonly DependencyProperty IBPValueProperty =
            DependencyProperty.Register("IBPValue", typeof(double), typeof(VALVARIAPropertyParaControl),
            new PropertyMetadata(VALVARIAPreDefineValue.IBP));

        public double FBPValue
        {
            get { return (double)GetValue(FBPValueProperty); }
            set { SetValue(FBPValueProperty, value); }
        }

        /// <summary>
        /// Starts at the preset FBP, which UpdatePropertyString writes as "FBP".
        /// </summary>
        public static readonly DependencyProperty FBPValueProperty =
            DependencyProperty.Register("FBPValue", typeof(double), typeof(VALVARIAPropertyParaControl),
            new PropertyMetadata(VALVARIAPreDefineValue.FBP));
    }
}
