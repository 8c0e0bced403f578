/*
 * Builds a split button that exposes a bindable DefaultCommand beside a DropDownCommand, which the
 * constructor sets to open a context menu below MainButton. Menu items arrive through the
 * DropDownItems dependency property and are copied into that one context menu whenever a new list
 * is assigned. The button's content, enabled state and tooltip are dependency properties, so XAML
 * can bind them. A click handler runs DropDownCommand with DropDownCommandParameter and stops the
 * click from bubbling further. A value converter returns a fixed vertical line geometry, and a
 * separate class declares an attached command property whose change callback does nothing.
 */
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Utility;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIASplitButton.xaml 的交互逻辑
    /// A split button control can execute a DefaultCommand and also a DropDownCommand
    /// </summary>
    public partial class VALVARIASplitButton : UserControl
    {
        #region Properties
        /// <summary>
        /// This context menu contains the items of DropDownItems.
        /// </summary>
        public ContextMenu DropDownContextMenu
        {
            get
            {
                return _dropDownContextMenu;
            }
            // Only this class can replace the menu, so callers add items through DropDownItems
            // rather than swapping the menu.
            private set
            {
                _dropDownContextMenu = value;
            }
        }
        /// <summary>
        /// Created together with the button, so the constructor and the item-change handler can use
        /// it at once; all drop-down items end up in this single menu.
        /// </summary>
        private ContextMenu _dropDownContextMenu = new ContextMenu();
        #endregion

        #region constru
        /// <summary>
        /// .ctor
        /// </summary>
        public VALVARIASplitButton()
        {
            // Loads the XAML-defined parts, including MainButton, before the menu and command are
            // configured.
            InitializeComponent();
            // With StaysOpen false, the menu closes when the user clicks outside it.
            DropDownContextMenu.StaysOpen = false;
            // This is a local value, so a later assignment or binding on DropDownCommand replaces
            // the default that opens the menu.
            DropDownCommand = new VALVARIASplitButtonCommand(ExecuteDropDownCommand, CanExecutDropDownCommand);
        }

        #region DependencyProperty
        /// <summary>
        /// The null default means the button shows no content until a value is supplied.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ButtonContentProperty =
            System.Windows.DependencyProperty.Register("ButtonContent", typeof(object), typeof(VALVARIASplitButton), new PropertyMetadata(null));
        /// <summary>
        /// Content of the button
        /// </summary>
        public object ButtonContent
        {
            get { return GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the button starts enabled when nothing is bound.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsButtonEnabledProperty =
            System.Windows.DependencyProperty.Register("IsButtonEnabled", typeof(bool), typeof(VALVARIASplitButton), new PropertyMetadata(true));
        /// <summary>
        /// Indicate whether the button is enabled
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return (bool)GetValue(IsButtonEnabledProperty); }
            set { SetValue(IsButtonEnabledProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ButtonToolTipProperty =
            System.Windows.DependencyProperty.Register("ButtonToolTip", typeof(object), typeof(VALVARIASplitButton), new PropertyMetadata(null));
        /// <summary>
        /// Tooltip of the button
        /// </summary>
        public object ButtonToolTip
        {
            get { return GetValue(ButtonToolTipProperty); }
            set { SetValue(ButtonToolTipProperty, value); }
        }

        /// <summary>
        /// Changes go through the static callback to OnDefaultCommandChanged, whose body is empty,
        /// so replacing the command triggers no extra work here.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DefaultCommandProperty =
            System.Windows.DependencyProperty.Register("DefaultCommand", typeof(VALVARIASplitButtonCommand), typeof(VALVARIASplitButton),
            new PropertyMetadata(null, OnDefaultCommandPropertyChanged));
        /// <summary>
        /// Default command of the split button.
        /// </summary>
        public VALVARIASplitButtonCommand DefaultCommand
        {
            get { return (VALVARIASplitButtonCommand)GetValue(DefaultCommandProperty); }
            set { SetValue(DefaultCommandProperty, value); }
        }
        private static void OnDefaultCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIASplitButton button = d as VALVARIASplitButton;
            // The callback can be raised for any DependencyObject; anything that is not this
            // button is ignored, and a value that is not a command is passed on as null.
            if (null == button) { return; }
            button.OnDefaultCommandChanged(e.OldValue as VALVARIASplitButtonCommand, e.NewValue as VALVARIASplitButtonCommand);
        }
        private void OnDefaultCommandChanged(VALVARIASplitButtonCommand oldCommand, VALVARIASplitButtonCommand newCommand)
        {
        }

        /// <summary>
        /// The metadata default is null; the constructor supplies the real default command.
        /// </summary>
        public static readonly DependencyProperty DropDownCommandProperty =
            DependencyProperty.Register("DropDownCommand", typeof(VALVARIASplitButtonCommand), typeof(VALVARIASplitButton), new PropertyMetadata(null));
        /// <summary>
        /// Dropdown command of the split button.
        /// </summary>
        public VALVARIASplitButtonCommand DropDownCommand
        {
            get { return (VALVARIASplitButtonCommand)GetValue(DropDownCommandProperty); }
            set { SetValue(DropDownCommandProperty, value); }
        }
        /// <summary>
        /// Always returns true, so the default drop-down command can run in any state.
        /// </summary>
        private bool CanExecutDropDownCommand(object args)
        {
            return true;
        }
        private void ExecuteDropDownCommand(object args)
        {
            // Opens the shared menu and anchors it directly below MainButton.
            DropDownContextMenu.IsOpen = true;
            DropDownContextMenu.PlacementTarget = MainButton;
            DropDownContextMenu.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// Passed unchanged to DropDownCommand.Execute when the drop-down button is clicked.
        /// </summary>
        public static readonly DependencyProperty DropDownCommandParameterProperty =
            DependencyProperty.Register("DropDownCommandParameter", typeof(object), typeof(VALVARIASplitButton), new PropertyMetadata(null));
        /// <summary>
        /// Dropdown command parameter
        /// </summary>
        public object DropDownCommandParameter
        {
            get { return GetValue(DropDownCommandParameterProperty); }
            set { SetValue(DropDownCommandParameterProperty, value); }
        }

        /// <summary>
        /// Items of the dropdow context menu
        /// </summary>
        public static readonly DependencyProperty DropDownItemsProperty =
            DependencyProperty.Register("DropDownItems", typeof(List<MenuItem>), typeof(VALVARIASplitButton),
            new PropertyMetadata(null, OnDropDownItemsPropertyChanged));
        /// <summary>
        /// Items of the dropdown context menu 
        /// </summary>
        public List<MenuItem> DropDownItems
        {
            get { return (List<MenuItem>)GetValue(DropDownItemsProperty); }
            set { SetValue(DropDownItemsProperty, value); }
        }

        /// <summary>
        /// WPF raises this only when a different list instance is assigned, so adding to the same
        /// List afterwards does not reach the menu.
        /// </summary>
        private static void OnDropDownItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIASplitButton button = d as VALVARIASplitButton;
            if (null == button) { return; }
            button.OnDropDownItemsChanged(e.OldValue as List<MenuItem>, e.NewValue as List<MenuItem>);
        }
        /// <summary>
        /// Appends every item of the new list to the context menu without removing the old ones:
        /// assigning a list of 2 items and then a list of 3 leaves 5 entries. A null list leaves
        /// the menu unchanged.
        /// </summary>
        private void OnDropDownItemsChanged(List<MenuItem> oldMenuItems, List<MenuItem> newMenuItems)
        {
            if (null == newMenuItems) { return; }
            Menu menu = new Menu();
            foreach (MenuItem item in newMenuItems)
            {
                DropDownContextMenu.Items.Add(item);
            }
        }
        #endregion
        #endregion


        #region Event Handlers
        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses whatever command DropDownCommand currently holds, which is the menu-opening one
            // unless it has been replaced.
            DropDownCommand.Execute(DropDownCommandParameter);
            // Marking the event handled stops it from bubbling to ancestor elements.
            e.Handled = true;         
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Goes from the loaded panel to the ContentPresenter that templates it and clears that
            // presenter's margin. A panel outside such a template is left as it is.
            StackPanel panel = sender as StackPanel;
            if (null == panel) { return; }

            ContentPresenter templatedParent = panel.TemplatedParent as ContentPresenter;
            if (null == templatedParent) { return; }
            templatedParent.Margin = new Thickness(0, 0, 0, 0);
        }
        #endregion
    }
    #region value converter
    /// <summary>
    /// Value converter for the split button
    /// </summary>
    public class VALVARIASplitButtonHeightToPathConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the value and parameter; each call parses a new geometry for a line from 0,0
            // down to 0,100.
            return Geometry.Parse("M0,0 V100");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back always throws.
            throw new NotSupportedException();
        }
    }
    #endregion

    #region path behaviors
    /// <summary>
    /// Holds an attached command: the static getter and setter read and write PathCommand on any
    /// DependencyObject.
    /// </summary>
    public class VALVARIASplitButtonPathBehavior
    {
        #region dependency property
        /// <summary>
        /// Registered with ContentPresenter as the owner type and a null default; the change
        /// callback has an empty body, so setting the value only stores it.
        /// </summary>
        public static readonly DependencyProperty PathCommandProperty =
            DependencyProperty.RegisterAttached("PathCommand", typeof(VALVARIASplitButtonCommand), typeof(ContentPresenter),
            new PropertyMetadata(null, OnPathCommandPropertyChanged));
        /// <summary>
        /// Path command for the split button
        /// </summary>
        public static VALVARIASplitButtonCommand GetPathCommand(DependencyObject obj)
        {
            return (VALVARIASplitButtonCommand)obj.GetValue(PathCommandProperty);
        }
        public static void SetPathCommand(DependencyObject obj, VALVARIASplitButtonCommand value)
        {
            obj.SetValue(PathCommandProperty, value);
        }
        private static void OnPathCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private void OnPathCommandChanged(VALVARIASplitButtonCommand oldCommand, VALVARIASplitButtonCommand newCommand)
        {
        }
        #endregion
    }
    #endregion
}
