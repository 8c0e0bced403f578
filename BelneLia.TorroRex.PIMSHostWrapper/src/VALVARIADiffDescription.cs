/*
 * Holds one difference for display: a text description, a numeric value and a sign that starts as
 * "%". Each setter stores the new value and then raises PropertyChanged with the property's name,
 * so bound listeners re-read it. It raises the event even when the value is unchanged.
 */
using System.ComponentModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIADiffDescription : INotifyPropertyChanged
    {
        private string _diffDescription;
        public string DiffDescription
        {
            get { return _diffDescription; }
            set
            {
                _diffDescription = value;
                RaisePropertyChanged("DiffDescription");
            }
        }

        private double _diffValue;
        public double DiffValue
        {
            get { return _diffValue; }
            set
            {
                _diffValue = value;
                RaisePropertyChanged("DiffValue");
            }
        }

        private string _diffPercentSign = "%";
        public string DiffPercentSign
        {
            get { return _diffPercentSign; }
            set
            {
                _diffPercentSign = value;
                RaisePropertyChanged("DiffPercentSign");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so this check skips raising it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

}
