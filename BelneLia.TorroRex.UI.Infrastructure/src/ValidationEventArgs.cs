/*
 * Carries one property change through validation: the property name fixed at construction, the old
 * and new values, a Result that starts true, and an error message list whose reference cannot be
 * replaced but whose contents can be added to.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ValidationEventArgs : System.EventArgs
    {
        private string _propertyName = string.Empty;

        public ValidationEventArgs(string propertyName)
        {
            this._propertyName = propertyName;
            this.Result = true;
        }

        public string PropertyName
        {
            get { return this._propertyName; }
        }

        public object OldValue { get; set; }
        public object NewValue { get; set; }

        private List<string> _errorMessage = new List<string>();
        public bool Result { get; set; }
        public List<string> ErrorMessage
        {
            get { return this._errorMessage; }
        }
    }
}
