/*
 * Builds a list of FVT values from a start to an end value, spaced either by a fixed interval or
 * by a requested number of cuts. Input errors are reported through INotifyDataErrorInfo. Init has
 * to run first: it fills the labels and the method list, selects the interval method and validates
 * all inputs. Changing the start or end value revalidates all three inputs, while changing the
 * method or its value revalidates only the value. Every validation re-evaluates the generate
 * command, which stays disabled while any error is stored. Running the command replaces Fvts
 * without raising a notification, so callers read it afterwards.
 */
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility.ValidationRules;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class GenerateMicroCutsViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private double _startFvt;
        private string _startFvtLabel;
        private double _endFvt;
        private string _endFvtLabel;
        private IEnumerable<string> _methodList;
        private string _selectedMethod;
        private double _selectedMethodValue;
        /// <summary>
        /// A key exists only while its list holds at least one message. ClearErrors removes the
        /// whole key, and AddError is only reached with a non-empty message, which is what
        /// HasErrors relies on.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errorsByPropertyName = new Dictionary<string, List<string>>();

        public GenerateMicroCutsViewModel()
        {
            // CanExecute is re-queried each time ValidateProperty calls RaiseCanExecuteChanged.
            this.GenerateFvtsCommand = new DelegateCommand<object>(this.ExecuteGenerateFvtsCommand, this.CanExecuteGenerateFvtsCommand);
        }

        public double StartFvt
        {
            get
            {
                return this._startFvt;
            }

            set
            {
                // All properties are revalidated because the start value feeds both the range
                // check and the interval's upper bound. Validation runs before the change
                // notification, so listeners see the current error state.
                if (this._startFvt != value)
                {
                    this._startFvt = value;
                    this.ValidateProperties();
                    this.OnPropertyChanged("StartFvt");
                }
            }
        }

        public string StartFvtLabel
        {
            get
            {
                return this._startFvtLabel;
            }

            set
            {
                if (this._startFvtLabel != value)
                {
                    this._startFvtLabel = value;
                    this.OnPropertyChanged("StartFvtLabel");
                }
            }
        }

        public double EndFvt
        {
            get
            {
                return this._endFvt;
            }

            set
            {
                if (this._endFvt != value)
                {
                    this._endFvt = value;
                    this.ValidateProperties();
                    this.OnPropertyChanged("EndFvt");
                }
            }
        }

        public string EndFvtLabel
        {
            get
            {
                return this._endFvtLabel;
            }

            set
            {
                if (this._endFvtLabel != value)
                {
                    this._endFvtLabel = value;
                    this.OnPropertyChanged("EndFvtLabel");
                }
            }
        }

        public IEnumerable<string> MethodList
        {
            get
            {
                return this._methodList;
            }

            set
            {
                // Compares references, so a new list with the same items still counts as a change.
                if (!ReferenceEquals(this._methodList, value))
                {
                    this._methodList = value;
                    this.OnPropertyChanged("MethodList");
                }
            }
        }

        public string SelectedMethod
        {
            get
            {
                return this._selectedMethod;
            }

            set
            {
                if (this._selectedMethod != value)
                {
                    this._selectedMethod = value;
                    // The rule for the value depends on the method, so the value is revalidated
                    // when the method changes.
                    this.ValidateProperty("SelectedMethodValue");
                    this.OnPropertyChanged("SelectedMethod");
                }
            }
        }

        public double SelectedMethodValue
        {
            get
            {
                return this._selectedMethodValue;
            }

            set
            {
                if (this._selectedMethodValue != value)
                {
                    this._selectedMethodValue = value;
                    this.ValidateProperty("SelectedMethodValue");
                    this.OnPropertyChanged("SelectedMethodValue");
                }
            }
        }

        public DelegateCommand<object> GenerateFvtsCommand { get; private set; }

        /// <summary>
        /// Set only by the generate command and raises no change notification.
        /// </summary>
        public IEnumerable<double> Fvts { get; private set; }

        /// <summary>
        /// With the default values of 0 for start and end, the final validation records the
        /// start-not-below-end error. The command therefore stays disabled until a valid range is
        /// entered.
        /// </summary>
        public void Init(string temperatureUnit)
        {
            this.StartFvtLabel = string.Format(VALVARIAPimsWrapperResource.LabelStartFvt, temperatureUnit);
            this.EndFvtLabel = string.Format(VALVARIAPimsWrapperResource.LabelEndFvt, temperatureUnit);
            this.InitMethodList();
            this.SelectedMethod = GenerateMicroCutsMethod.Interval;

            // Validate properties to make sure GenerateMicroCuts command can run.
            this.ValidateProperties();
        }

        private void InitMethodList()
        {
            List<string> methods = new List<string>();
            methods.Add(GenerateMicroCutsMethod.Interval);
            methods.Add(GenerateMicroCutsMethod.NumberOfCuts);

            this.MethodList = methods;
        }

        /// <summary>
        /// Steps from StartFvt by the interval while the remaining gap exceeds TOL, then appends
        /// EndFvt exactly. For example, with start 0, end 10, interval 4 and a small positive TOL,
        /// the result is 0, 4, 8, 10. A non-positive interval skips the loop and leaves Fvts empty.
        /// </summary>
        private void ExecuteGenerateFvtsCommand(object args)
        {
            List<double> fvts = new List<double>();

            double interval = this.GetInterval();
            if (interval > 0)
            {
                double currentFvt = this.StartFvt;
                while (this.EndFvt - currentFvt > VALVARIAPreDefineValue.TOL)
                {
                    fvts.Add(currentFvt);
                    currentFvt += interval;
                }

                fvts.Add(this.EndFvt);
            }

            this.Fvts = fvts;
        }

        private bool CanExecuteGenerateFvtsCommand(object args)
        {
            // Disabled while any property has a stored error.
            return !this.HasErrors;
        }

        private double GetInterval()
        {
            double interval = 0;
            // Returns 0 for an unrecognized method, which makes the generated list empty.
            if (this.SelectedMethod == GenerateMicroCutsMethod.Interval)
            {
                interval = this.SelectedMethodValue;
            }
            else if (this.SelectedMethod == GenerateMicroCutsMethod.NumberOfCuts)
            {
                // The value counts points including both ends, so the range is split into value
                // minus one gaps. For example, start 0, end 10 and 5 cuts give an interval of 2.5,
                // which yields 0, 2.5, 5, 7.5, 10.
                interval = (this.EndFvt - this.StartFvt) / (this.SelectedMethodValue - 1);
            }
                
            return interval;
        }

        #region INotifyDataErrorInfo members
        public bool HasErrors
        {
            get
            {
                return this._errorsByPropertyName.Any();
            }
        }

        /// <summary>
        /// Returns null for a property without errors; otherwise returns the stored list itself.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (!this._errorsByPropertyName.ContainsKey(propertyName))
            {
                return null;
            }

            return this._errorsByPropertyName[propertyName];
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void OnErrorsChanged(string propertyName)
        {
            if (this.ErrorsChanged != null)
            {
                this.ErrorsChanged.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Clears first so a stale message disappears when the input becomes valid. A name not
        /// covered by the switch records nothing but still refreshes the command.
        /// </summary>
        private void ValidateProperty([CallerMemberName]string propertyName = null)
        {
            // ErrorsChanged can fire twice in one pass, once on clear and again on add.
            this.ClearErrors(propertyName);

            string error = string.Empty;
            switch (propertyName)
            {
                case "EndFvt":
                    error = this.ValidateStartFvtAndEndFvt();
                    break;
                case "SelectedMethodValue":
                    error = this.ValidateSelectedMethodValue();
                    break;
                case "StartFvt":
                    error = this.ValidateStartFvtAndEndFvt();
                    break;
            }

            if (!string.IsNullOrEmpty(error))
            {
                this.AddError(propertyName, error);
            }

            this.GenerateFvtsCommand.RaiseCanExecuteChanged();
        }

        private void ClearErrors(string propertyName)
        {
            if (this._errorsByPropertyName.ContainsKey(propertyName))
            {
                this._errorsByPropertyName.Remove(propertyName);
                this.OnErrorsChanged(propertyName);
            }
        }

        private void AddError(string propertyName, string error)
        {
            if (!this._errorsByPropertyName.ContainsKey(propertyName))
            {
                this._errorsByPropertyName.Add(propertyName, new List<string>());
            }

            // A message already present is not added again and raises no event.
            if (!this._errorsByPropertyName[propertyName].Contains(error))
            {
                this._errorsByPropertyName[propertyName].Add(error);
                this.OnErrorsChanged(propertyName);
            }
        }

        private void ValidateProperties()
        {
            // StartFvt and EndFvt run the same range check, so an inverted range is recorded
            // against both properties.
            this.ValidateProperty("StartFvt");
            this.ValidateProperty("EndFvt");
            this.ValidateProperty("SelectedMethodValue");
        }

        private string ValidateStartFvtAndEndFvt()
        {
            // Equal start and end values are also rejected.
            if (this.StartFvt >= this.EndFvt)
            {
                return VALVARIAPimsWrapperResource.ErrorMessageStartFvtLargerThanEndFvt;
            }
            else
            {
                return string.Empty;
            }
        }

        private string ValidateSelectedMethodValue()
        {
            string error = string.Empty;
            if (this.SelectedMethod == GenerateMicroCutsMethod.Interval)
            {
                // The interval must fall within the rule's range from 0 to the width of the FVT
                // span.
                NumberInRangeOfValidationRule numberInRangeValidationRule = new NumberInRangeOfValidationRule() { LowerBound = 0, UpperBound = this.EndFvt - this.StartFvt };
                var validationResult = numberInRangeValidationRule.Validate(this.SelectedMethodValue, null);
                if (!validationResult.IsValid)
                {
                    error = VALVARIAPimsWrapperResource.ErrorMessageGenerateMicroCutsInterval;
                }
            }
            else if (this.SelectedMethod == GenerateMicroCutsMethod.NumberOfCuts)
            {
                IntegerLargerThanValidationRule integerLargerThanValidationRule = new IntegerLargerThanValidationRule() { LowerBound = 1 };
                var validationResult = integerLargerThanValidationRule.Validate(this.SelectedMethodValue, null);
                if (!validationResult.IsValid)
                {
                    // For the cut count, the message comes from the rule's ErrorContent rather
                    // than from a resource string.
                    error = validationResult.ErrorContent.ToString();
                }
            }
            
            return error;
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
