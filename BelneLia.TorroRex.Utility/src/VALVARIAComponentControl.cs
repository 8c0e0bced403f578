using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIAComponentControl
    /// </summary>
    public partial class VALVARIAComponentControl : System.Windows.Controls.UserControl,IValvariaCompositeControl
    {
        /// <summary>
        /// Dependency property for the list of component names in all groups
        /// </summary>
        public static readonly DependencyProperty GroupListProperty = DependencyProperty.Register("GroupList", typeof(IEnumerable<string>),typeof(VALVARIAComponentControl),new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Dependency property for the list of components to be shown in a user control
        /// </summary>
        public static readonly DependencyProperty PropertyListProperty = DependencyProperty.Register("PropertyList", typeof(IList<IValvariaComponent>), typeof(VALVARIAComponentControl),new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Dependency property for the GridControlCell associated with the user control
        /// </summary>
        public static readonly DependencyProperty AdorningCellProperty = DependencyProperty.Register("AdorningCell", typeof(GridControlCell), typeof(VALVARIAComponentControl), new UIPropertyMetadata(null, (PropertyChangedCallback)OnAdorningCellChanged));

        /// <summary>
        /// Contructor for this pick control class
        /// </summary>
        public VALVARIAComponentControl()
        {
            this.InitializeComponent();
            PropertyFilter = new List<ValvariaPropertyClass>();
            this.DataContextChanged += VALVARIAComponentControl_DataContextChanged;
            this.PreviewKeyDown += VALVARIAComponentControl_PreviewKeyDown;
            this.Unloaded += VALVARIAComponentControl_Unloaded;
            this.Loaded += VALVARIAComponentControl_Loaded;
            
        }

        /// <summary>
        /// Loaded event handler for this pick control class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VALVARIAComponentControl_Loaded(object sender, RoutedEventArgs e)
        {

        }/// <summary>
        /// Event handler for Data context change.
        /// When the Component control is used with a data context, we will make changes in the component control
        /// based on the data context.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VALVARIAComponentControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // Runs on every new data context, including the one set by InitializeControl; a null
            // context, which ClearSetting sets, does nothing.
            if (e.NewValue != null)
            {
                //retrieve the component groups, leaving out those hidden by the item filter
                GroupList = GetGroupList();



                VALVARIADataTag tag = e.NewValue as VALVARIADataTag;
                // A context of any other type stops here, after GroupList has already been
                // rebuilt.
                if (tag == null) return;
                VALVARIAPropertyParameter param = tag.PropertyParameter;

                if (GroupList == null) return;
                if (ComponentList == null) return;

                if (string.IsNullOrEmpty(param.Group))
                {
                    // An empty group falls back to "All", or stays null when GetGroupList dropped
                    // "All" because the item filter hides it.
                    param.Group = GroupList.FirstOrDefault((string g) => g.Equals("All"));

                }

                //if the current group is not in the group list then add the group to the list
                if (!string.IsNullOrEmpty(param.Group) && !GroupList.Contains(param.Group))
                {
                    var newlist = GroupList.ToList();
                    newlist.Add(param.Group);
                    GroupList = newlist;
                }

                // Only the first group equal to param.Group is loaded; a null param.Group matches
                // nothing and leaves both lists untouched.
                foreach (string group in GroupList)
                {
                    if (group.Equals(param.Group))
                    {
                        IList<IValvariaComponent> output = new List<IValvariaComponent>();
                        if (group == "All")
                        {
                            // For "All" the saved PropertyName is replaced by the first visible
                            // component in sorted order, so a stored name under "All" is not kept.
                            output = getSortedComponentsForAllGroup();
                            if (output.Count > 0)
                            {
                                List<string> compNames = GetCompNameList();
                                if (compNames != null)
                                {
                                    foreach (string compName in compNames)
                                    {
                                        // Removes one entry per hidden name, using string.Equals,
                                        // which compares ordinally and is case-sensitive.
                                        IValvariaComponent comp = output.FirstOrDefault((IValvariaComponent comp0) => string.Equals(comp0.Name, compName));
                                        if (comp != null)
                                        {
                                            output.Remove(comp);
                                        }
                                    }
                                }
                                IValvariaComponent first = output.FirstOrDefault();
                                if (first != null)
                                {
                                    param.PropertyName = first.Name;
                                }
                            } 

                        }
                        else
                        {
                            List<string> hiddenNames = GetCompNameList();
                            foreach (var comp in ComponentList.ComponentsByGroup(group))
                            {
                                if (!hiddenNames.Contains(comp.Name))
                                {
                                    output.Add(comp);
                                }
                            }
                        }

                        ComponentGroupComboBox.SelectedValue = group;
                        // An empty group leaves the previous PropertyList in place rather than
                        // showing an empty list.
                        if (output.Count > 0)
                        {
                            PropertyList = output;
                        }
                        break;
                    }
                }
                // If nothing matches param.PropertyName, the component box keeps whatever
                // selection it had.
                if (PropertyList == null) return;
                foreach (IValvariaComponent prop in PropertyList)
                {
                    if (prop.Name.Equals(param.PropertyName))
                    {
                        ComponentComboBox.SelectedValue = prop;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve Group List, leaving out the groups hidden by the item filter.
        /// </summary>
        /// <returns></returns>
        private List<string> GetGroupList()
        {
            // Called before the GroupList check, so ItemFilter must be set even when GroupList is
            // empty.
            var hidden = ItemFilter.GetDisplayGroup();

            var NewGroupList = new List<string>();

            // With no incoming groups the result is empty and "All" is not added.
            if (GroupList != null && GroupList.Count() > 0)
            {
                if (!NewGroupList.Contains("All"))
                {
                    // "All" always comes first when any group exists; it can still be removed by
                    // the hidden loop below.
                    NewGroupList.Add("All");
                }
                foreach (string group in GroupList)
                {
                    // Drops duplicates so each group appears once; for example "All", "A", "A"
                    // becomes "All", "A".
                    if (!NewGroupList.Contains(group))
                    {
                        NewGroupList.Add(group);
                    }
                }
                foreach (var h in hidden)
                {
                    // Hidden entries are matched by their ToString text, which must equal the
                    // group name exactly.
                    NewGroupList.Remove(h.ToString());
                }
            }
            return NewGroupList;
        }

        /// <summary>
        /// Retrieve the names of the components hidden by the item filter.
        /// </summary>
        /// <returns></returns>
        private List<string> GetCompNameList()
        {
            var hidden = ItemFilter.GetDisplayItems();
            
            var compNameList = new List<string>();
            foreach(var h in hidden)
            {
                // Component names are matched by the ToString text of each hidden entry.
                compNameList.Add(h.ToString());
            }

            return compNameList;
        }

        /// <summary>
        /// Replaces PropertyList with a new list instead of removing items, so the bound combo box
        /// sees a changed value.
        /// </summary>
        private void updatePropList(List<string> compNames) {
            List<IValvariaComponent> output = new List<IValvariaComponent>();
            // A null or empty list is left as is.
            if (PropertyList == null || PropertyList.Count == 0) return;
            foreach(var comp in PropertyList)
            {
                if (!compNames.Contains(comp.Name))
                {
                    output.Add(comp);
                }
            }
            PropertyList = output;
        }

        private List<IValvariaProperty> FilterProperties(IList<IValvariaProperty> inputprops)
        {
            var outputprops = new List<IValvariaProperty>();
            foreach(IValvariaProperty prop in inputprops)
            {
                outputprops.Add(prop);
            }

            return outputprops;

        }


        private List<ValvariaPropertyClass> _PropertyFilter;
        /// <summary>
        /// PropertyFilter, PropertyList and GroupList are set by the adorning cell and are used to initialize
        /// the combo boxes
        /// </summary>
        public List<ValvariaPropertyClass> PropertyFilter
        { 
            get
            {
                return _PropertyFilter;
            }
            set
            {
                _PropertyFilter = value;
            }
        }

        /// <summary>
        /// The component control can use the component list to display the components based on the chosen group
        /// </summary>
        public IValvariaComponentList ComponentList 
        {
             get
            {
                return _ComponentList;
            }
            set
            {
                _ComponentList = value;
            }
        }
        private IValvariaComponentList _ComponentList;
        /// <summary>
        /// The component controls could retrieve the hidden groups and item using the component name map and 
        /// group and item filter.
        /// </summary>
        public VALVARIAComponentMap ComponentMap
        { 
            get
            {
                return _ComponentMap;
            }
            set
            {
                _ComponentMap = value;
            }
        }
        private VALVARIAComponentMap _ComponentMap;

        /// <summary>
        /// This property holds user's display setting preferences for component tabs and table
        /// </summary>
        public IItemFilter ItemFilter { get; set; }

        /// <summary>
        /// The current case, whose units are used for the cell description
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// Event raised when this control is closed (user clicked hide button or hit esc or pressed enter)
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        private void VALVARIAComponentControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// When user pressed esc, restores values and hides the control
        /// When user presses Enter key, applys changes and hides the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VALVARIAComponentControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this.HideControl != null)
                {
                    this.HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = false });
                }
                e.Handled = true;
                // The handler runs first, then ClearSetting clears AdorningCell and DataContext,
                // so the handler still gets the live cell.
                ClearSetting();
            }
            else if (e.Key == Key.Enter || e.Key == Key.Enter)
            {
                VALVARIADataTag tag = this.DataContext as VALVARIADataTag;
                if (tag != null)
                {
                    VALVARIAPropertyParameter param = tag.PropertyParameter;
                    if (param != null)
                    {
                        Update(param);
                        // Enter writes the full parameter description using the current case's
                        // units, or null units when there is no case; Apply writes only the
                        // display name.
                        var display = VALVARIAUtility.GetDescriptionStringFromParameter(param, CurrentCase == null ? null : CurrentCase.CurrentUnits);
                        // Assumes AdorningCell is set whenever a data tag with a parameter is
                        // present.
                        this.AdorningCell.Cell.Value = display;
                    }
                }

                if (this.HideControl != null)
                {
                    this.HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = true});
                }
                e.Handled = true;
                ClearSetting();
            }
        }


        /// <summary>
        /// Closes the user control and restores values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.HideControl != null)
            {
                this.HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = false });
            }
            ClearSetting();
        }

        /// <summary>
        /// Accepts or rejects the changes and closes the control
        /// </summary>
        /// <param name="isAcceptChange">indicates if the user accepted or rejected the changes made 
        /// in the control</param>
        public void Hide(bool isAcceptChange)
        {
            if (this.HideControl != null)
            {
                this.HideControl(this, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = isAcceptChange });
            }
            ClearSetting();
        }

        /// <summary>
        /// Click event handler for apply button
        /// Closes the user control and applies the changes made in the control after the control is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIADataTag tag = this.DataContext as VALVARIADataTag;
            if (tag != null)
            {
                VALVARIAPropertyParameter param = tag.PropertyParameter;
                if (param != null)
                {
                    // Update runs before the display text is read, so param holds the chosen group
                    // and component.
                    Update(param);
                    var display = string.Empty;
                    if (ComponentComboBox.SelectedValue != null)
                    {
                        // Needs ComponentMap to be set; with nothing chosen the cell keeps its old
                        // value but the change is still committed.
                        display = ComponentMap.GetComponentDisplayNameByName((ComponentComboBox.SelectedValue as IValvariaComponent).Name);
                        this.AdorningCell.Cell.Value = display;
                    }
                   
                }

            }
            if (this.HideControl != null)
            {
                this.HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = true });
            }
            ClearSetting();
        }

        /// <summary>
        /// Resets the control
        /// </summary>
        public void ClearSetting()
        {
            // The selections are cleared before PropertyList is set to null, while the group
            // handler ignores the null selection.
            ComponentGroupComboBox.SelectedIndex = -1;
            ComponentComboBox.SelectedIndex = -1;
            PropertyList = null;
            // Setting DataContext to null raises DataContextChanged, which ignores null.
            this.DataContext = null;
            // Clearing AdorningCell unhooks the key handlers from the old cell through
            // OnAdorningCellChanged.
            AdorningCell = null;

        }

        /// <summary>
        /// Updates the property based on the values in the control
        /// </summary>
        /// <param name="param"> Property that should be updated based on the values in the control</param>
        private void Update(VALVARIAPropertyParameter param)
        {

            string group = ComponentGroupComboBox.SelectedValue as string;
            // A null selection keeps the existing values, so a cleared box never erases the
            // parameter.
            if (group != null)
            {
                param.Group = group;
            }

            IValvariaComponent comp = ComponentComboBox.SelectedValue as IValvariaComponent;
            if (comp != null) 
            {
                param.PropertyName = comp.Name;
            }        

        }

        /// <summary>
        /// The list of component groups shown in the group combo box
        /// </summary>
        public IEnumerable<string> GroupList
        {
            get { return (IEnumerable<string>)GetValue(GroupListProperty); }
            set { SetValue(GroupListProperty, value); }
        }

        /// <summary>
        /// The list of components shown in the component combo box
        /// </summary>
        public IList<IValvariaComponent> PropertyList
        {
            get { return (IList<IValvariaComponent>)GetValue(PropertyListProperty); }
            set { SetValue(PropertyListProperty, value); }
        }

        /// <summary>
        /// Set by the composite grid control when a cell
        /// requests an adorner. Bind to the UI in XAML.
        /// Allows an adorner control to use information about the cell by 
        /// binding to properties of the Adorning cell. 
        /// </summary>
        public GridControlCell AdorningCell
        {
            get { return (GridControlCell)GetValue(AdorningCellProperty); }
            set { SetValue(AdorningCellProperty, value); }
        }

        /// <summary>
        /// On Adorning Cell Changed event passes the old and new cell on to the
        /// instance handler.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="args"></param>
        private static void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAComponentControl).OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);

        }

        /// <summary>
        /// Registers and unregisters to the owning cell's preview text input and preview key down events. The control
        /// should not accept user input via keyboard - should only accept parameters from UI.
        /// </summary>
        /// <param name="oldcell"></param>
        /// <param name="newcell"></param>
        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell)
        {
            // Unhooking before hooking means a cell is never handled twice when the control moves
            // to another cell.
            if (null != oldcell)
            {
                oldcell.PreviewTextInput -= new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                oldcell.PreviewKeyDown -= new KeyEventHandler(AdorningCell_PreviewKeyDown);
            }

            if (null != newcell)
            {
                newcell.PreviewTextInput += new TextCompositionEventHandler(AdorningCell_PreviewTextInput);
                newcell.PreviewKeyDown += new KeyEventHandler(AdorningCell_PreviewKeyDown);
            }
        }

        /// <summary>
        /// This control does not accept keyboard input. Restrict the user from entering keyboard input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AdorningCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete, Backspace and Space are blocked here; typed text is blocked by the text
            // input handler.
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Do not accept keyboard input into this text control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AdorningCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Sometimes, initialization could happen before evaluation.
        /// In this case, when data context is changed, GroupList and PropertyList will be null. 
        /// Use this method to explicitly trigger initialization.
        /// </summary>
        /// <param name="datacontext"></param>
        public void InitializeControl(object datacontext)
        {
            // Clears the old state first, so a new context always raises DataContextChanged, even
            // when it is the same object as before.
            ClearSetting();
            this.DataContext = datacontext;
        }

        /// <summary>
        /// Gathers components from every listed group, sorts the names and looks each one up again,
        /// so the result is ordered by name.
        /// </summary>
        private List<IValvariaComponent> getSortedComponentsForAllGroup()
        {
            List<IValvariaComponent> output = new List<IValvariaComponent>();
            List<string> compNames = new List<string>();
            List<IValvariaComponent> comps = new List<IValvariaComponent>();
            // A component listed under two groups shows up twice, because the names are not made
            // unique before sorting.
            foreach(var group in GroupList) {
                foreach(var comp in ComponentList.ComponentsByGroup(group))
                {
                    compNames.Add(comp.Name);
                    comps.Add(comp);
                }
            }
            
            // List.Sort on strings uses the current culture's comparison, not
            // CompareStringAndDigital.
            compNames.Sort();
            foreach(var compName in compNames)
            {
                // FindComponent returns the component for a name, so the comps list gathered above
                // is not needed for the result.
                IValvariaComponent comp = ComponentList.FindComponent(compName);
                if (comp != null)
                {
                    output.Add(comp);
                }
            }

            return output;
        }

        /// <summary>
        /// Component group selection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            //load the combobox with the components of the chosen group
            string group = (sender as ComboBox).SelectedItem as string;
            if (group != null)
            {
                if (PropertyList != null && PropertyList.Count > 0)
                {
                    // Clears the old list in place before replacing it; that list can be the one
                    // built by the data context handler.
                    PropertyList.Clear();
                }
                if (group == "All")
                {
                    PropertyList = getSortedComponentsForAllGroup();
                } 
                else
                {
                    // ComponentList must be set before the first group is picked, or this throws.
                    PropertyList = ComponentList.ComponentsByGroup(group).ToList();
                }

                // Hidden components are removed the same way for "All" and for single groups.
                List<string> compNames = GetCompNameList();
                if (compNames.Count > 0)
                {
                    updatePropList(compNames);
                }

                if (PropertyList.Count > 0)
                {
                    // Picks the first visible component, so changing the group always moves the
                    // choice to its first entry.
                    ComponentComboBox.SelectedIndex = 0;
                    
                }


            }
        }

        /// <summary>
        /// Component selection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Property_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            return;
         
        }

        /// <summary>
        /// Interface: IValvariaCompositeControl
        /// Allows enabling and diabling control elements based on who's using it.
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="name"></param>
        public void EnableElement(bool isEnable,string name)
        {
        }

    }
}
