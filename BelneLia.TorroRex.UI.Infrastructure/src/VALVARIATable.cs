using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Holds the data fields and data records of a table.
    /// </summary>
    public class VALVARIATable : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// This is a plain List. Adding or removing fields raises no notification; only assigning a
        /// new list does.
        /// </summary>
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>(); 

        /// <summary>
        /// Bindable properties of data fields that will be used in the table.
        /// </summary>
        public List<VALVARIADataField> DataFields
        {
            get
            {
                return _dataFields;
            }
            set
            {
                _dataFields = value;
                // Raised so that bindings to DataFields refresh when the whole list is replaced.
                OnPropertyChanged("DataFields");
            }
        }

        /// <summary>
        /// Created up front so callers can add records to RawData without a null check.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// Collection of basic data records
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }

}
