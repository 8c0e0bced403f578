using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for VALVARIAPimsCrudeMapUpdatedEvent.
    //
    public class VALVARIAPimsCrudeMapUpdatedEventArgs : EventArgs
    {
        //
        //  Summary:
        //      Crude code and assay name.
        //  Paramters:
        //  crudeCode:
        //      A crude code.
        //  assayName:
        //      Concerned assay name.
        //
        public void AddItem(string crudeCode, string assayName)
        {
            // Works as an upsert keyed on the crude code: an existing item is reused, so a code
            // never appears twice.
            VALVARIAPimsCrudeMapUpdateItem item = _items.FirstOrDefault(x => x.CrudeCode == crudeCode);
            if (item == null)
            {
                item = new VALVARIAPimsCrudeMapUpdateItem(crudeCode);
                _items.Add(item);
            }
            // A later call with the same code overwrites the assay name and leaves AssayStatue and
            // Sce as they were.
            item.AssayName = assayName;
        }

        public void AddItem(string crudeCode, string assayName, string assayStatus)
        {
            // The same upsert; lookup is linear and case-sensitive on the crude code.
            VALVARIAPimsCrudeMapUpdateItem item = _items.FirstOrDefault(x => (x.CrudeCode == crudeCode));
            if (item == null)
            {
                item = new VALVARIAPimsCrudeMapUpdateItem(crudeCode);
                _items.Add(item);
            }
            item.AssayName = assayName;
            // Overwrites the status; an existing Sce is kept.
            item.AssayStatue = assayStatus;
        }

        public void AddItem(string crudeCode, string assayName, string assayStatus, double quality, double price, IEnumerable<string> cds)
        {
            // The same upsert, but this overload also replaces Sce with a new object.
            VALVARIAPimsCrudeMapUpdateItem item = _items.FirstOrDefault(x => (x.CrudeCode == crudeCode));
            if (item == null)
            {
                item = new VALVARIAPimsCrudeMapUpdateItem(crudeCode);
                _items.Add(item);
            }
            item.AssayName = assayName;
            item.AssayStatue = assayStatus;
            // A new info object every call, so values from an earlier call for the same code do
            // not carry over.
            item.Sce = new VALVARIAPimsSceFinishedCrudeInfo();
            item.Sce.Quality = quality;
            item.Sce.Price = price;
            // Stores the sequence reference as given; it is not enumerated here, so later changes
            // to the source show through.
            item.Sce.Cds = cds;
        }

        /// <summary>
        /// Items stay in the order their codes were first added.
        /// </summary>
        List<VALVARIAPimsCrudeMapUpdateItem> _items = new List<VALVARIAPimsCrudeMapUpdateItem>();
        //
        //  Summary:
        //      The iteration property for getting items in current list.
        //
        public IEnumerable<VALVARIAPimsCrudeMapUpdateItem> Items
        {
            get { return _items; }
        }
        //
        //  Summary:
        //      Full or incremental updating.
        //
        public VALVARIAPimsCrudeMapUpdateType UpdateType
        {
            // Holds the enum default until the publisher sets it.
            get;
            set;
        }
    }

    //
    //  Summary:
    //     Present a single item in VALVARIAPimsCrudeMapUpdatedEvent with a pair (crude code, assay name).
    //
    public class VALVARIAPimsCrudeMapUpdateItem
    {
        //
        //  Summary:
        //      The construct method of VALVARIAPimsCrudeMapUpdateItem.
        //
        public VALVARIAPimsCrudeMapUpdateItem(string crudeCode)
        {
            CrudeCode = crudeCode;
        }
        //
        //  Summary:
        //      Crude code.
        //
        public string CrudeCode
        {
            get;
            set;
        }
        //
        //  Summary:
        //      Assay Name.
        //
        public string AssayName
        {
            get;
            set;
        }
        //
        //  Summary:
        //      This property indicates whether the assay is used by other HT case.
        //      Its value can be BASE or BLEND.
        //
        public string AssayStatue
        {
            // Null unless a two-argument AddItem never ran on this item and a longer overload set
            // it.
            get;
            set;
        }

        /// <summary>
        /// Null until the six-argument AddItem sets it, so readers must allow for null.
        /// </summary>
        private VALVARIAPimsSceFinishedCrudeInfo _sce = null;
        public VALVARIAPimsSceFinishedCrudeInfo Sce
        {
            get { return _sce; }
            set { _sce = value; }
        }
    }
}
