/*
 * A message window whose detail text stays hidden until the user clicks a link, which toggles it
 * between shown and hidden; OK simply closes the window. The window binds to its own dependency
 * properties, so setting DetailInformation from code updates the displayed text.
 */
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// VALVARIADetailMessageControl.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIADetailMessageControl : Window
    {
        /// <summary>
        /// Defaults to an empty string, so the detail area has no text until it is set.
        /// </summary>
        public static readonly DependencyProperty DetailInformationProperty = DependencyProperty.Register(
            "DetailInformation",
            typeof(string),
            typeof(VALVARIADetailMessageControl),
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Starts collapsed, so the details are hidden until the first toggle.
        /// </summary>
        public static readonly DependencyProperty DetailInformationVisibilityProperty =
            DependencyProperty.Register("DetailInformationVisibility",
            typeof(Visibility), typeof(VALVARIADetailMessageControl), new UIPropertyMetadata(Visibility.Collapsed));

        public VALVARIADetailMessageControl()
        {
            InitializeComponent();
            // Using the window as its own data context lets bindings reach DetailInformation and
            // DetailInformationVisibility directly.
            this.DataContext = this;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any state other than Collapsed, including Hidden, switches to Collapsed.
        /// </summary>
        private void hl_Site_Click(object sender, RoutedEventArgs e)
        {
            if (this.DetailInformationVisibility == Visibility.Collapsed)
            {
                this.DetailInformationVisibility = Visibility.Visible;
            }
            else
            {
                this.DetailInformationVisibility = Visibility.Collapsed;
            }
        }

        public string DetailInformation
        {
            get { return (string)this.GetValue(DetailInformationProperty); }
            set { this.SetValue(DetailInformationProperty, value); }
        }

        public Visibility DetailInformationVisibility
        {
            get { return (Visibility)this.GetValue(DetailInformationVisibilityProperty); }
            set { this.SetValue(DetailInformationVisibilityProperty, value); }
        }
    }
}
