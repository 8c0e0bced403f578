/*
 * A WPF user control that edits the lower and upper bounds of a regression parameter over a grid
 * cell. When its data context becomes a VALVARIADataTag carrying VALVARIARegressionData, the two
 * masked editors are filled from the parameter's bounds. Each text change re-checks both editors
 * and enables Apply only when both parse and the lower bound is below the upper. Apply writes
 * changed bounds back to the parameter, raises InputChanged, clears the editors and raises
 * HideControl with a commit flag; the hide button and Hide raise HideControl the same way. The
 * adorned cell is held in a dependency property whose change handler moves the keyboard handlers
 * from the old cell to the new one.
 */
namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using BelneLia.TorroRex;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Infragistics.Windows.Editors;
    using BelneLia.TorroRex.GridControls;
    using System.Globalization;

    /// <summary>
    /// Interaction logic for VALVARIAMolecularRegressionControl.xaml
    /// </summary>
    public partial class VALVARIAMolecularRegressionControl : UserControl, IValvariaCompositeControl
    {
        /// <summary>
        /// Because AdorningCell is a dependency property, every assignment, whether from code or a
        /// binding, passes through OnAdorningCellChanged, which re-hooks the cell's input handlers.
        /// </summary>
        public static readonly DependencyProperty AdorningCellProperty =
            DependencyProperty.Register("AdorningCell", typeof(GridControlCell), typeof(VALVARIAMolecularRegressionControl),
            new UIPropertyMetadata(null, OnAdorningCellChanged));

        /// <summary>
        /// Holds lbValue's border brush as loaded from the markup. ClearSetting and the text
        /// handler put both editors back to this brush after marking them red.
        /// </summary>
        private Brush DefaultBorderBrush = null;

        /// <summary>
        /// Holds lbValue's foreground as loaded from the markup.
        /// </summary>
        private Brush ForeGrounddefaultBrush = null;

        public VALVARIAMolecularRegressionControl()
        {
            InitializeComponent();
            // Both brushes must be read after InitializeComponent, because lbValue exists only
            // once the markup has loaded.
            DefaultBorderBrush = this.lbValue.BorderBrush;
            ForeGrounddefaultBrush = this.lbValue.Foreground;
           
            this.DataContextChanged += VALVARIAMolecularRegressionControl_DataContextChanged;

            // The mask accepts up to 16 characters of sign, digits, exponent letters and the
            // current UI culture's decimal separator, so values such as -1.2E3 can be typed.
            // Apply and the text handler parse the bounds with the UI culture too.
            this.ubValue.Mask = "{char:16:-+0-9eE" + CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator + "}";
            this.lbValue.Mask = "{char:16:-+0-9eE" + CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator + "}";
            Loaded += VALVARIAPropertyParameterControl_Loaded;
        }
        /// <summary>
        /// Focus is set through the dispatcher so it runs after the current load pass. It makes
        /// this control the focused element inside the cell's focus scope, and nothing happens when
        /// no cell is set.
        /// </summary>
        private void VALVARIAPropertyParameterControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (AdorningCell != null)
            {
                Dispatcher.BeginInvoke(new Action(() => FocusManager.SetFocusedElement(this.AdorningCell, this)), DispatcherPriority.Normal);
            }
        }
        private void VALVARIAPropertyParameterControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #region Ibind Properties

        public GridControlCell AdorningCell
        {
            get
            {
                return (GridControlCell)GetValue(AdorningCellProperty);
            }
            set
            {
                SetValue(AdorningCellProperty, value);
            }
        }

        #endregion

        #region Ibind Methods

        private static void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAMolecularRegressionControl).OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);
        }


        /// <summary>
        /// The old cell is unhooked before the new one is hooked, so a control moved between cells
        /// reacts only to keys from its current cell. A null on either side is skipped.
        /// </summary>
        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell)
        {
            if (oldcell != null)
            {
                oldcell.PreviewTextInput -= AdorningCell_PreviewTextInput;
                oldcell.PreviewKeyDown -= AdorningCell_PreviewKeyDown;
            }

            if (newcell != null)
            {
                newcell.PreviewTextInput += AdorningCell_PreviewTextInput;
                newcell.PreviewKeyDown += AdorningCell_PreviewKeyDown;
            }
        }
        private void AdorningCell_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            
        }

        /// <summary>
        /// Space is marked handled in the tunnelling preview phase, so handlers later in the route,
        /// in the cell or below it, do not process that key.
        /// </summary>
        private void AdorningCell_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }
        #endregion

        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;





        /// <summary>
        /// Closes without committing and then empties the editors. Here the sender passed to
        /// HideControl is the button, not the control.
        /// </summary>
        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.HideControl != null)
            {
                this.HideControl(sender, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = false
                });
            }
            ClearSetting();
        }

        /// <summary>
        /// The editors are cleared before the data context is set. A new context without regression
        /// data leaves the fields untouched, so without this step the previous values would remain.
        /// </summary>
        public void InitializeControl(object datacontext)
        {
            ClearSetting();
            this.DataContext = datacontext;

        }

        /// <summary>
        /// Works like the hide button, except the caller chooses the commit flag and the control
        /// itself is the sender.
        /// </summary>
        public void Hide(bool isAcceptChange)
        {
            if (this.HideControl != null)
            {
                this.HideControl(this, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = isAcceptChange
                });
            }
            ClearSetting();
        }

        void VALVARIAMolecularRegressionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                VALVARIADataTag tag = e.NewValue as VALVARIADataTag;

                // Only a VALVARIADataTag whose CustomizedObject is VALVARIARegressionData with a
                // non-null Param fills the editors; any other data context leaves the fields as
                // they were.
                if (tag != null && tag.CustomizedObject != null && tag.CustomizedObject is VALVARIARegressionData && (tag.CustomizedObject as VALVARIARegressionData).Param != null)
                {
                    IValvariaAssayMCParamBase Q = (tag.CustomizedObject as VALVARIARegressionData).Param;
                    // A bound within TOL of FEMPTY is shown as an empty editor. Any other value is
                    // shown as a number.
                    if (Math.Abs(Q.LowerBound - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                    {
                        lbValue.Value = Q.LowerBound;
                    }
                    else
                    {
                        lbValue.Text = null; ;
                    }
                    if (Math.Abs(Q.UpperBound - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                    {
                        ubValue.Value = Q.UpperBound;
                    }
                    else
                    {
                        ubValue.Text = null; ;
                    }

                }
            }

        }

        /// <summary>
        /// Empties both editors and restores their borders. It runs after Hide, after the hide
        /// button and after Apply, and before a new data context is set.
        /// </summary>
        public void ClearSetting()
        {
            lbValue.Text = null;
            ubValue.Text = null;
            Brush b = this.ForeGrounddefaultBrush;
            ubValue.BorderBrush = DefaultBorderBrush;
            lbValue.BorderBrush = DefaultBorderBrush;
        }

        /// <summary>
        /// UpdateDataToEngine reads the editors' text, so ClearSetting must run after it. Clearing
        /// first would make both bounds parse as empty. HideControl is raised with commit set
        /// whether or not the bounds were written.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIADataTag tag = this.DataContext as VALVARIADataTag;

            if (tag != null && tag.CustomizedObject != null && tag.CustomizedObject is VALVARIARegressionData && (tag.CustomizedObject as VALVARIARegressionData).Param != null)
            {
                IValvariaAssayMCParamBase Q = (tag.CustomizedObject as VALVARIARegressionData).Param;
                UpdateDataToEngine(Q);
            }
            ClearSetting();
            if (this.HideControl != null)
            {
                this.HideControl(sender, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = this.AdorningCell,
                    isCommitChange = true
                });
            }
            
        }

        public event EventHandler<RegressionControlInputChangedArgs> InputChanged;
        /// <summary>
        /// Parses both editors with the UI culture, the same culture used for the mask's decimal
        /// separator. A text that fails to parse yields 0, because TryParse sets its out value to
        /// 0. For example, with current bounds 1000 and 5000 and texts "1e3" and "6000", the lower
        /// bound parses equal and the upper bound differs, so both are assigned and InputChanged is
        /// raised.
        /// </summary>
        private void UpdateDataToEngine( IValvariaAssayMCParamBase MCParameter)
        {

            try
            {
                double currentLowerBound = MCParameter.LowerBound;
                double currentUpperBound = MCParameter.UpperBound;

                double newLower, newUpper;
                double.TryParse(lbValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out newLower);
                double.TryParse(ubValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out newUpper);

                // If the lower bound is greater than the upper, for example 2.5 and 1, both bounds
                // stay unchanged and no event is raised. Equal bounds pass this check, though the
                // text handler keeps Apply disabled for them.
                if (newLower > newUpper)
                {
                    return;
                }


                // Both bounds are written together, and only when at least one of them differs.
                // Unchanged input therefore raises no InputChanged.
                if (currentLowerBound != newLower ||
                    currentUpperBound != newUpper)
                {
                    MCParameter.LowerBound = newLower;
                    MCParameter.UpperBound = newUpper;
                    if (this.InputChanged != null)
                    {
                        InputChanged(this, new RegressionControlInputChangedArgs() { AdorningCell = AdorningCell, isCommitChange = true });
                    }

                }
            }
            catch (Exception e)
            { }
        }

        public void EnableElement(bool isEnable, string name)
        {
            // no work here

        }

        /// <summary>
        /// Runs three checks in order. It resets each editor's border and turns it red if that
        /// editor is empty, then parses both values. Only the last step enables Apply, so an empty
        /// or unparsable field always leaves Apply disabled.
        /// </summary>
        private void ubValue_TextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            Brush disableBrush = System.Windows.Media.Brushes.DimGray;
            Brush areienableBrush = this.ForeGrounddefaultBrush;
            Brush borerredBrush = System.Windows.Media.Brushes.Red;
            try
            {
                lbValue.BorderBrush = DefaultBorderBrush;
                if (string.IsNullOrEmpty(lbValue.Text))
                {
                    ApplyButton.IsEnabled = false;
                    lbValue.BorderBrush = borerredBrush;
                }
            }
            catch (System.Exception ex)
            {
                ApplyButton.IsEnabled = false;
                lbValue.BorderBrush = borerredBrush;
            }
            
            try
            {
                ubValue.BorderBrush = DefaultBorderBrush;
                if (string.IsNullOrEmpty(ubValue.Text))
                {
                    ApplyButton.IsEnabled = false;
                    ubValue.BorderBrush = borerredBrush;
                }
            }
            catch (System.Exception ex)
            {
                ApplyButton.IsEnabled = false;
                ubValue.BorderBrush = borerredBrush;
            }
            

            try
            {
               
                double lb;
                double ub;
                bool lbParsed = double.TryParse(lbValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out lb);
                bool ubParsed = double.TryParse(ubValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out ub);
                // The comparison is strict. Lower "3" with upper "2", or "2" with "2", disables
                // Apply and marks both editors red, while "1" with "2" enables it.
                if (lbParsed && ubParsed && lb < ub)
                {
                    ApplyButton.IsEnabled = true;

                }
                else
                {
                    ApplyButton.IsEnabled = false;
                    lbValue.BorderBrush = borerredBrush;
                    ubValue.BorderBrush = borerredBrush;
                }
            }
            catch (System.Exception ex)
            {
                ApplyButton.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Carries the cell and the commit flag for InputChanged. This control always raises it with
    /// the commit flag set to true.
    /// </summary>
    public class RegressionControlInputChangedArgs : RoutedEventArgs
    {
        public GridControlCell AdorningCell { get; set; }

        public bool isCommitChange { get; set; }
    }

    /// <summary>
    /// A named list of properties. The constructor creates the list, so Properties is not null
    /// unless a caller assigns null.
    /// </summary>
    public class VALVARIAPropertyGroup
    {
        public VALVARIAPropertyGroup()
        {
            this.Properties = new List<VALVARIAProperty>();
        }

        public string Name { get; set; }

        public List<VALVARIAProperty> Properties { get; set; }
    }

    public class VALVARIAProperty
    {
        public string Name { get; set; }
    }

}
