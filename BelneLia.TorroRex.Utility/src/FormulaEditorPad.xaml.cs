/*
 * Builds the pad from its XAML, exposes the inner parameter control through a property and
 * forwards initialization to it. The IsExpanded dependency property refreshes update status when
 * the pad expands and announces every change through IsExpandedChanged.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for FormulaEditorPad.xaml
    /// </summary>
    public partial class FormulaEditorPad : UserControl
    {
        public VALVARIAPropertyParaControl PropertyParaControl { get; set; }
        public FormulaEditorPad()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the named PropertyParaControlPad
            // element that this property points at.
            PropertyParaControl = this.PropertyParaControlPad;
        }

        public void Initialize(IUnityContainer container,string PropertyParaString,string propName)
        {
            PropertyParaControl.Initialize(container, PropertyParaString, propName);
        }
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(FormulaEditorPad),
            new UIPropertyMetadata(false, OnIsExpandedChanged));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Runs on every change of IsExpanded. Only an expansion of an already initialized pad
        /// calls SetUpdateStatus with null, while the event is raised on collapses too.
        /// </summary>
        static void OnIsExpandedChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
        {
            var fep = dp as FormulaEditorPad;
            if (fep != null && fep.IsExpanded && fep.IsInitialized)
            {
                fep.SetUpdateStatus(null);
            }
            RoutedEventArgs newargs = new RoutedEventArgs(FormulaEditorPad.IsExpandedChangedEvent, fep);
            fep.RaiseEvent(newargs);
        }
        
    }
}
