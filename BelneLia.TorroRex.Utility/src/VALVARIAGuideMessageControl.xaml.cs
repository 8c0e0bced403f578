using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIAGuideMessageControl.xaml
    /// </summary>
    public partial class VALVARIAGuideMessageControl : UserControl
    {
        /// <summary>
        /// DispImage Dependency Property
        /// </summary>
        public static readonly DependencyProperty DispImageProperty =
            DependencyProperty.Register("DispImage", typeof(BitmapImage), typeof(VALVARIAGuideMessageControl),
                new UIPropertyMetadata(null));

        /// <summary>
        /// DispText Dependency Property
        /// </summary>
        public static readonly DependencyProperty DispTextProperty =
            DependencyProperty.Register("DispText", typeof(string), typeof(VALVARIAGuideMessageControl),
                new UIPropertyMetadata(null, OnDispTextChanged));
        
        /// <summary>
        /// IsMessageExpanded Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsMessageExpandedProperty =
            DependencyProperty.Register("IsMessageExpanded", typeof(bool), typeof(VALVARIAGuideMessageControl),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAGuideMessageControl"/> class.
        /// </summary>
        public VALVARIAGuideMessageControl()
        {
            InitializeComponent();
            // The control stays hidden until DispText gets a non-empty value; see
            // OnDispTextChanged.
            this.Visibility = Visibility.Collapsed;

            // Bind horizontal alignment to IsMessageExpanded property.
            var binding = new Binding
            {
                RelativeSource = RelativeSource.Self,
                Path = new PropertyPath("IsMessageExpanded"),
                Converter = new VALVARIAGuideMessageIsExpandedToAlignmentConverter()
            };

            // An expanded message aligns Left and a collapsed one aligns Right. The expander binds
            // IsMessageExpanded two-way, so when the user toggles it, the control moves as well.
            BindingOperations.SetBinding(this, HorizontalAlignmentProperty, binding);
        }

        /// <summary>
        /// Gets or sets Image
        /// </summary>
        public BitmapImage DispImage
        {
            get
            {
                return (BitmapImage)GetValue(DispImageProperty);
            }

            set
            {
                SetValue(DispImageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Text
        /// </summary>
        public string DispText
        {
            get
            {
                return (string)GetValue(DispTextProperty);
            }

            set
            {
                SetValue(DispTextProperty, value);
            }
        }

        /// <summary>
        /// On text changed
        /// </summary>
        /// <param name="sender">
        /// The sender of event.
        /// </param>
        /// <param name="args">
        /// The DependencyPropertyChangedEventArgs.
        /// </param>
        public static void OnDispTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var thisControl = sender as VALVARIAGuideMessageControl;
            // Null or empty text collapses the whole control, header image included, so an empty
            // message takes no layout space.
            if (args.NewValue == null || String.IsNullOrEmpty(args.NewValue.ToString()))
            {
                thisControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                thisControl.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the expander should be expanded or collapsed.
        /// </summary>
        public bool IsMessageExpanded
        {
            get
            {
                return (bool)GetValue(IsMessageExpandedProperty);
            }

            set
            {
                SetValue(IsMessageExpandedProperty, value);
            }
        }
        
        /// <summary>
        /// Closing the control.
        /// </summary>
        public void Closing()
        {
            // Clearing the bindings stops outside sources from updating the control after it
            // closes. DispImage is set to null to drop the image reference.
            BindingOperations.ClearBinding(this, DispImageProperty);
            BindingOperations.ClearBinding(this, DispTextProperty);
            DispImage = null;
        }
    }
}
