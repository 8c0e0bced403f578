/*
 * Shows a colored swatch beside a description drawn through a data template, as a WPF user control
 * whose three dependency properties drive its named XAML parts. The constructor binds the swatch
 * background, the presenter's template and the presenter's content back to this control, so
 * setting BackgroundColor, DescriptionDataTemplate or Description updates the visuals. If no
 * template is supplied, descriptions appear as large red text. Closing removes the bindings and
 * part references and is meant to be the last call on an instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAColorDescriptionColorItemControl.xaml
    /// </summary>
    public partial class VALVARIAColorDescriptionColorItemControl : UserControl
    {
        /// <summary>
        /// Null by default, so the swatch has no background until a brush is set.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(VALVARIAColorDescriptionColorItemControl), new PropertyMetadata(null));

        /// <summary>
        /// GetDefaultTemplate runs once when the type is initialized, so every instance without its
        /// own template shares that one DataTemplate object as its default value.
        /// </summary>
        public static readonly DependencyProperty DescriptionDataTemplateProperty =
            DependencyProperty.Register("DescriptionDataTemplate", typeof(DataTemplate), typeof(VALVARIAColorDescriptionColorItemControl), new PropertyMetadata(GetDefaultTemplate()));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(object), typeof(VALVARIAColorDescriptionColorItemControl), new PropertyMetadata(null));

        public VALVARIAColorDescriptionColorItemControl()
        {
            // Must run first because it creates ColorTextBlock and DescriptionContentPresenter,
            // which the lines below reference.
            InitializeComponent();
            DescriptionContentPresenter.DataContextChanged += DescriptionContentPresenter_DataContextChanged;
          
            // FindAncestor with this control's type finds the nearest enclosing instance, which
            // for these inner parts is this control once they are in the visual tree.
            BindingOperations.SetBinding(ColorTextBlock, TextBlock.BackgroundProperty, new Binding()
            {
                RelativeSource = new RelativeSource()
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(VALVARIAColorDescriptionColorItemControl)
                },
                Path = new PropertyPath("BackgroundColor")
            });

            BindingOperations.SetBinding(DescriptionContentPresenter, ContentPresenter.ContentTemplateProperty, new Binding()
            {
                RelativeSource = new RelativeSource()
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(VALVARIAColorDescriptionColorItemControl)
                },
                Path = new PropertyPath("DescriptionDataTemplate")
            });

            BindingOperations.SetBinding(DescriptionContentPresenter, ContentPresenter.ContentProperty, new Binding()
            {
                RelativeSource = new RelativeSource()
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(VALVARIAColorDescriptionColorItemControl)
                },
                Path = new PropertyPath("Description")
            });

        }

        private void DescriptionContentPresenter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public DataTemplate DescriptionDataTemplate
        {
            get { return (DataTemplate)GetValue(DescriptionDataTemplateProperty); }
            set { SetValue(DescriptionDataTemplateProperty, value); }
        }


        /// <summary>
        /// The elements must be in the WPF presentation namespace so XamlReader can map
        /// DataTemplate and TextBlock. The TextBlock binds to the whole data item, so a string
        /// description "Crude A" is shown as that text.
        /// </summary>
        static DataTemplate GetDefaultTemplate()
        {
            XNamespace presentationNamespace = @"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            var xmldoc = new XElement(presentationNamespace + "DataTemplate");
            var textBlock = new XElement(presentationNamespace + "TextBlock",
                new XAttribute("Text", "{Binding Path=.}"),
                new XAttribute("Foreground", "Red"),
                new XAttribute("FontSize", "30"));
            xmldoc.Add(textBlock);
            return XamlReader.Load(xmldoc.CreateReader()) as DataTemplate;
        }
        public object Description
        {
            get { return GetValue(DescriptionProperty); }
            set 
            { 
                SetValue(DescriptionProperty, value);
                
            }
        }

        /// <summary>
        /// Removes the inner bindings and any bindings a host set on the three public properties,
        /// then drops the part references. A second call would fail on the null presenter, so call
        /// it once, when the control is discarded.
        /// </summary>
        public void Closing()
        {
            DescriptionContentPresenter.DataContextChanged -= DescriptionContentPresenter_DataContextChanged;
            BindingOperations.ClearBinding(ColorTextBlock, TextBlock.BackgroundProperty);
            BindingOperations.ClearBinding(DescriptionContentPresenter, ContentPresenter.ContentTemplateProperty);
            BindingOperations.ClearBinding(DescriptionContentPresenter, ContentPresenter.ContentProperty);
            BindingOperations.ClearBinding(this, DescriptionProperty);
            BindingOperations.ClearBinding(this, DescriptionDataTemplateProperty);
            BindingOperations.ClearBinding(this, BackgroundColorProperty);
            ColorTextBlock = null;
            DescriptionContentPresenter = null;
        }
    }
}
