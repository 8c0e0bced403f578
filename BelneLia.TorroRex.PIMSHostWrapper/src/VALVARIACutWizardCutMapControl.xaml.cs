/*
 * Hosts a cut map grid in a wizard step and feeds it from a view model. Setting ViewModel makes it
 * the DataContext, calls BuildData on it and copies its Table into CutMapTable. The constructor
 * binds the grid's Table and ViewModel properties to this control's CutMapTable and ViewModel, so
 * changes to either flow into the grid.
 */
#region Using Directives

using System.Windows;
using System.Windows.Data;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;

#endregion

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using UIInfrastructureModule = BelneLia.TorroRex.UI.Infrastructure;

    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardCutMapControl.xaml
    /// </summary>
    public partial class VALVARIACutCrudesWizardCutMapControl
    {
        public VALVARIACutCrudesWizardCutMapControl()
        {
            // InitializeComponent must run first so that the named CutGrid element exists before
            // bindings are attached to it.
            this.InitializeComponent();

            // The FindAncestor source walks up from CutGrid to this control, so the grid follows
            // CutMapTable here rather than its own DataContext.
            BindingOperations.SetBinding(this.CutGrid, VALVARIACutCrudesCutMapGridControl.TableProperty, new Binding { RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(VALVARIACutCrudesWizardCutMapControl) }, Path = new PropertyPath("CutMapTable") });
            BindingOperations.SetBinding(this.CutGrid, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(VALVARIACutCrudesWizardCutMapControl) }, Path = new PropertyPath("ViewModel") });
            this.CutGrid.SetGridBinding("Table");
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public VALVARIACutCrudesCutMapViewModel ViewModel
        {
            get
            {
                return this.GetValue(ViewModelProperty) as VALVARIACutCrudesCutMapViewModel;
            }

            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null; OnViewModelChanged runs on each change of value, not when the same
        /// instance is assigned again.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIACutCrudesCutMapViewModel), typeof(VALVARIACutCrudesWizardCutMapControl),
            new UIPropertyMetadata(null, OnViewModelChanged));

        /// <summary>
        /// Registered only on this control type, so d is always this control.
        /// </summary>
        public static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIACutCrudesWizardCutMapControl viewModelContainer = d as VALVARIACutCrudesWizardCutMapControl;
            VALVARIACutCrudesCutMapViewModel viewModel = args.NewValue as VALVARIACutCrudesCutMapViewModel;

            // A null view model clears DataContext but leaves CutMapTable holding the previous
            // table.
            viewModelContainer.DataContext = viewModel;
            if (viewModel != null)
            {
                // BuildData runs before Table is read, so the table copied next reflects whatever
                // BuildData did.
                viewModel.BuildData();
                // Assigning CutMapTable updates the grid's Table through the binding set in the
                // constructor.
                viewModelContainer.CutMapTable = viewModel.Table;
            }
        }

        /// <summary>
        /// Gets or sets the cut map table.
        /// </summary>
        /// <value>
        /// The cut map table.
        /// </value>
        public DataTable CutMapTable
        {
            get
            {
                return this.GetValue(CutMapTableProperty) as DataTable;
            }
            set
            {
                this.SetValue(CutMapTableProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null until a non-null view model is assigned and supplies its table.
        /// </summary>
        public static readonly DependencyProperty CutMapTableProperty = DependencyProperty.Register("CutMapTable", typeof(DataTable), typeof(VALVARIACutCrudesWizardCutMapControl),
            new UIPropertyMetadata(null, OnCutMapTablePropertyChanged));

        private static void OnCutMapTablePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
