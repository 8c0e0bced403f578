/*
 * Holds one read-only flag for a cut-map cell and raises PropertyChanged only when the flag's
 * value actually changes, so bound views refresh without redundant notifications.
 */
using System.ComponentModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Tag stored on a property-cut-map cell that tells whether its content is read-only.
    /// </summary>
    public class VALVARIAPimsRecutPropertyCutMapCellTag : INotifyPropertyChanged
    {
        private bool _isContentReadOnly;

        public bool IsContentReadOnly
        {
            get => _isContentReadOnly;
            set
            {
                // Returning early on an equal value keeps listeners from being told about a change
                // that did not happen.
                if (_isContentReadOnly == value)
                {
                    return;
                }

                _isContentReadOnly = value;
                RaisePropertyChanged("IsContentReadOnly");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the event to a local before the null check means the invocation below uses
            // the same delegate that was tested.
            var handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
