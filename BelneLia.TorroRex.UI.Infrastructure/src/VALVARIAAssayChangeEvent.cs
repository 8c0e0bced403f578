/*
 * Carries the news that a case's assays changed: the change type, the assay ids and the case id,
 * plus a list of names. Publishers add name items after constructing the arguments, and
 * subscribers look the names up by assay id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells that assays of a case were added, renamed, deleted or changed.
    /// </summary>
    public class VALVARIAAssayChangeEvent : RoutedCompositePresentationEvent<VALVARIAAssayChangeEventArgs>
    {
    }

    public class VALVARIAAssayChangeEventArgs : VALVARIABasicEventArgs
    {
        /// <summary>
        /// Created once and read-only, so callers fill it through AddItem rather than replacing it.
        /// </summary>
        private readonly VALVARIAAssayNameItemList _nameItemList = new VALVARIAAssayNameItemList();

        public VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType changedType, List<Guid> assaysID, Guid caseId)
        {
            ChangedType = changedType;
            AssaysID = assaysID;
            CaseId = caseId;
        }

        public VALVARIAAssayChangedType ChangedType { get; set; }

        public List<Guid> AssaysID { get; set; }

        /// <summary>
        /// The names of the changed assays; a rename also carries the old name.
        /// </summary>
        public VALVARIAAssayNameItemList NameItemList
        {
            get { return _nameItemList; }
        }
    }

    public class VALVARIAAssayNameItem
    {
        public Guid AssayID { get; set; }

        public string AssayName { get; set; }

        public string OldAssayName { get; set; }
    }

    public class VALVARIAAssayNameItemList
    {
        private readonly List<VALVARIAAssayNameItem> _items = new List<VALVARIAAssayNameItem>();

        public IEnumerable<VALVARIAAssayNameItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// oldAssayName stays null unless given. An id added twice keeps both items, and GetItem
        /// returns the earlier one.
        /// </summary>
        public void AddItem(Guid assayID, string assayName, string oldAssayName = null)
        {
            _items.Add(new VALVARIAAssayNameItem { AssayID = assayID, AssayName = assayName, OldAssayName = oldAssayName });
        }

        public VALVARIAAssayNameItem GetItem(Guid assayID)
        {
            // Returns the first item with that id, or null when none was added.
            return _items.FirstOrDefault(x => x.AssayID == assayID);
        }
    }
}
