using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A property change that also carries the value before and after the change.
    /// </summary>
    public class PropertyChangedWithValueEventArgs : PropertyChangedEventArgs
    {
        public PropertyChangedWithValueEventArgs(string propertyName)
            : base(propertyName)
        {
        }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
}
