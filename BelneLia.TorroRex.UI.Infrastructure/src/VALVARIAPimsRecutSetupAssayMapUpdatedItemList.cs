/*
 * Holds assay code and name pairs and updates them in place: Add appends an item for a code not
 * yet listed, or else overwrites the stored name, so the latest name for a code wins.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsRecutSetupAssayMapUpdatedItemList
    {
        private List<VALVARIAPimsRecutSetupAssayMapUpdatedItem> _items = new List<VALVARIAPimsRecutSetupAssayMapUpdatedItem>();

        public List<VALVARIAPimsRecutSetupAssayMapUpdatedItem> Items
        {
            get { return _items; }
        }

        public void Add(string assayCode, string assayName)
        {
            VALVARIAPimsRecutSetupAssayMapUpdatedItem item = Items.FirstOrDefault(x => x.AssayCode == assayCode);

            if (item == null)
            {
                item = new VALVARIAPimsRecutSetupAssayMapUpdatedItem(assayCode, assayName);
                _items.Add(item);
                return;
            }

            // The code is already listed, so only its name changes and the item keeps its place in
            // the list.
            item.AssayName = assayName;
        }

    }
}
