/*
 * Holds one crude-to-assay mapping row (crude name, assay code, status flag) and raises
 * PropertyChanged when the crude name or status changes.
 */
using System.ComponentModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class CrudeMapInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Both strings start empty, so the getters return no null until a caller assigns one.
        /// </summary>
        private string _assayPimsCode = string.Empty;
        private string _crudeName = string.Empty;
        private bool _status;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Listeners match the passed string against property names, so it must spell the property
        /// exactly.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public string AssayPimsCode
        {
            get
            {
                return _assayPimsCode;
            }
            // Unlike the other setters, this stores the value without raising PropertyChanged.
            set { _assayPimsCode = value; }
        }

        public string CrudeName
        {
            get
            {
                return _crudeName;
            }
            set
            {
                _crudeName = value;
                OnPropertyChanged("CrudeName");
            }
        }
        public bool Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

    }
    }
