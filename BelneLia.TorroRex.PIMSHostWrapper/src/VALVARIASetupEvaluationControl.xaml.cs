/*
 * Edits an evaluation's setup through a view model and starts the evaluation run. When the
 * ViewModel dependency property changes, a VALVARIASetupEvaluationViewModel becomes the
 * DataContext and builds its data, and the combo editors are then reselected from its RefCase,
 * Period and SelectedCrudeUnits strings. The combo editor handlers write user choices back into
 * those same properties, with several crude units joined by semicolons. Text box handlers strip
 * spaces from the PIMS tag as it is typed and validate it when focus leaves. After a successful
 * run, the run button refreshes the results and enables and focuses the results tab of the
 * enclosing VALVARIAEvaluationControl.
 */
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics;
using Infragistics.Controls.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIASetupEvaluationControl : UserControl
    {
        /// <summary>
        /// Registered with OnViewModelChanged, so each change of value, whether from code or a
        /// binding, goes through ViewModelChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(IValvariaViewModel), typeof(VALVARIASetupEvaluationControl), new UIPropertyMetadata(null, OnViewModelChanged));

        public VALVARIASetupEvaluationControl()
        {
            InitializeComponent();
            // The property grid's own ViewModel property is bound to this control's, so the grid
            // always sees the same view model; the grid binding path given next also starts at
            // ViewModel.
            BindingOperations.SetBinding(this.PropertyGrid, VALVARIACompositeEditorControl.ViewModelProperty, new Binding()
            {
                Source = this,
                Path   = new PropertyPath("ViewModel")
            });
            this.PropertyGrid.SetGridBinding("ViewModel.LibraryAssayPropertyTable");
        }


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

        /// <summary>
        /// Static change callback for ViewModelProperty; it forwards the old and new values, cast
        /// to IValvariaViewModel, to the instance method.
        /// </summary>
        public static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = d as VALVARIASetupEvaluationControl;
            ctrl.ViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
        }

        /// <summary>
        /// Only a VALVARIASetupEvaluationViewModel is adopted as DataContext and built; assigning
        /// the same instance back to ViewModel does not raise the callback again because the value
        /// is unchanged.
        /// </summary>
        public void ViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            var newViewModel = newValue as VALVARIASetupEvaluationViewModel;
            if (newViewModel != null)
            {
                this.DataContext = newViewModel;
                this.ViewModel      = newViewModel;
                newViewModel.BuildData();
            }
            // Runs even when the new view model is not the setup type; it only skips the work when
            // ViewModel is null.
            InitializeComboEditorSelection();
        }


        /// <summary>
        /// Does nothing if PIMS communication cannot run; otherwise the clicked button stays
        /// disabled for the whole run and the finally block enables it again, also after the early
        /// return on a wrong view model type.
        /// </summary>
        private void RunEvaluationButton_Click(object sender, RoutedEventArgs e)
        {
            if (!AFAMPIMSServiceProxy.canExecutePIMSCommunication())
            {
                return;
            }
            try
            {
                var temButton = e.OriginalSource as Button;
                temButton.IsEnabled = false;
                if (this.ViewModel == null || (!(this.ViewModel is VALVARIASetupEvaluationViewModel)))
                {
                    return;
                }

                if (((VALVARIASetupEvaluationViewModel)this.ViewModel).RunEvaluation())
                {
                    ((((VALVARIASetupEvaluationViewModel)this.ViewModel).Parent as VALVARIAEvaluationViewModel)
                        .ResultsViewModel as VALVARIAResultsViewModel).UpdateResults();
                    // Walks up the logical parent chain until a VALVARIAEvaluationControl is
                    // found; if none is found the loop ends with null and the results tab is left
                    // alone.
                    var ctrl = this.Parent as FrameworkElement;
                    while (ctrl != null)
                    {
                        if ((ctrl is VALVARIAEvaluationControl))
                        {
                            break;
                        }
                        ctrl = ctrl.Parent as FrameworkElement;
                    }

                    if (null != ctrl)
                    {
                        var evaluationView =  this.ViewModel as VALVARIASetupEvaluationViewModel;
                        var evaluation     = evaluationView.Parent as VALVARIAEvaluationViewModel;
                        // The results tab is enabled and its image shown before the tab is
                        // focused, so focus lands on a usable tab.
                        evaluation.ResultstabEnabled   = true;
                        evaluation.ResultsImageVisbility = Visibility.Visible;
                        (ctrl as VALVARIAEvaluationControl).ResultsTab.Focus();
                    }
                }
            }
            finally
            {
                (e.OriginalSource as Button).IsEnabled = true;
            }
        }

        /// <summary>
        /// Return or Tab moves focus on to the next element in tab order.
        /// </summary>
        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            var temptextbox = sender as TextBox;
            if (null == temptextbox)
            {
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                temptextbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Removes spaces after every key release and keeps the caret in place where it can; for
        /// example "AB C" with the caret at 4 becomes "ABC" with the caret at the end (3), while a
        /// caret at 2 stays at 2.
        /// </summary>
        private void tb_PIMSTag_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var temptextbox = sender as TextBox;
            if (null == temptextbox)
            {
                return;
            }

            int  selectionStart     = temptextbox.SelectionStart;
            string temStr = temptextbox.Text;
            if (temStr.Contains(" "))
            {
                temStr = temStr.Replace(" ", "");
            }
            temptextbox.Text = temStr;
            if (selectionStart >= temStr.Length)
            {
                temptextbox.Select(temStr.Length, 0);
            }
            else
            {
                temptextbox.SelectionStart = selectionStart;
            }
        }

        /// <summary>
        /// Checks the space-free text once focus leaves; empty text is accepted as it is, and an
        /// invalid tag shows a message quoting the text as typed, then puts back the view model's
        /// current PIMSCode.
        /// </summary>
        private void tb_PIMSTag_LostFocus(object sender, RoutedEventArgs e)
        {
            var temptextbox = sender as TextBox;
            if (null == temptextbox)
            {
                return;
            }
            string temStr = temptextbox.Text.Replace(" ", "");
            if (string.IsNullOrEmpty(temStr))
            {
                return;
            }
            if (!(this.ViewModel is VALVARIASetupEvaluationViewModel))
            {
                return;
            }

            if (!(this.ViewModel as VALVARIASetupEvaluationViewModel).IsValidPimsCode(temStr))
            {
                MessageBox.Show(string.Format(VALVARIAShellResource.Message_InvalidPIMSTag, temptextbox.Text),
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                temptextbox.Text = (this.ViewModel as VALVARIASetupEvaluationViewModel).PIMSCode;
            }
        }

        /// <summary>
        /// Joins the names of all selected items with semicolons, for example "U1" and "U2" give
        /// "U1;U2", and no selection gives an empty string; InitializeSelectitems splits on the
        /// same separator.
        /// </summary>
        private void XamComboEditor_SelectionChanged(object sender, EventArgs e)
        {
            var temXamComboEditor = sender as XamComboEditor;
            if (null == temXamComboEditor)
            {
                return;
            }

            var selectFeedUnit = string.Empty;
            foreach (var item in temXamComboEditor.SelectedItems)
            {
                if (!string.IsNullOrEmpty(selectFeedUnit))
                {
                    selectFeedUnit += ";";
                }
                selectFeedUnit += ((ObjectWrapper)item).Name;
            }

            var view = this.ViewModel as VALVARIASetupEvaluationViewModel;
            view.SelectedCrudeUnits = selectFeedUnit;
        }

        /// <summary>
        /// A missing or non-ObjectWrapper selection clears RefCase to null rather than keeping the
        /// previous case.
        /// </summary>
        private void XamComboEditor_CaseSelectionChanged(object sender, EventArgs e)
        {
            var temXamComboEditor = sender as XamComboEditor;
            if (null == temXamComboEditor)
            {
                return;
            }
            if (!(temXamComboEditor.SelectedItem is ObjectWrapper))
            {
                (this.ViewModel as VALVARIASetupEvaluationViewModel).RefCase = null;
                return;
            }
            (this.ViewModel as VALVARIASetupEvaluationViewModel).RefCase = ((ObjectWrapper)temXamComboEditor.SelectedItem).Name;
        }

        /// <summary>
        /// Same rule as for the case editor: without an ObjectWrapper selection, Period becomes
        /// null.
        /// </summary>
        private void XamComboEditor_PeriodSelectionChanged(object sender, EventArgs e)
        {
            var temXamComboEditor = sender as XamComboEditor;
            if (null == temXamComboEditor)
            {
                return;
            }
            if (!(temXamComboEditor.SelectedItem is ObjectWrapper))
            {
                (this.ViewModel as VALVARIASetupEvaluationViewModel).Period = null;
                return;
            }
            (this.ViewModel as VALVARIASetupEvaluationViewModel).Period = ((ObjectWrapper)temXamComboEditor.SelectedItem).Name;
        }

        /// <summary>
        /// Restores the three editors from the view model's stored strings, so the visible
        /// selection matches the view model after it is replaced.
        /// </summary>
        private void InitializeComboEditorSelection()
        {
            if (null == this.ViewModel)
            {
                return;
            }

            InitializeSelectitem(RefCaseComboEditor, (this.ViewModel as VALVARIASetupEvaluationViewModel).RefCase);

            InitializeSelectitem(PeriodComboEditor, (this.ViewModel as VALVARIASetupEvaluationViewModel).Period);

            InitializeSelectitems(CrudeUnitcomboEditor, (this.ViewModel as VALVARIASetupEvaluationViewModel).SelectedCrudeUnits);
        }

        /// <summary>
        /// Only adds selections: each item whose Name appears in the semicolon-separated list is
        /// selected if not already, and items already selected but not in the list stay selected.
        /// </summary>
        private void InitializeSelectitems(XamComboEditor comboEditor, string selectValue)
        {
            if (string.IsNullOrEmpty(selectValue) || comboEditor.ItemsSource == null)
            {
                return;
            }
            var names = selectValue.Split(';');
            foreach (var item in comboEditor.ItemsSource.Cast<ObjectWrapper>().Where(w => names.Contains(w.Name)).ToList())
            {
                if (!comboEditor.SelectedItems.Contains(item))
                {
                    comboEditor.SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Selects the first item whose Name matches exactly (case-sensitive) by setting
        /// SelectedIndex to its position, for example items A, B, C with "B" give index 1; if
        /// nothing matches the selection is left unchanged.
        /// </summary>
        private void InitializeSelectitem(XamComboEditor comboEditor, string selectValue)
        {
            if (string.IsNullOrEmpty(selectValue))
            {
                return;
            }
            if (comboEditor.ItemsSource == null || (comboEditor.ItemsSource as IEnumerable<ObjectWrapper>).Count() == 0)
            {
                return;
            }
            var index = 0;
            foreach (var item in comboEditor.ItemsSource)
            {
                if (!string.Equals(((ObjectWrapper)item).Name, selectValue))
                {
                    index++;
                    continue;
                }
                comboEditor.SelectedIndex = index;
                break;
            }
        }
    }
}
