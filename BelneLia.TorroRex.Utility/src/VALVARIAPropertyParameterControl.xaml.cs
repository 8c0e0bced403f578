/*
 * Drives an editor shown over a grid cell, where the user picks a property group, a property, its
 * units and a parameter value, then commits or discards the edit. The host fills
 * AvailableProperties and sets a data tag as DataContext, for example through InitializeControl.
 * The data-context handler then sorts the groups, restores the tag's saved selection and hands the
 * tag to a behavior object chosen by the property's group. Combo selection handlers keep the
 * property list, the unit lists and the enabled state in step, and the same behavior validates and
 * applies the edit. Each close path raises HideControl and then calls ClearSetting, which resets
 * the UI and removes from the group lists any property added there for the current tag.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIAPropertyParameterControl.xaml
    /// </summary>
    public partial class VALVARIAPropertyParameterControl : UserControl, IValvariaCompositeControl
    {
        #region Fields
        /// <summary>
        /// Flat list behind the "All" group: every property from every group, sorted by name.
        /// InitializeSortedAllPropertyLst builds it lazily and only while it is empty, so
        /// EmptyPropertyList must be called before a rebuild. The data-context handler may also
        /// append a tag's property to it.
        /// </summary>
        private List<IValvariaProperty> _SortedAllPropertyList = new List<IValvariaProperty>();
        #endregion Fields

        #region Public Fields
        /// <summary>
        /// Group-to-properties map that the host fills before a data context arrives.
        /// SortAvailableGroupAndProperty rebuilds it with the same group keys but fresh,
        /// name-sorted lists, so a list reference taken before that call no longer belongs to the
        /// map.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> AvailableProperties = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
        #endregion Public Fields
        #region Constructors
        #endregion Constructors
        #region Public Methods
        /// <summary>
        /// Properties that the data-context handler inserted into a group list or the "All" list
        /// because the tag's property instance was missing there. ClearSetting removes them again
        /// from the group lists in AvailableProperties whose name matches the property's GroupName,
        /// then empties this list.
        /// </summary>
        private List<IValvariaProperty> IsolatedProperty = new List<IValvariaProperty>();
        #endregion Public Methods
        #region Fields
        #region Dependency Properties.

        /// <summary>
        /// Display names for the group combo, with "All" first. The default list is a single
        /// instance kept in the property metadata. SortAvailableGroupAndProperty assigns a new list
        /// instead of filling that one, and it builds the names only when this list is null or
        /// empty, so they are computed once unless the list is reset.
        /// </summary>
        public static readonly DependencyProperty GroupNameListProperty = DependencyProperty.Register("GroupNameList",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(new List<ObjectWrapper>()));

        /// <summary>
        /// Items of the property combo: either _SortedAllPropertyList or one of the lists in
        /// AvailableProperties. The list is assigned by reference, not copied, so adding to the
        /// shown list also changes the map entry or the flat list.
        /// </summary>
        public static readonly DependencyProperty PropertyListProperty = DependencyProperty.Register("PropertyList",
            typeof(IList<IValvariaProperty>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));
        /// <summary>
        /// Wrappers for the selected property's units. SetPropertyUnits rebuilds it on each
        /// property change, and it is set to null for unitless properties. Index lookups compare
        /// wrapper names with unit names.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitsProperty = DependencyProperty.Register("PropertyUnits",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Filled by SetParameterUnit from a property's parameter units. Property_SelectionChanged
        /// sets it to null when no property is selected.
        /// </summary>
        public static readonly DependencyProperty ParameterUnitsProperty = DependencyProperty.Register("ParameterUnits",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ParameterUnitWrappersProperty = DependencyProperty.Register("ParameterUnitWrappers",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ComponentGroupProperty = DependencyProperty.Register("ComponentGroup",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Components of the chosen component group. ComponentGroupComboBox_SelectionChanged
        /// replaces it and derives ComponentWrappers from it.
        /// </summary>
        public static readonly DependencyProperty ComponentsProperty = DependencyProperty.Register("Components",
            typeof(IEnumerable<IValvariaComponent>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ComponentWrappersProperty = DependencyProperty.Register("ComponentWrappers",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty MethodsProperty = DependencyProperty.Register("Methods",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty CurveTypesProperty = DependencyProperty.Register("CurveTypes",
            typeof(List<ObjectWrapper>), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Set to true by every selection change of the property-unit combo. ClearSetting, a
        /// property change and the end of data-context loading reset it to false, so it is false
        /// right after those resets and turns true on the next unit pick.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitChangedProperty = DependencyProperty.Register("PropertyUnitChanged",
            typeof(bool), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Same pattern as PropertyUnitChanged, driven by the parameter-unit combo.
        /// </summary>
        public static readonly DependencyProperty PropertyParameterUnitChangedProperty = DependencyProperty.Register("PropertyParameterUnitChanged",
            typeof(bool), typeof(VALVARIAPropertyParameterControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Grid cell the control is shown over. Its change callback moves the key and text-input
        /// blockers from the old cell to the new one, and the value is passed back in every
        /// HideControl event.
        /// </summary>
        public static readonly DependencyProperty AdorningCellProperty = DependencyProperty.Register("AdorningCell", typeof(GridControlCell),
            typeof(VALVARIAPropertyParameterControl), new UIPropertyMetadata(null, OnAdorningCellChanged));
        #endregion Dependency Properties.
        #endregion Fields
        #region Properties
        /// <summary>
        /// When true, ApplyButton_Click applies an edit even if the selected property differs from
        /// the property name already stored in the parameter. When false, such a change is refused
        /// with a message.
        /// </summary>
        public bool IsAllowChangeProperty { get; set; }

        /// <summary>
        /// The method is used to filter unnecessary property in the combobox.
        /// </summary>
        /// <param name="inputprops">The value will contain all property.</param>
        /// <returns>Return the qualified properties.</returns>
        private List<IValvariaProperty> FilterProperties(IList<IValvariaProperty> inputprops)
        {
            // A property passes only if its class is in PropertyFilter and its display context is
            // in DispContext. With the constructor defaults PropertyFilter is empty, so nothing
            // passes until the host fills it. Input order is kept, and an empty input gives an
            // empty list.
            List<IValvariaProperty> filterdpros = new List<IValvariaProperty>();
            foreach (IValvariaProperty prop in inputprops)
            {
                if (PropertyFilter.Contains(prop.PropertyClass) && DispContext.Contains(prop.DisplayContext))
                {
                    filterdpros.Add(prop);
                }
            }
            return filterdpros;
        }
        #region Events
        /// <summary>
        /// Raised on every close path with the adorning cell and whether the edit should be
        /// committed. Handlers run before ClearSetting, so they can still read DataContext and the
        /// current selections.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;
        #endregion Events
        #region Event Handlers
        /// <summary>
        /// Closes without committing: the event carries isCommitChange false and nothing is applied
        /// to the data tag.
        /// </summary>
        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            if (HideControl != null)
            {
                HideControl(sender, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = false
                });
            }
            ClearSetting();
        }
        #endregion Event Handlers
        #region Public Methods
        /// <summary>
        /// Looks the element up in the XAML namescope by name. The cast and member access assume
        /// the name exists and refers to a FrameworkElement; otherwise the call throws.
        /// </summary>
        public void EnableElement(bool isEnable, string name)
        {
            ((FrameworkElement)this.FindName(name)).IsEnabled = isEnable;
        }
        #region Event Handlers
        /// <summary>
        /// Validation runs first, and a failure leaves the control open. With no property selected
        /// the method also returns and stays open. A mismatched property name shows a message and
        /// skips ApplyParameter. Every other path, including a missing tag or parameter, ends by
        /// raising HideControl with commit true and clearing.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIADataTag datatag = this.DataContext as VALVARIADataTag;

            if (datatag != null)
            {
                VALVARIAPropertyParameter param = datatag.PropertyParameter;

                if (param != null)
                {
                    if (!ValidateUIData())
                    {
                        return;
                    }
                    // Example: stored name "A", selected "B" and IsAllowChangeProperty false give
                    // the message branch. Selecting "A", or having an empty stored name, applies
                    // the edit.
                    if (this.Property.SelectedItem is IValvariaProperty && (String.IsNullOrEmpty(param.PropertyName) || param.PropertyName.Equals((this.Property.SelectedItem as IValvariaProperty).Name) || IsAllowChangeProperty))
                    {
                        ApplyParameter(datatag);
                    }
                    else
                    {
                        if (this.Property.SelectedItem is IValvariaProperty)
                        {
                            MessageBox.Show(VALVARIAShellResource.Message_PropertyTypeCannotChange, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
            if (HideControl != null)
            {
                HideControl(sender, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = true
                });
            }
            ClearSetting();
        }

        /// <summary>
        /// Delegates to the group-specific behavior chosen in CreateParameterBehavior. With no
        /// behavior yet, the edit is dropped without notice.
        /// </summary>
        private void ApplyParameter(VALVARIADataTag tag)
        {
            if (ParameterBehavior == null)
            {
                return;
            }
            ParameterBehavior.ApplyParameter(tag);
        }

        /// <summary>
        /// Returns false when no behavior exists, so both apply paths stay open instead of closing
        /// unvalidated. Otherwise the behavior checks the UI against the selected property, which
        /// may be null.
        /// </summary>
        private bool ValidateUIData()
        {
            if (ParameterBehavior == null)
            {
                return false;
            }
            return ParameterBehavior.ValidateData(this.Property.SelectedItem as IValvariaProperty);
        }

        /// <summary>
        /// Lets the host close the control from code. Unlike the keyboard and button paths, the
        /// event sender is the control itself and no validation or apply step runs.
        /// </summary>
        public void Hide(bool isAcceptChange)
        {
            if (HideControl != null)
            {
                HideControl(this, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = isAcceptChange
                });
            }
            ClearSetting();
        }

        /// <summary>
        /// Returns the control to its idle state. The group and property combos are enabled and
        /// unselected; the unit combos and value box are disabled, which hides them through the
        /// IsEnabledChanged handlers; the optional panels are collapsed. Setting DataContext to
        /// null raises the data-context handler, which only resets the two unit flags; no change
        /// event fires if the context was already null.
        /// </summary>
        public void ClearSetting()
        {
            this.Group.IsEnabled = true;
            this.Property.IsEnabled = true;
            this.Group.SelectedIndex = -1;
            // Clearing the property selection can run Property_SelectionChanged with no item,
            // which installs a basic behavior and disables the value and unit inputs.
            this.Property.SelectedIndex = -1;
            PropertyList = null;
            this.PropertyUnitsComboBox.SelectedIndex = -1;
            PropertyUnits = null;
            this.ParameterUnitComboBox.SelectedIndex = -1;
            this.ParameterValue.Clear();
            this.ParameterUnitComboBox.IsEnabled = false;
            this.PropertyUnitsComboBox.IsEnabled = false;
            this.ParameterValue.IsEnabled = false;
            this.DataContext = null;
            PropertyParameterUnitChanged = false;
            PropertyUnitChanged = false;
            CompGroupPanel.Visibility = Visibility.Collapsed;
            CompNamePanel.Visibility = Visibility.Collapsed;
            CurveTypePanel.Visibility = Visibility.Collapsed;
            MethodPanel.Visibility = Visibility.Collapsed;
            // Undoes the insertions made by the data-context handler, so a property borrowed for
            // one tag does not stay in the group lists for the next. Matching is by group name:
            // the property is removed from each group whose name equals its GroupName.
            if (IsolatedProperty.Count() > 0)
            {
                foreach (var prop in IsolatedProperty)
                {

                    foreach (var key in AvailableProperties.Keys)
                    {
                        if (key.Name.Equals(prop.GroupName))
                        {
                            AvailableProperties[key].Remove(prop);
                        }
                    }
                }
                IsolatedProperty.Clear();
            }
        }

        #endregion Event Handlers
        #region Properties
        public List<ObjectWrapper> GroupNameList
        {
            get { return (List<ObjectWrapper>)GetValue(GroupNameListProperty); }
            set { SetValue(GroupNameListProperty, value); }
        }

        public IList<IValvariaProperty> PropertyList
        {
            get { return (IList<IValvariaProperty>)GetValue(PropertyListProperty); }
            set { SetValue(PropertyListProperty, value); }
        }

        public List<ObjectWrapper> PropertyUnits
        {
            get { return (List<ObjectWrapper>)GetValue(PropertyUnitsProperty); }
            set { SetValue(PropertyUnitsProperty, value); }
        }

        public List<ObjectWrapper> ParameterUnits
        {
            get { return (List<ObjectWrapper>)GetValue(ParameterUnitsProperty); }
            set { SetValue(ParameterUnitsProperty, value); }
        }

        public List<ObjectWrapper> ParameterUnitWrappers
        {
            get { return (List<ObjectWrapper>)GetValue(ParameterUnitWrappersProperty); }
            set { SetValue(ParameterUnitWrappersProperty, value); }
        }

        public List<ObjectWrapper> ComponentGroup
        {
            get { return (List<ObjectWrapper>)GetValue(ComponentGroupProperty); }
            set { SetValue(ComponentGroupProperty, value); }
        }

        public IEnumerable<IValvariaComponent> Components
        {
            get { return (IEnumerable<IValvariaComponent>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }

        public List<ObjectWrapper> ComponentWrappers
        {
            get { return (List<ObjectWrapper>)GetValue(ComponentWrappersProperty); }
            set { SetValue(ComponentWrappersProperty, value); }
        }

        /// <summary>
        /// Source of components by group. ComponentGroupComboBox_SelectionChanged needs it to be
        /// set.
        /// </summary>
        public IValvariaComponentList ComponentList { get; set; }

        /// <summary>
        /// Supplies component display names for the component combo and is passed to the behavior
        /// when parameter data is filled.
        /// </summary>
        public VALVARIAComponentMap ComponentMap { get; set; }

        public List<ObjectWrapper> Methods
        {
            get { return (List<ObjectWrapper>)GetValue(MethodsProperty); }
            set { SetValue(MethodsProperty, value); }
        }

        public List<ObjectWrapper> CurveTypes
        {
            get { return (List<ObjectWrapper>)GetValue(CurveTypesProperty); }
            set { SetValue(CurveTypesProperty, value); }
        }

        public bool PropertyUnitChanged
        {
            get { return (bool)GetValue(PropertyUnitChangedProperty); }
            set { SetValue(PropertyUnitChangedProperty, value); }
        }

        public bool PropertyParameterUnitChanged
        {
            get { return (bool)GetValue(PropertyParameterUnitChangedProperty); }
            set { SetValue(PropertyParameterUnitChangedProperty, value); }
        }

        /// <summary>
        /// Optional case whose current units give a fallback unit per dimension when a property has
        /// no default unit. Null skips that fallback.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        #endregion Properties
        #region Methods
        /// <summary>
        /// Switches PropertyList to the chosen group by its displayed name and preselects the first
        /// property, so that Property_SelectionChanged rebuilds units and the behavior for it.
        /// "All" uses the flat sorted list. A name that matches no group leaves PropertyList
        /// unchanged.
        /// </summary>
        private void Group_SelectionChanged(object sender, EventArgs e)
        {
            var combobox = sender as Infragistics.Controls.Editors.XamComboEditor;
            if (combobox.SelectedItem == null)
            {
                return;
            }
            string groupname = combobox.SelectedItem.ToString();
            if (string.IsNullOrEmpty(groupname))
            {
                return;
            }
            if (groupname.Equals("All"))
            {
                PropertyList = _SortedAllPropertyList;
                if (PropertyList.Count > 0)
                {
                    Property.SelectedIndex = 0;
                }
            }
            else
            {
                IValvariaPropertyGroup grp = FindPropGroupByName(groupname, AvailableProperties.Keys.ToList());
                if (grp != null)
                {
                    if (!AvailableProperties.ContainsKey(grp))
                    {
                        return;
                    }

                    PropertyList = AvailableProperties[grp];
                    if (PropertyList.Count > 0)
                    {
                        Property.SelectedIndex = 0;
                    }
                }
            }
            GenericComboBox_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Installs a matching behavior first, because UpdateParameterUI delegates to it. It then
        /// fills the property-unit combo unless the property is unitless, and lets the behavior set
        /// up the parameter inputs. A null selection disables the unit and value inputs instead.
        /// The unit flags are cleared afterwards, because a new property is not a user unit change.
        /// </summary>
        private void Property_SelectionChanged(object sender, EventArgs e)
        {
            Infragistics.Controls.Editors.XamComboEditor combobox = sender as Infragistics.Controls.Editors.XamComboEditor;
            IValvariaProperty prop = combobox.SelectedItem as IValvariaProperty;

            CreateParameterBehavior(prop);
            if (prop != null)
            {
                // Units are offered only when the property has a unit set and its dimension is not
                // "Unitless". Otherwise the unit list is dropped and the combo is disabled, which
                // hides it.
                if (prop.Units != null && !(prop.UnitDimensionName.Equals("Unitless")))
                {
                    PropertyUnitsComboBox.IsEnabled = true;
                    SetPropertyUnits(prop);
                    if (PropertyUnits.Count() > 0)
                    {
                        //find correct index by df defaultunit or current case unit
                        int reindex = -1;
                        // Example: with no default unit and a case unit named "K" at position 2 in
                        // PropertyUnits, the index is 2. No match anywhere gives -1, which clears
                        // the combo selection.
                        if (prop.DefaultUnit != null)
                        {
                            reindex = PropertyUnits.FindIndex(u => u.Name.Equals(prop.DefaultUnit.Name));
                        }
                        else if (this.CurrentCase != null)
                        {
                            var caseunit = this.CurrentCase.CurrentUnits.GetUnitValueForDimension(prop.Units.Name);
                            reindex = caseunit == null ? -1 : PropertyUnits.FindIndex(u => u.Name.Equals(caseunit.Name));
                        }
                        SetPropertyUnitIndex(reindex);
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
                ParameterValue.IsEnabled = false;
                PropertyUnitsComboBox.IsEnabled = false;
                ParameterUnits = null;
                ParameterUnitComboBox.IsEnabled = false;
            }

            PropertyUnitChanged = false;
            PropertyParameterUnitChanged = false;

            // Keeps the help topic in step with the selected property, so the help command opens
            // the matching page.
            SetHelpId();
        }

        /// <summary>
        /// Shows the property's own group list and selects the property in it. If the property is
        /// not in that list, IndexOf gives -1 and the selection is cleared. A GroupName that
        /// matches no group leaves everything unchanged.
        /// </summary>
        private void Select(IValvariaProperty prop)
        {
            IValvariaPropertyGroup grp = FindPropGroupByName(prop.GroupName, AvailableProperties.Keys.ToList());
            if (grp != null)
            {
                if (!AvailableProperties.ContainsKey(grp))
                {
                    return;
                }
                PropertyList = AvailableProperties[grp];
                int index = PropertyList.IndexOf(prop);
                Property.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Chooses the strategy object by exact, case-sensitive match on the property's group name.
        /// Two names pick specialised behaviors; every other name, and a null property, gets the
        /// basic one. A new instance is made on each call and given this control as UI, so nothing
        /// carries over between properties.
        /// </summary>
        private void CreateParameterBehavior(IValvariaProperty prop)
        {
            if (prop == null)
            {
                this.ParameterBehavior = new BasicParameterBehavior() { UI = this };
                return;
            }
            if (string.Equals(prop.GroupName, "GC Properties"))
            {
                this.ParameterBehavior = new GCPropertyBehavior() { UI = this };
            }
            else if (string.Equals(prop.GroupName, "Distillation"))
            {
                ParameterBehavior = new DistillationPropertyBehavior() { UI = this };
            }
            else
            {
                ParameterBehavior = new BasicParameterBehavior() { UI = this };
            }
        }

        /// <summary>
        /// Delegates to the current behavior. With no behavior, the parameter inputs stay as they
        /// are.
        /// </summary>
        private void UpdateParameterUI(IValvariaProperty prop)
        {
            if (ParameterBehavior == null)
            {
                return;
            }
            ParameterBehavior.UpdateParameterUI(prop);
        }
        #endregion Methods
        #endregion Event Handlers
        #region Dependency Properties
        public GridControlCell AdorningCell
        {
            get { return (GridControlCell)GetValue(AdorningCellProperty); }
            set { SetValue(AdorningCellProperty, value); }
        }

        /// <summary>
        /// Forwards the dependency-property change to the instance method with both the old and the
        /// new cell, either of which may be null.
        /// </summary>
        private static void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAPropertyParameterControl).OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);
        }

        /// <summary>
        /// Moves the input blockers so that only the cell currently adorned has them. The old cell
        /// is detached first; without that, a cell left behind would keep swallowing typed text.
        /// </summary>
        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell)
        {
            if (oldcell != null)
            {
                oldcell.PreviewTextInput -= new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                oldcell.PreviewKeyDown -= new KeyEventHandler(AdorningCell_PreviewKeyDown);
            }
            if (newcell != null)
            {
                newcell.PreviewTextInput += new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                newcell.PreviewKeyDown += new KeyEventHandler(AdorningCell_PreviewKeyDown);
            }
        }

        /// <summary>
        /// Clearing first resets the combos and lists. It also makes the data-context handler run
        /// for the new context even when that is the same object as before, because ClearSetting
        /// set DataContext to null in between.
        /// </summary>
        public void InitializeControl(object datacontext)
        {
            ClearSetting();
            this.DataContext = datacontext;
        }
        #endregion Dependency Properties
        #region Construct
        /// <summary>
        /// InitializeComponent must run first because it creates the named controls used below.
        /// PropertyFilter starts empty, DispContext allows only the planning context, and
        /// CurveTypes gets three localized names.
        /// </summary>
        public VALVARIAPropertyParameterControl()
        {
            InitializeComponent();


            this.PropertyFilter = new List<ValvariaPropertyClass>();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(VALVARIAPropertyParameterControl_DataContextChanged);
            this.PreviewKeyDown += new KeyEventHandler(VALVARIAPropertyParameterControl_PreviewKeyDown);
            this.Unloaded += new RoutedEventHandler(VALVARIAPropertyParameterControl_Unloaded);
            this.Loaded += new RoutedEventHandler(VALVARIAPropertyParameterControl_Loaded);
            // Ties the visibility of the value row and the two unit combos to their enabled state.
            // Hidden, unlike Collapsed, keeps their layout space.
            this.ParameterValue.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ParameterValue_IsEnabledChanged);
            this.PropertyUnitsComboBox.IsEnabledChanged += new DependencyPropertyChangedEventHandler(PropertyUnitComboBox_IsEnabledChanged);
            this.ParameterUnitComboBox.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ParameterUnitComboBox_IsEnabledChanged);
            PropertyUnitsComboBox.SelectionChanged += PropertyUnitComboBox_SelectionChanged;
            ParameterUnitComboBox.SelectionChanged += ParameterUnitComboBox_SelectionChanged;
            DispContext = new List<ValvariaDisplayContext>() { ValvariaDisplayContext.Planning };
            CurveTypes = new List<ObjectWrapper>()
            {
                new ObjectWrapper(VALVARIABasicScreensResource.TextTBP),
                new ObjectWrapper(VALVARIABasicScreensResource.TextD86),
                new ObjectWrapper(VALVARIABasicScreensResource.TextD2887)
            };
        }

        /// <summary>
        /// Marks that the parameter unit was picked since the last reset, then reselects the combo
        /// text.
        /// </summary>
        private void ParameterUnitComboBox_SelectionChanged(object sender, Infragistics.Controls.Editors.SelectionChangedEventArgs e)
        {
            PropertyParameterUnitChanged = true;
            GenericComboBox_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Marks that the property unit was picked since the last reset, then reselects the combo
        /// text.
        /// </summary>
        private void PropertyUnitComboBox_SelectionChanged(object sender, Infragistics.Controls.Editors.SelectionChangedEventArgs e)
        {
            PropertyUnitChanged = true;
            GenericComboBox_SelectionChanged(sender, e);
        }

        void ParameterUnitComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                ParameterUnitComboBox.Visibility = Visibility.Visible;
            }
            else
            {
                ParameterUnitComboBox.Visibility = Visibility.Hidden;
            }
        }
        void PropertyUnitComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                PropertyUnitsComboBox.Visibility = Visibility.Visible;
            }
            else
            {
                PropertyUnitsComboBox.Visibility = Visibility.Hidden;
            }
        }

        void ParameterValue_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                ParameterRow.Visibility = Visibility.Visible;
            }
            else
            {
                ParameterRow.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Reattaches the cell blockers, which Unloaded removed, when the control is loaded again.
        /// Removing before adding keeps exactly one subscription, since removing a handler that is
        /// not attached does nothing. Focus is set through the dispatcher, so it happens after the
        /// Loaded handler returns, making this control the focused element of the cell's focus
        /// scope.
        /// </summary>
        void VALVARIAPropertyParameterControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (AdorningCell != null)
            {
                AdorningCell.PreviewTextInput -= new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                AdorningCell.PreviewKeyDown -= new KeyEventHandler(AdorningCell_PreviewKeyDown);
                AdorningCell.PreviewTextInput += new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                AdorningCell.PreviewKeyDown += new KeyEventHandler(AdorningCell_PreviewKeyDown);


                Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   FocusManager.SetFocusedElement(AdorningCell, this);
               }),
               System.Windows.Threading.DispatcherPriority.Normal, null);
            }
        }

        /// <summary>
        /// While the editor is shown, Delete, Backspace and Space aimed at the cell are marked
        /// handled in the preview phase, so the cell never receives them. Other keys, such as
        /// Escape and Enter, pass through.
        /// </summary>
        void AdorningCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// All text input aimed at the cell is swallowed, so typed characters never reach it.
        /// </summary>
        void AdorningCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Detaches the blockers so that an unloaded control no longer affects the cell. Loaded
        /// attaches them again.
        /// </summary>
        void VALVARIAPropertyParameterControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AdorningCell != null)
            {
                AdorningCell.PreviewTextInput -= new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                AdorningCell.PreviewKeyDown -= new KeyEventHandler(AdorningCell_PreviewKeyDown);
            }
        }


        /// <summary>
        /// Handles Escape and Enter for the whole control in the preview phase. Keys that start in
        /// a combo's text box or toggle button are left to those elements. Escape closes without
        /// committing. Enter validates and, when the tag has a parameter, applies it and closes
        /// with commit true. Unlike ApplyButton_Click, it does not check whether the property name
        /// changed.
        /// </summary>
        void VALVARIAPropertyParameterControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is Infragistics.Controls.Editors.Primitives.SpecializedTextBox ||
                e.OriginalSource is System.Windows.Controls.Primitives.ToggleButton)
            {
                return;
            }
            if (e.Key == Key.Escape)
            {
                if (HideControl != null)
                {
                    HideControl(sender, new VALVARIAHideControlEventArgs()
                    {
                        AdorningCell = this.AdorningCell,
                        isCommitChange = false
                    });
                }
                // Marking the key handled stops it from being routed further, both to the focused
                // child and to the bubbling KeyDown.
                e.Handled = true;
                ClearSetting();
            }
            else
            {
                if ((e.Key == Key.Return || e.Key == Key.Return))
                {
                    // Enter on the three dialog buttons is left to the button itself, so its click
                    // handler runs instead of this path.
                    if (e.OriginalSource is Button)
                    {
                        Button b = e.OriginalSource as Button;
                        if (b.Name.Equals("HelpButton") || b.Name.Equals("ApplyButton") || b.Name.Equals("HideButton"))
                        {
                            return;
                        }
                    }
                    VALVARIADataTag tag = this.DataContext as VALVARIADataTag;
                    if (tag != null)
                    {
                        // A failed validation keeps the control open and leaves the key unhandled.
                        if (!ValidateUIData())
                        {
                            return;
                        }
                        if (tag.PropertyParameter != null)
                        {
                            ApplyParameter(tag);
                        }
                    }
                    // A data context that is not a data tag still closes with commit true, without
                    // applying anything.
                    if (HideControl != null)
                    {
                        HideControl(sender, new VALVARIAHideControlEventArgs()
                        {
                            AdorningCell = this.AdorningCell,
                            isCommitChange = true
                        });
                    }
                    e.Handled = true;
                    ClearSetting();
                }
            }
        }

        /// <summary>
        /// Forces the "All" list to be rebuilt from AvailableProperties on the next sort. Call it
        /// after the map's contents change, because the list is only built while it is empty.
        /// </summary>
        public void EmptyPropertyList()
        {
            _SortedAllPropertyList.Clear();
        }

        /// <summary>
        /// Reorders AvailableProperties by group name and each group's properties by name. The
        /// lists are first copied into a temporary map, because the real map is cleared and
        /// refilled. The refilled values are new List instances, which lets the data-context
        /// handler cast them to List. Example: groups "b" and "a" become "a", "b", and an empty
        /// GroupNameList becomes "All", "a", "b".
        /// </summary>
        private void SortAvailableGroupAndProperty()
        {
            // The flat list is built from the host's original lists, before the map is rebuilt.
            if (_SortedAllPropertyList.Count == 0)
            {
                InitializeSortedAllPropertyLst();
            }
            var unsortedGroups = new List<string>();
            foreach (var key in AvailableProperties.Keys)
            {
                unsortedGroups.Add(key.Name);
            }
            unsortedGroups.Sort();
            var temporaryAvailableProp = new Dictionary<IValvariaPropertyGroup, List<IValvariaProperty>>();
            foreach (var k in AvailableProperties.Keys)
            {
                var proplist = new List<IValvariaProperty>();
                foreach (var prop in AvailableProperties[k])
                {
                    proplist.Add(prop);
                }
                temporaryAvailableProp.Add(k, proplist);
            }
            AvailableProperties.Clear();

            foreach (var name in unsortedGroups)
            {
                IValvariaPropertyGroup key = FindPropGroupByName(name, temporaryAvailableProp.Keys.ToList());
                if (key != null)
                {
                    AvailableProperties.Add(key, GetSortedPropertyList(name, temporaryAvailableProp));
                }
            }
            // Group names are built only once: an existing non-empty GroupNameList is kept even if
            // the groups have changed since.
            if (GroupNameList != null && GroupNameList.Count > 0)
            {
                return;
            }
            // "All" is inserted first so that it is index 0 in the group combo.
            unsortedGroups.Insert(0, "All");
            GroupNameList = new List<ObjectWrapper>();
            foreach (var name in unsortedGroups)
            {
                GroupNameList.Add(new ObjectWrapper(name));
            }
        }

        /// <summary>
        /// Sorts by name through a name-to-property map and appends to the list, which callers
        /// leave empty beforehand. A name found in several groups keeps the first property object
        /// seen, yet the name is listed once per occurrence. Example: "Density" in two groups
        /// appears twice, both times as the first group's object.
        /// </summary>
        private void InitializeSortedAllPropertyLst()
        {
            var unsortedProp = new List<string>();
            var propDic = new Dictionary<string, IValvariaProperty>();
            foreach (var key in AvailableProperties.Keys)
            {
                foreach (var prop in AvailableProperties[key])
                {
                    unsortedProp.Add(prop.Name);
                    if (!propDic.ContainsKey(prop.Name))
                    {
                        propDic.Add(prop.Name, prop);
                    }
                }
            }
            unsortedProp.Sort();
            foreach (var name in unsortedProp)
            {
                _SortedAllPropertyList.Add(propDic[name]);
            }
        }

        /// <summary>
        /// Same name sort as InitializeSortedAllPropertyLst, for one group of the temporary map.
        /// Returns null when no group has that name. A name repeated inside the group repeats the
        /// first object.
        /// </summary>
        private List<IValvariaProperty> GetSortedPropertyList(string groupName, Dictionary<IValvariaPropertyGroup, List<IValvariaProperty>> availablePropDic)
        {
            var tobeSortedPropertyNameLst = new List<string>();
            var proDic = new Dictionary<string, IValvariaProperty>();
            IValvariaPropertyGroup key = FindPropGroupByName(groupName, availablePropDic.Keys.ToList());

            if (key == null || !availablePropDic.ContainsKey(key))
            {
                return null;
            }
            foreach (var prop in availablePropDic[key])
            {
                tobeSortedPropertyNameLst.Add(prop.Name);
                if (!proDic.ContainsKey(prop.Name))
                {
                    proDic.Add(prop.Name, prop);
                }
            }
            tobeSortedPropertyNameLst.Sort();
            var sortedTempLst = new List<IValvariaProperty>();
            foreach (var name in tobeSortedPropertyNameLst)
            {
                sortedTempLst.Add(proDic[name]);
            }
            return sortedTempLst;
        }


        /// <summary>
        /// Get current properpy group according to group name
        /// </summary>
        /// <returns></returns>
        public IValvariaPropertyGroup GetPropertyGroup()
        {
            // Returns null when nothing is selected or no groups are loaded. With "All" selected
            // it also returns null, unless a group is really named "All".
            if (this.Group.SelectedItem == null || string.IsNullOrEmpty(this.Group.SelectedItem.ToString()))
            {
                return null;
            }
            if (AvailableProperties.Count <= 0)
            {
                return null;
            }
            return FindPropGroupByName(this.Group.SelectedItem.ToString(), AvailableProperties.Keys.ToList());
        }


        /// <summary>
        /// Find IValvariaPropertyGroup by group name
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="availableGroupLst"></param>
        /// <returns></returns>
        private IValvariaPropertyGroup FindPropGroupByName(string groupName, List<IValvariaPropertyGroup> availableGroupLst)
        {
            // Linear search using ordinal, case-sensitive string equality. The first group with
            // the name wins, and null means no match.
            foreach (var group in availableGroupLst)
            {
                if (group.Name == groupName)
                {
                    return group;
                }
            }
            return null;
        }
        /// <summary>
        /// Restores the UI for a new data tag in this order: sort the groups, select the tag's
        /// group or "All", add the tag's property to the list if it is missing, select the
        /// property, set units, then build the behavior and let it fill the inputs. A context that
        /// is not a tag, a tag without a parameter, or an empty property map leaves the cleared
        /// state alone. The unit flags are reset last, so restored selections do not count as user
        /// changes.
        /// </summary>
        void VALVARIAPropertyParameterControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                PropertyUnitChanged = false;
                PropertyParameterUnitChanged = false;
                return;
            }

            VALVARIADataTag datatag = e.NewValue as VALVARIADataTag;
            if (datatag == null)
            {
                return;
            }

            var param = datatag.PropertyParameter;

            if (param == null || AvailableProperties == null || AvailableProperties.Count == 0)
            {
                return;
            }

            SortAvailableGroupAndProperty();
            // An empty or "All" saved group selects "All" in the group combo and shows the flat
            // list.
            if (string.IsNullOrEmpty(param.Group) || param.Group.Equals("All"))
            {
                var selwrapper = GroupNameList.FirstOrDefault(g => g.Name.Equals("All"));
                int index = GroupNameList.IndexOf(selwrapper);
                this.Group.SelectedIndex = index;
                PropertyList = _SortedAllPropertyList;
            }
            else
            {
                IValvariaPropertyGroup grp = FindPropGroupByName(param.Group, AvailableProperties.Keys.ToList());
                if (grp != null)
                {
                    // A group can exist in the map but not in GroupNameList, because the names are
                    // built only once. In that case the combo shows "All" while PropertyList holds
                    // the group's list.
                    var selwrapper = GroupNameList.FirstOrDefault(g => g.Name.Equals(param.Group));
                    if (selwrapper != null)
                    {
                        int index = GroupNameList.IndexOf(selwrapper);
                        this.Group.SelectedIndex = index;
                    }
                    else
                    {
                        var allwrapper = GroupNameList.FirstOrDefault(g => g.Name.Equals("All"));
                        int index = GroupNameList.IndexOf(allwrapper);
                        this.Group.SelectedIndex = index;
                    }
                    // The cast works because SortAvailableGroupAndProperty has just stored List
                    // instances. This is the list object held in the map, so the insertion below
                    // changes the map entry.
                    var proplist = AvailableProperties[grp] as List<IValvariaProperty>;
                    if (datatag.PropertyInstance != null)
                    {
                        bool found = false;
                        foreach (var p in proplist)
                        {
                            if (p.Name.Equals(datatag.PropertyInstance.Property.Name))
                            {
                                found = true;
                                break;
                            }
                        }
                        // When no property of that name is in the group, the tag's own property is
                        // added, the list is re-sorted, and the property is recorded so that
                        // ClearSetting can take it out again.
                        if (!found)
                        {
                            proplist.Add(datatag.PropertyInstance.Property);
                            proplist.Sort(new Property_SortByName());
                            IsolatedProperty.Add(datatag.PropertyInstance.Property);
                        }
                    }
                    PropertyList = proplist;
                }
                else
                {
                    // Unknown saved group: the tag's property goes into the flat list if it is
                    // missing, and "All" is selected. Only the group selection is set here, not
                    // PropertyList.
                    if (datatag.PropertyInstance != null)
                    {
                        bool found = false;
                        foreach (var p in _SortedAllPropertyList)
                        {
                            if (p.Name.Equals(datatag.PropertyInstance.Property.Name))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            _SortedAllPropertyList.Add(datatag.PropertyInstance.Property);
                            _SortedAllPropertyList.Sort(new Property_SortByName());
                            IsolatedProperty.Add(datatag.PropertyInstance.Property);
                        }
                        var selwrapper = GroupNameList.FirstOrDefault(g => g.Name.Equals("All"));
                        int index = GroupNameList.IndexOf(selwrapper);
                        this.Group.SelectedIndex = index;
                    }
                }
            }
            // With no list to choose from, the property stays unselected and nothing further is
            // restored.
            if (PropertyList == null)
            {
                return;
            }
            IValvariaProperty iafamprop = null;
            // Matching is by name against the stored PropertyName, and the first hit is selected.
            foreach (var prop in PropertyList)
            {
                if (prop.Name.Equals(param.PropertyName))
                {
                    this.Property.SelectedItem = prop;
                    iafamprop = prop;
                    break;
                }
            }

            // When the stored name is not in the list, the parameter unit is cleared and nothing
            // else is restored, so the behavior and parameter inputs keep their previous state.
            if (iafamprop == null)
            {
                if (datatag.PropertyParameter != null)
                {
                    datatag.PropertyParameter.ParameterUnit = null;
                }
                return;
            }

            // The parameter's unit is overwritten with the name of the property's ParameterUnits,
            // or set to null when the property has none.
            if (datatag.PropertyParameter != null && iafamprop.ParameterUnits != null)
            {
                datatag.PropertyParameter.ParameterUnit = iafamprop.ParameterUnits.Name;
            }
            else if (datatag.PropertyParameter != null)
            {

                datatag.PropertyParameter.ParameterUnit = null;
            }

            if (iafamprop.Units != null && !iafamprop.UnitDimensionName.Equals("Unitless"))
            {
                SetPropertyUnits(iafamprop);
            }
            else
            {
                PropertyUnits = null;
            }
            // A unit saved on the parameter wins. Otherwise the default unit, or else the case
            // unit for the dimension, is used, as in Property_SelectionChanged. A saved unit
            // missing from the list gives -1 and clears the selection.
            if (!String.IsNullOrEmpty(datatag.PropertyParameter.UnitValue))
            {
                int index = PropertyUnits == null ? -1 : PropertyUnits.FindIndex(u => u.Name.Equals(datatag.PropertyParameter.UnitValue));
                SetPropertyUnitIndex(index);
            }
            else
            {
                if (CurrentCase != null)
                {
                    if (iafamprop.Units != null && !iafamprop.UnitDimensionName.Equals("Unitless"))
                    {
                        BelneLia.TorroRex.Infrastructure.IValvariaUnitValue propunitvalue = null;
                        if (iafamprop.DefaultUnit != null)
                        {
                            propunitvalue = iafamprop.DefaultUnit;
                        }
                        else
                        {
                            propunitvalue = CurrentCase.CurrentUnits.GetUnitValueForDimension(iafamprop.Units.Name);
                        }
                        // PropertyUnits is non-null here because the same unit condition filled it
                        // above.
                        if (propunitvalue != null)
                        {
                            int index = PropertyUnits.FindIndex(u => u.Name.Equals(propunitvalue.Name));
                            SetPropertyUnitIndex(index);
                        }
                    }
                }
            }
            // The behavior is recreated for the restored property before FillParameterData, which
            // delegates to it.
            CreateParameterBehavior(iafamprop);

            FillParameterData(datatag, iafamprop, this.ComponentMap);
            PropertyUnitChanged = false;
            PropertyParameterUnitChanged = false;
        }

        /// <summary>
        /// Deferred to Loaded priority so that pending binding work on the new PropertyUnits items
        /// runs before the index is applied. The bound check lets -1 through, which clears the
        /// selection, and ignores an index past the end. Example: with three units, 3 does nothing
        /// and 2 selects the last.
        /// </summary>
        private void SetPropertyUnitIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
           new Action(() =>
           {
               if (PropertyUnitsComboBox.Items.Count > selindex)
               {
                   PropertyUnitsComboBox.SelectedIndex = selindex;
               }

           }),
           System.Windows.Threading.DispatcherPriority.Loaded, null);
        }
        /// <summary>
        /// Same deferred, bounds-checked selection as SetPropertyUnitIndex, for the parameter-unit
        /// combo.
        /// </summary>
        public void SetParameterUnitIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
           new Action(() =>
           {
               if (ParameterUnitComboBox.Items.Count > selindex)
               {

                   ParameterUnitComboBox.SelectedIndex = selindex;
               }
           }),
           System.Windows.Threading.DispatcherPriority.Loaded, null);
        }
        /// <summary>
        /// Same deferred, bounds-checked selection, for the method combo.
        /// </summary>
        public void SetMethodIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
           new Action(() =>
           {
               if (MethodComboBox.Items.Count > selindex)
               {
                   MethodComboBox.SelectedIndex = selindex;
               }
           }),
           System.Windows.Threading.DispatcherPriority.Loaded, null);
        }

        /// <summary>
        /// Same deferred, bounds-checked selection, for the curve-type combo.
        /// </summary>
        public void SetCurveTypeIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
           new Action(() =>
           {
               if (CurveTypeComboBox.Items.Count > selindex)
               {
                   CurveTypeComboBox.SelectedIndex = selindex;
               }
           }),
           System.Windows.Threading.DispatcherPriority.Loaded, null);
        }

        /// <summary>
        /// Same deferred, bounds-checked selection, for the component-group combo.
        /// </summary>
        public void SetComponentGroupIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
             new Action(() =>
             {
                 if (ComponentGroupComboBox.Items.Count > selindex)
                 {
                     ComponentGroupComboBox.SelectedIndex = selindex;
                 }
             }),
             System.Windows.Threading.DispatcherPriority.Loaded, null);
        }

        /// <summary>
        /// Same deferred, bounds-checked selection, for the component combo.
        /// </summary>
        public void SetComponentIndex(int selindex)
        {
            Dispatcher.BeginInvoke(
             new Action(() =>
             {
                 if (ComponentComboBox.Items.Count > selindex)
                 {
                     ComponentComboBox.SelectedIndex = selindex;
                 }
             }),
             System.Windows.Threading.DispatcherPriority.Loaded, null);
        }

        /// <summary>
        /// Public entry point that sorts the map and builds the group names. It does nothing while
        /// the map is empty, so GroupNameList stays unfilled until groups are added.
        /// </summary>
        public void SetGroupNameList()
        {
            if (AvailableProperties.Count == 0)
            {
                return;
            }
            SortAvailableGroupAndProperty();
        }

        /// <summary>
        /// Delegates to the behavior, passing the tag, the restored property and the component map.
        /// With no behavior, nothing is filled.
        /// </summary>
        private void FillParameterData(VALVARIADataTag tag, IValvariaProperty curprop, VALVARIAComponentMap compMap)
        {
            if (ParameterBehavior == null)
            {
                return;
            }
            ParameterBehavior.FillParameterData(tag, curprop, compMap);
        }
        #endregion Construct
        #region Public Properties
        #region Dependency Properties
        #region IsAssayMode
        /// <summary>
        /// Property classes accepted by FilterProperties; empty after construction.
        /// </summary>
        public List<ValvariaPropertyClass> PropertyFilter { get; set; }

        /// <summary>
        /// Display contexts accepted by FilterProperties; the constructor allows only planning.
        /// </summary>
        public List<ValvariaDisplayContext> DispContext { get; set; }
        #endregion IsAssayMode
        #endregion Dependency Properties
        #endregion Public Properties

        /// <summary>
        /// Current strategy for validating, filling and applying the parameter and for updating its
        /// inputs. CreateParameterBehavior replaces it on each property change, and
        /// ComponentGroupComboBox_SelectionChanged checks its type.
        /// </summary>
        public BasicParameterBehavior ParameterBehavior { get; set; }

        /// <summary>
        /// Rebuilds the component list for the chosen component group and selects the first entry.
        /// Only with the GC behavior does "All" get that behavior's own sorted list of all
        /// components; otherwise the name, "All" included, is passed to ComponentsByGroup. Wrappers
        /// take their display names from ComponentMap, so ComponentList and ComponentMap must both
        /// be set.
        /// </summary>
        private void ComponentGroupComboBox_SelectionChanged(object sender, EventArgs e)
        {
            if (ComponentGroupComboBox.SelectedItem != null)
            {
                string compGrp = ComponentGroupComboBox.SelectedItem.ToString();
                if (this.ParameterBehavior is GCPropertyBehavior)
                {
                    if (string.Equals(compGrp, "All"))
                    {
                        this.Components = (this.ParameterBehavior as GCPropertyBehavior).getSortedComponentsForAllGroup(this.ComponentList);
                    }
                    else
                    {
                        this.Components = ComponentList.ComponentsByGroup(compGrp);
                    }
                    var coll = new List<ObjectWrapper>();
                    foreach (var comp in Components)
                    {
                        coll.Add(new ObjectWrapper(comp) { Name = comp.Name, DisplayName = ComponentMap.GetComponentDisplayNameByName(comp.Name) });
                    }
                    ComponentWrappers = coll;
                }
                else
                {
                    Components = ComponentList.ComponentsByGroup(compGrp);
                    var coll = new List<ObjectWrapper>();
                    foreach (var comp in Components)
                    {
                        coll.Add(new ObjectWrapper(comp) { Name = comp.Name, DisplayName = ComponentMap.GetComponentDisplayNameByName(comp.Name) });
                    }
                    ComponentWrappers = coll;
                }

                ComponentComboBox.SelectedIndex = 0;
            }
            GenericComboBox_SelectionChanged(sender, e);
        }

        /// <summary>
        /// After a selection, selects all text in the combo's editor once the dispatcher gets to
        /// it, so the next keystroke replaces the value. The deferral lets the combo finish
        /// updating its text first, and the IsLoaded check skips the step if the control was
        /// unloaded in between.
        /// </summary>
        private void GenericComboBox_SelectionChanged(object sender, EventArgs e)
        {


            Dispatcher.BeginInvoke(
             new Action(() =>
             {
                 if (!this.IsLoaded)
                 {
                     return;
                 }
                 if (sender is IInputElement)
                 {
                     ApplicationCommands.SelectAll.Execute(null, sender as IInputElement);
                 }
             }),
             System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Refreshes the help id before running the help command, so the topic matches the current
        /// selection.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            SetHelpId();
            ApplicationCommands.Help.Execute(null, this);
        }

        /// <summary>
        /// Looks up the selected property's name in the shared help-id map. An unselected or
        /// unmapped property gets the fallback id.
        /// </summary>
        private void SetHelpId()
        {
            IValvariaProperty prop = this.Property.SelectedItem as IValvariaProperty;
            if (prop != null && VALVARIAPropertyHelpIdMap.PropNameAndHelpIdMapDic.ContainsKey(prop.Name))
            {
                var pair = VALVARIAPropertyHelpIdMap.PropNameAndHelpIdMapDic.FirstOrDefault(p => p.Key.Equals(prop.Name));
                SetValue(VALVARIAHelpProvider.HelpIdProperty, pair.Value);
            }
            else
            {
                SetValue(VALVARIAHelpProvider.HelpIdProperty, "169"); /// default help page.
            }
        }

        /// <summary>
        /// Builds one wrapper per parameter unit, named after the unit. prop.ParameterUnits must be
        /// non-null.
        /// </summary>
        public void SetParameterUnit(IValvariaProperty prop)
        {
            ParameterUnits = new List<ObjectWrapper>();
            foreach (IValvariaUnitValue unit in prop.ParameterUnits.Values)
            {
                ParameterUnits.Add(new ObjectWrapper(unit) { Name = unit.Name });
            }
        }

        /// <summary>
        /// Same as SetParameterUnit, for the property's own units. Callers check first that Units
        /// is non-null.
        /// </summary>
        private void SetPropertyUnits(IValvariaProperty curprop)
        {
            PropertyUnits = new List<ObjectWrapper>();
            foreach (IValvariaUnitValue unit in curprop.Units.Values)
            {
                PropertyUnits.Add(new ObjectWrapper(unit) { Name = unit.Name });
            }
        }
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// When a combo gains keyboard focus, selects all text in whatever element then holds focus
        /// once the dispatcher runs the action, so typing replaces the current text. The step is
        /// skipped if the control is no longer loaded.
        /// </summary>
        private void Property_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is Infragistics.Controls.Editors.XamComboEditor)
            {
                Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (this.IsLoaded)
                    {
                        ApplicationCommands.SelectAll.Execute(null, Keyboard.FocusedElement);
                    }
                }),
                System.Windows.Threading.DispatcherPriority.Normal, null);
            }

        }
        #endregion Methods
    }
}
