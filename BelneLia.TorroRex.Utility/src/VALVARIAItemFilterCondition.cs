/*
 * Holds one filter condition (field name, supplementary field name, operator, operand, data type
 * and unit) and tests candidate values against it. Each property setter raises PropertyChanged so
 * bound views see the edit. IsMatchCondition picks a test from the operator: ordering operators go
 * through ParseCompare, and text operators compare the string forms without regard to case.
 */
using System.ComponentModel;
using BelneLia.TorroRex.GridControls.Filter;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAItemFilterCondition : INotifyPropertyChanged
    {
        #region PrivateField

        private string _fieldName;
        private string _supplementaryFieldName;
        /// <summary>
        /// A new condition tests for equality until another operator is assigned.
        /// </summary>
        private DataColumnFilterOperator _operator = DataColumnFilterOperator.Equal;
        /// <summary>
        /// Starts null, so Operand must be assigned before IsMatchCondition is called, because
        /// every case calls ToString on it.
        /// </summary>
        private object _operand = null;

        private System.Type _dataType;
        private string _unit;
        #endregion

        #region Property

        public string FieldName
        {
            get
            {
                return _fieldName;
            }

            set
            {
                _fieldName = value;
                NotifyPropertyChanged("FieldName");
            }
        }

        public string SupplementaryFieldName
        {
            get
            {
                return _supplementaryFieldName;
            }

            set
            {
                _supplementaryFieldName = value;
                NotifyPropertyChanged("SupplementaryFieldName");
            }
        }

        public DataColumnFilterOperator Operator
        {
            get
            {
                return _operator;
            }

            set
            {
                _operator = value;
                NotifyPropertyChanged("Operator");
            }
        }

        public object Operand
        {
            get
            {
                return _operand;
            }

            set
            {
                _operand = value;
                NotifyPropertyChanged("Operand");
            }
        }

        public System.Type DataType
        {
            get
            {
                return _dataType;
            }

            set
            {
                _dataType = value;
                NotifyPropertyChanged("DataType");
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                _unit = value;
                NotifyPropertyChanged("Unit");
            }
        }

        #endregion

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Method

        /// <summary>
        /// Does nothing when there are no subscribers. The info string must equal the property name
        /// for bindings to refresh.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// Returns false for any operator without a case here, because result keeps its initial
        /// value. The text cases also call ToString on value, so value must be non-null for them,
        /// while the ordering cases pass it to ParseCompare, which accepts null.
        /// </summary>
        public bool IsMatchCondition(object value)
        {
            bool result = false;

            switch (this.Operator)
            {
                case DataColumnFilterOperator.Equal:
                    result = ParseCompare(value, this.Operand.ToString()) == 0;
                    break;
                case DataColumnFilterOperator.NotEqual:
                    result = ParseCompare(value, this.Operand.ToString()) != 0;
                    break;
                case DataColumnFilterOperator.GreaterThan:
                    result = ParseCompare(value, this.Operand.ToString()) > 0;
                    break;
                case DataColumnFilterOperator.GreaterThanOrEqual:
                    result = ParseCompare(value, this.Operand.ToString()) >= 0;
                    break;
                case DataColumnFilterOperator.LessThan:
                    result = ParseCompare(value, this.Operand.ToString()) < 0;
                    break;
                case DataColumnFilterOperator.LessThanOrEqual:
                    result = ParseCompare(value, this.Operand.ToString()) <= 0;
                    break;
                case DataColumnFilterOperator.BeginsWith:
                    // StartsWith and EndsWith ignore case under the current culture, whereas
                    // Contains below upper-cases both strings with invariant rules.
                    result = value.ToString().StartsWith(this.Operand.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    break;
                case DataColumnFilterOperator.NotBeginsWith:
                    result = !value.ToString().StartsWith(this.Operand.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    break;
                case DataColumnFilterOperator.EndsWith:
                    result = value.ToString().EndsWith(this.Operand.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    break;
                case DataColumnFilterOperator.NotEndsWith:
                    result = !value.ToString().EndsWith(this.Operand.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    break;
                case DataColumnFilterOperator.Contains:
                    result = value.ToString().ToUpperInvariant().Contains(this.Operand.ToString().ToUpperInvariant());
                    break;
                case DataColumnFilterOperator.NotContains:
                    result = !value.ToString().ToUpperInvariant().Contains(this.Operand.ToString().ToUpperInvariant());
                    break;
            }

            return result;
        }

        /// <summary>
        /// Orders null before any value and treats two nulls as equal. It compares numerically only
        /// when x is an int, double, float or decimal and y parses as a double; otherwise it falls
        /// back to a culture-sensitive string comparison. For example, x = 10 (int) with y = "9"
        /// compares 10.0 with 9.0 and returns a positive result, but x = "10" (string) with y = "9"
        /// compares text and returns a negative one.
        /// </summary>
        public static int ParseCompare(object x, string y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            if (IsNumberType(x.GetType()))
            {
                double z = 0;
                if (double.TryParse(y, out z))
                {
                    // x is re-parsed from its own string form, so it parses under the same
                    // current-culture rules as y.
                    return double.Parse(x.ToString()).CompareTo(z);
                }
            }

            return x.ToString().CompareTo(y);
        }

        /// <summary>
        /// Only these four types count as numbers, so a long or short value falls through to string
        /// comparison in ParseCompare.
        /// </summary>
        public static bool IsNumberType(System.Type type)
        {
            return type == typeof(int) || type == typeof(double) || type == typeof(float) || type == typeof(decimal);
        }
    }
}
