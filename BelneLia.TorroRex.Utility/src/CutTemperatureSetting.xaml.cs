/*
 * Collects a new cut's name plus its lower and upper temperature bounds, where each bound is
 * either a number in the cut table's temperature unit or the word IBP or FBP, and validates them
 * before the hosting window may close. On load, the lower bound is prefilled with the last
 * existing cut's upper temperature, so a new cut continues where the previous one ended; if that
 * cut already ends at FBP, both bounds are cleared instead. CanClose runs its checks in a fixed
 * order and stops at the first failure, showing a warning, and ends with HasDuplicatedCut
 * comparing the entered pair against every existing cut. The temperature unit comes from the first
 * cut, falling back to the case's current temperature unit, so Case must be assigned before
 * CutsTable whenever the table is empty or its first cut has no unit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;


namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for CutTemperatureSetting.xaml
    /// </summary>
    public partial class CutTemperatureSetting : UserControl,IValvariaGenericWindowContent
    {
        private IValvariaPropertiesForCutsTable _cutsTable = null;
        private bool _isFromBackBlendingHS = false;
        
        /// <summary>
        /// Starts with the IBP to FBP range and a localized default name; the Loaded handler may
        /// replace these once CutsTable is known.
        /// </summary>
        public CutTemperatureSetting()
        {
            InitializeComponent();
            LT.Text = "IBP";
            UT.Text = "FBP";
            EditableText.Text = VALVARIABasicScreensResource.TextNewCut; 
            this.Loaded += new RoutedEventHandler(CutTemperatureSetting_Loaded);

            // All three editors select their whole text when editing starts, so typing replaces
            // the default rather than appending to it.
            EditableText.EditModeStarted += new EventHandler<Infragistics.Windows.Editors.Events.EditModeStartedEventArgs>(TextBox_EditModeStarted);
            LT.EditModeStarted += new EventHandler<Infragistics.Windows.Editors.Events.EditModeStartedEventArgs>(TextBox_EditModeStarted);
            UT.EditModeStarted += new EventHandler<Infragistics.Windows.Editors.Events.EditModeStartedEventArgs>(TextBox_EditModeStarted);
        }

        void TextBox_EditModeStarted(object sender, Infragistics.Windows.Editors.Events.EditModeStartedEventArgs e)
        {
          (sender as XamTextEditor).SelectAll();
        }

        private void CutTemperatureSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The unit is resolved only when a table is set, because GetCutTemperatureUnit reads
            // CutsTable without a null check.
            IValvariaUnitValue unit = (CutsTable != null) ? GetCutTemperatureUnit() : null;

            if ((CutsTable != null) && (CutsTable.Cuts.Cuts.Count() > 0))
            {
                IValvariaCutDescription cut = CutsTable.Cuts.Cuts.Last();
                // Compares SI values, so the predefined FBP marker is recognised whatever display
                // unit the cut uses.
                if (cut.UpperTemperature.ValueSI != VALVARIAPreDefineValue.FBP)
                {
                    string lowertemp = cut.UpperTemperature.GetValueStringInUnits(unit);
                    LT.Text = lowertemp;
                }
                else
                {
                    LT.Text = "";
                    UT.Text = "";
                }
            }
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public bool IsCheckDuplicateName { get; set; }

        public bool CanClose()
        {
          // In back-blending mode, the untouched default pair IBP and FBP is rejected before any
          // other check runs.
          if (IsFromBackBlendingHS && LT.Text.Equals("IBP") && UT.Text.Equals("FBP"))
          {
            MessageBox.Show("IBP and FBP cannot be the value for this cut data at the same time, please enter other values and try it again!", VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
          }
            
            if (string.IsNullOrEmpty(EditableText.Text) || string.IsNullOrEmpty(LT.Text) || string.IsNullOrEmpty(UT.Text))
            {
                MessageBox.Show(VALVARIAShellResource.Message_FillAllField, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            double dblValue;

            // CutsTable must be set when this flag is true, because the loop reads it directly;
            // the name comparison is ordinal and case-sensitive, so "Light" and "light" are
            // treated as different names.
            if (IsCheckDuplicateName)
            {
                foreach (var cutCheck in CutsTable.Cuts.Cuts)
                {
                    if(String.Equals(EditableText.Text, cutCheck.Name))
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageDuplicateCutName, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }

            // The IBP and FBP keywords are matched case-sensitively, so "ibp" must parse as a
            // number or the check fails.
            if (!("IBP".Equals(LT.Text)) && !("FBP".Equals(LT.Text)))
            {
                if (!double.TryParse(LT.Text, out dblValue))
                {
                    MessageBox.Show(VALVARIAShellResource.Message_DoubleValueNeeded, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    LT.Focus();
                    LT.SelectAll();
                    return false;
                }
            }

            if (!("IBP".Equals(UT.Text)) && !("FBP".Equals(UT.Text)))
            {
                if (!double.TryParse(UT.Text, out dblValue))
                {
                    MessageBox.Show(VALVARIAShellResource.Message_DoubleValueNeeded, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    UT.Focus();
                    UT.SelectAll();
                    return false;
                }
            }

            // Rejects reversed keyword bounds such as a lower bound of FBP or an upper bound of
            // IBP; a mixed pair like IBP to 350 passes this check and the numeric ordering check
            // below.
            if (LT.Text.Equals("FBP") || UT.Text.Equals("IBP"))
            {
                MessageBox.Show(VALVARIAShellResource.Message_GreaterInitialTemperature, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            string lt = LT.Text;
            string ut = UT.Text;
            double db1, db2;
            // Ordering is checked only when both bounds are numbers: 200 to 150 fails, and so does
            // 150 to 150 because the test is >=. Both numbers are then reformatted with the
            // Temperature property's display format, so the duplicate check sees them formatted
            // the same way as stored values.
            if (double.TryParse(LT.Text, out db1) && double.TryParse(UT.Text, out db2))
            {
                if (db1 >= db2)
                {
                    MessageBox.Show(VALVARIAShellResource.Message_GreaterInitialTemperature, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                IValvariaUnitValue unit = GetCutTemperatureUnit();
                IValvariaPropertyList propertyList = Container.Resolve<IValvariaPropertyList>();
                IValvariaProperty property = propertyList.Find("Temperature");
                lt = VALVARIAUtility.GetFormatDisplayValue(db1, VALVARIAUtility.GetPropertyValueFormat(property));
                ut = VALVARIAUtility.GetFormatDisplayValue(db2, VALVARIAUtility.GetPropertyValueFormat(property));
            }

            if (HasDuplicatedCut(lt, ut))
            {
                MessageBox.Show(VALVARIAShellResource.Message_NoDuplicatedCut, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        public Control GetUI()
        {
            return this;
        }

        public IValvariaCase Case { get; set; }

        /// <summary>
        /// The setter dereferences the new value, so null cannot be assigned; it also shows the
        /// resolved unit name next to both bounds.
        /// </summary>
        public IValvariaPropertiesForCutsTable CutsTable
        {
            get
            {
                return _cutsTable;
            }
            set
            {
                _cutsTable = value;
                if ((_cutsTable.Cuts.Cuts.Count() > 0) && (_cutsTable.Cuts[0].TemperatureUnit != null))
                {
                    LowerUnit.Content = _cutsTable.Cuts[0].TemperatureUnit.Name;
                    UpperUnit.Content = _cutsTable.Cuts[0].TemperatureUnit.Name;
                }
                else
                {
                    LowerUnit.Content = Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
                    UpperUnit.Content = Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
                }
            }
        }

        /// <summary>
        /// Converts each existing cut's bounds into the display unit and passes both the number and
        /// its special-value string to EqualsCutTemp. A cut counts as a duplicate only when both
        /// its lower and upper bounds match; matching one bound alone is allowed. With no table,
        /// this always returns false.
        /// </summary>
        public bool HasDuplicatedCut(string lt, string ut)
        {
            if (CutsTable == null)
            {
                return false;
            }

            var unit = GetCutTemperatureUnit();
            foreach(IValvariaCutDescription cut in CutsTable.Cuts.Cuts)
            {
                double valueInst = cut.LowerTemperature.GetValueInUnits(unit);
                string st = VALVARIAUtility.ConvertSpecialValueToString(valueInst);
                double valueIns = cut.UpperTemperature.GetValueInUnits(unit);
                string sn = VALVARIAUtility.ConvertSpecialValueToString(valueIns);

                bool sameTemLT = VALVARIAUtility.EqualsCutTemp(lt, valueInst, st);
                bool sameTemUT = VALVARIAUtility.EqualsCutTemp(ut, valueIns, sn);

                if (sameTemLT && sameTemUT)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns NaN for empty or unparsable text and returns the predefined IBP or FBP values
        /// unconverted. Any other number is taken in the cut unit and converted to SI, so "350"
        /// becomes unit.ConvertToSI(350).
        /// </summary>
        public double GetTemperSIValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            if(value.Equals("IBP"))
            {
                return VALVARIAPreDefineValue.IBP;
            }

            if (value.Equals("FBP"))
            {
                return VALVARIAPreDefineValue.FBP;
            }

            double dvt;
            if (double.TryParse(value, out dvt))
            {
                IValvariaUnitValue unit = GetCutTemperatureUnit();
                return unit.ConvertToSI(dvt);                 
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Only the first cut's unit is consulted, so the whole table is treated as sharing that
        /// unit.
        /// </summary>
        private IValvariaUnitValue GetCutTemperatureUnit()
        {
            IValvariaUnitValue unit = null;
            if ((CutsTable.Cuts.Cuts.Count() > 0) && (CutsTable.Cuts[0].TemperatureUnit != null))
            {
                unit = CutsTable.Cuts[0].TemperatureUnit;
            }
            else
            {
                unit = Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
            return unit;
        }

        /// <summary>
        /// Exposes the raw editor text, not the reformatted copy that CanClose builds for its
        /// duplicate check.
        /// </summary>
        public string LTString
        {
            get { return LT.Text; }
        }

        public string UTString
        {
            get { return UT.Text; }
        }

        public string CutName
        {
            get { return EditableText.Text; }
        }

        /// <summary>
        /// Turns on the extra IBP/FBP pairing rule in CanClose.
        /// </summary>
        public bool IsFromBackBlendingHS
        {
            get
            {
                return _isFromBackBlendingHS;
            }
            set
            {
                _isFromBackBlendingHS = value;
            }
        }
    }
}
