/*
 * Records one adjustment for a pair of cut and property codes: whether it is checked, a
 * string-to-string dictionary of independent property instances, and an adjusted value. The
 * constructor fixes the two codes for the object's lifetime. Every other setter stores its value
 * and raises PropertyChanged under the property's name, and ToString joins all fields into one
 * line.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    //--------------------------------------------------------------------//
    public class VALVARIARecutPropertyCutAdjustmentDatum : INotifyPropertyChanged
    {
        public VALVARIARecutPropertyCutAdjustmentDatum(String cutCode, String propertyCode)
        {
            this.CutCode = cutCode;
            this.PropertyCode = propertyCode;
        }

        public String CutCode { get; private set; }
        public String PropertyCode { get; private set; }

        bool _isChecked = false;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }

        Dictionary<String, String> _independentPropertyInstanceDic = null;
        public Dictionary<String, String> IndependentPropertyInstanceDic
        {
            get { return _independentPropertyInstanceDic; }
            set
            {
                _independentPropertyInstanceDic = value;
                this.RaisePropertyChanged("IndependentPropertyInstanceDic");
            }
        }

        Object _adjustedObjValue = null;
        public Object AdjustedObjValue
        {
            get { return _adjustedObjValue; }
            set
            {
                // Only a double or a string is stored. Any other value, including null, keeps the
                // previous value, yet the event still fires. For example, assigning a boxed int 5
                // leaves the old value, because a boxed int is not a double.
                if ((value is double) && (value != null))
                    this._adjustedObjValue = (double)value;
                else if (value is String)
                    this._adjustedObjValue = value as String;

                this.RaisePropertyChanged("AdjustedObjValue");
            }
        }

        #region INotifyPropertyChanged Implementing  

        void RaisePropertyChanged(String propertyName)
        {
            // The local copy means a handler removed between the check and the call cannot leave a
            // null delegate to be invoked.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Implementing

        //---------------------------------------------------------//
        public override string ToString()
        {
            // A null AdjustedObjValue is formatted as empty text.
            return String.Format("Cut code: {0}, property code: {1}, is checked: {2}, adjusted value: {3}", CutCode, PropertyCode, IsChecked, AdjustedObjValue);
        }
    }
}
