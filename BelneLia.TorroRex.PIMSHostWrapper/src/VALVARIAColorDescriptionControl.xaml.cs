using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Control displaing a list of color on the left side and description (text, combobox etc.) on the right side
    /// Color items/description items/visibility are all dependency properties and can be bond with other controls'
    /// properties
    /// </summary>
    public partial class VALVARIAColorDescriptionControl : UserControl
    {
        /// <summary>
        /// Dependency property of color/description item list
        /// </summary>
        public static readonly DependencyProperty ColorDescriptionItemsProperty =
            DependencyProperty.Register("ColorDescriptionItems",
            typeof(List<VALVARIAColorDescriptionItem>),
            typeof(VALVARIAColorDescriptionControl),
            new PropertyMetadata(null, OnColorDescriptionItmesPropertyChanged));

        /// <summary>
        /// Dependency property of the visibility of whole control
        /// </summary>
        public static readonly DependencyProperty MainGridVisibilityProperty =
            DependencyProperty.Register("MainGridVisibility",
            typeof(Visibility),
            typeof(VALVARIAColorDescriptionControl),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Constructor
        /// </summary>
        public VALVARIAColorDescriptionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DepencyProperty of the color description item list
        /// </summary>
        public List<VALVARIAColorDescriptionItem> ColorDescriptionItems
        {
            get { return (List<VALVARIAColorDescriptionItem>)this.GetValue(ColorDescriptionItemsProperty); }
            set { this.SetValue(ColorDescriptionItemsProperty, value); }
        }

        /// <summary>
        /// Callback function when the color description item list changes
        /// </summary>
        /// <param name="d">the dependency object containing the property being changed</param>
        /// <param name="e">the arguments with the old/new value</param>
        private static void OnColorDescriptionItmesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAColorDescriptionControl control = d as VALVARIAColorDescriptionControl;
            if (control == null)
            {
                return;
            }
            // The `as` casts give null for a null value or a different type, and the handler then
            // returns without rebuilding.
            control.OnColorDescriptionItemsChanged(e.OldValue as List<VALVARIAColorDescriptionItem>, e.NewValue as List<VALVARIAColorDescriptionItem>);
        }

        /// <summary>
        /// Callback function of the new value of property
        /// </summary>
        /// <param name="oldValue">the old value of the property</param>
        /// <param name="newValue">the new value of the property</param>
        private void OnColorDescriptionItemsChanged(List<VALVARIAColorDescriptionItem> oldValue,
            List<VALVARIAColorDescriptionItem> newValue)
        {
            // A null list leaves the existing rows and swatches in place.
            if (newValue == null)
            {
                return;
            }
            this.MainGrid.RowDefinitions.Clear();
            this.MainGrid.Children.Clear();
            foreach (VALVARIAColorDescriptionItem item in newValue)
            {
                // Auto height lets each row size to its swatch and description.
                this.MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                VALVARIAColorDescriptionColorItemControl colorControl = new VALVARIAColorDescriptionColorItemControl();
                colorControl.BackgroundColor = item.BackgroundColor;
                colorControl.DescriptionDataTemplate = item.DescriptionDataTemplate;
                colorControl.Description = item.Description;
                this.MainGrid.Children.Add(colorControl);
                // The row index is the count minus one, so it points at the row added just above;
                // with three items the swatches land in rows 0, 1 and 2. This must stay after the
                // RowDefinitions.Add call.
                colorControl.SetValue(Grid.RowProperty, this.MainGrid.RowDefinitions.Count - 1);
            }
        }

        /// <summary>
        /// DependencyProperty of MainGrid's visibility
        /// </summary>
        public Visibility MainGridVisibility
        {
            get { return (Visibility)this.GetValue(MainGridVisibilityProperty); }
            set { this.SetValue(MainGridVisibilityProperty, value); }
        }

        /// <summary>
        /// Expander's expanded event handler
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">event arguments</param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
        }

        public void Closing()
        {
            if (this.ColorDescriptionItems != null)
            {
                // Clear empties the list object itself, so any other holder of the same list
                // instance also sees it empty.
                this.ColorDescriptionItems.Clear();
            }

            // Bindings are removed before the properties are set to null below, so later changes
            // at the binding source no longer reach this control.
            BindingOperations.ClearBinding(this, MainGridVisibilityProperty);
            BindingOperations.ClearBinding(this, ColorDescriptionItemsProperty);
            // After the first call MainGrid is null, so calling Closing again skips this loop.
            if (this.MainGrid != null && this.MainGrid.Children != null)
            {
                foreach (var child in this.MainGrid.Children)
                {
                    VALVARIAColorDescriptionColorItemControl control = child as VALVARIAColorDescriptionColorItemControl;
                    if (control != null)
                    {
                        control.Closing();
                    }
                }
            }
            // This assignment raises the change callback with a null new value, which returns
            // early, so no rows are rebuilt while closing.
            this.ColorDescriptionItems = null;
            this.MainGrid = null;
            this.Content = null;
            this.DataContext = null;
        }
    }
}
