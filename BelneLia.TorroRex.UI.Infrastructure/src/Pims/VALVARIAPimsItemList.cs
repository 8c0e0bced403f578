using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List of Pims objects. 
    /// </summary>
    /// <typeparam name="T">The type of VALVARIA Pims item</typeparam>
    [DataContract]
    public class VALVARIAPimsItemList<T>
    {
        /// <summary>
        /// Backing store
        /// </summary>
        [DataMember]
        private List<T> _items = new List<T>();

        /// <summary>
        /// Gets the list of items.
        /// </summary>
        public IEnumerable<T> Items
        {
            // Hands out the live backing list, so callers see later additions, and calling Add
            // while enumerating makes the enumeration throw.
            get { return _items; }
        }

        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        public void Add(T t)
        {
            // Accepts null and duplicates unchecked and keeps insertion order.
            _items.Add(t);
        }
    }
}
