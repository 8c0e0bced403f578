/*
 * Carries a property name and a HYSYS property ID as strings, and is built on
 * VALVARIABasicEventArgs rather than plain EventArgs.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAGetHYSYSPropertyIDEventArgs : VALVARIABasicEventArgs
    {
        private String _PropertyName = String.Empty;
        private String _HYSYSPropertyID = String.Empty;

        public String PropertyName
        {
            get { return _PropertyName; }
            set { _PropertyName = value; }
        }

        public String HYSYSPropertyID
        {
            get { return _HYSYSPropertyID; }
            set { _HYSYSPropertyID = value; }
        }

        /// <summary>
        /// Stores both arguments unchecked, so a null argument replaces the String.Empty default;
        /// the setters allow either value to be replaced later.
        /// </summary>
        public VALVARIAGetHYSYSPropertyIDEventArgs(String propName, String propID)
            : base()
        {
            _PropertyName = propName;
            _HYSYSPropertyID = propID;
        }
    }
}
