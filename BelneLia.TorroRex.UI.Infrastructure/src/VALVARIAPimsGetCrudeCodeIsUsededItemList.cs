/*
 * Keeps a list of items keyed by crude code, where AddCrudeCode appends a new item only when Find
 * has no match, so it never adds a second item for a code already present.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsGetCrudeCodeIsUsededItemList
    {
        private List<VALVARIAPimsGetCrudeCodeIsUsededItem> _items = new List<VALVARIAPimsGetCrudeCodeIsUsededItem>();

        public List<VALVARIAPimsGetCrudeCodeIsUsededItem> Items
        {
            get { return _items; }
        }

        public void AddCrudeCode(string crudeCode)
        {
            if (Find(crudeCode) == null)
            {
                VALVARIAPimsGetCrudeCodeIsUsededItem item = new VALVARIAPimsGetCrudeCodeIsUsededItem(crudeCode);
                _items.Add(item);
            }
        }

        public VALVARIAPimsGetCrudeCodeIsUsededItem Find(string crudeCode)
        {
            // Returns the first item whose code equals the argument, or null when none does;
            // AddCrudeCode relies on that null to decide whether to append.
            return Items.FirstOrDefault(x => x.CrudeCode == crudeCode);
        }

    }
}
