/*
 * Hosts an IValvariaViewModel in a WPF control and drives it only through its RunCommand method.
 * Assigning the ViewModel property makes the model the DataContext, fetches its towers into the
 * selector combobox, makes the first tower current, initializes the basis, updates the context and
 * passes the model to the data grid. Later combobox selections send UpdateContext with the chosen
 * tower's text.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.UI.Infrastructure;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Linq;

    public partial class VALVARIALightProductStepControl : UserControl
    {
        /// <summary>
        /// The selection handler is attached after InitializeComponent, so the combobox it uses
        /// already exists.
        /// </summary>
        public VALVARIALightProductStepControl()
        {
            this.InitializeComponent();

            // set the event handler
            this.SelectorCombobox.SelectionChanged += this.SelectorCombobox_SelectionChanged;
        }

        /// <summary>
        /// The change callback runs each time the property takes a different value, including when
        /// it is set to null.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIALightProductStepControl), new PropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Gets or sets VALVARIA ViewModel
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)this.GetValue(ViewModelProperty);
            }

            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIALightProductStepControl control = d as VALVARIALightProductStepControl;
            if (null != control)
            {
                // A null new value leaves the previous DataContext in place rather than clearing
                // it.
                if (e.NewValue != null)
                {
                    control.DataContext = e.NewValue;
                }

                // raise the event
                IValvariaViewModel oldValue = e.OldValue as IValvariaViewModel;
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldValue, newValue);
                control.InitializeCustomizedButtons();
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                this.DataContext = newValue;

                // RunCommand fills this object's Result, which is read back right after the call.
                VALVARIACommandGeneralResult getTowersCmdResult = new VALVARIACommandGeneralResult();
                newValue.RunCommand("GetTowers", getTowersCmdResult);

                // load towers
                List<string> itemsSource = getTowersCmdResult.Result as List<string>;
                // If Result is not a List<string>, the cast yields null and the combobox is left
                // with no items.
                SelectorCombobox.ItemsSource = itemsSource;
                // The three commands run only when at least one tower exists, in this order:
                // current tower, then basis, then context.
                if (null != itemsSource && itemsSource.Count > 0)
                {
                    // set first tower as current tower
                    newValue.RunCommand("SetCurrentTower", itemsSource.First());

                    // initialize basis
                    newValue.RunCommand("InitializeBasis", null);

                    // update the case context
                    newValue.RunCommand("UpdateContext", itemsSource.First());
                }

                // The grid gets the model even when no towers were returned.
                this.DataGrid.ViewModel = newValue;
            }
        }

        private void InitializeCustomizedButtons()
        {
        }

        /// <summary>
        /// Change case context
        /// </summary>
        private void SelectorCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedValue is null when nothing is selected, and then no command is sent.
            if (null != this.SelectorCombobox.SelectedValue)
            {
                this.ViewModel.RunCommand("UpdateContext", this.SelectorCombobox.SelectedValue.ToString());
            }
        }
    }
}
