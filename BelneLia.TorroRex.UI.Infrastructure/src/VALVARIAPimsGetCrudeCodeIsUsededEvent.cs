using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.Visualisation.CommonShell;
using System.Collections;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      This event use for getting the information about whether the specified crude code is in use or not.
    //      Developer must prepare a function to handle this event, and collect the information
    //   for the corresponding crude code, then set the information to the event parameter
    //   by calling <VALVARIAPimsGetCrudeCodeIsUsededArgs.AddCrudeCode> and <VALVARIAPimsGetCrudeCodeIsUsededArgs.AddPairForCrudeCode>
    //   functions before the event finished.
    //      We should use this event to resolve below senario:
    //      -  User double click a row of crude distibution table. VALVARIA want to check this crude code whether its pims case is lock.
    // 
    public class VALVARIAPimsGetCrudeCodeIsUsededEvent : RoutedCompositePresentationEvent<VALVARIAPimsGetCrudeCodeIsUsededEventArgs>
    {
        /// <summary>
        /// Handlers fill the args in place, and the publisher reads the answer from the same
        /// instance once publishing returns.
        /// </summary>
        public VALVARIAPimsGetCrudeCodeIsUsededEvent()
            :base()
        {
        }
    }

    //
    //  Summary:
    //      Event parameter for event VALVARIAPimsGetCrudeCodeIsUsededEvent.
    //
    public class VALVARIAPimsGetCrudeCodeIsUsededEventArgs : EventArgs 
    {
        /// <summary>
        /// Created once per instance with no setter, so handlers always add to the same list.
        /// </summary>
        private VALVARIAPimsGetCrudeCodeIsUsededItemList _itemList = new VALVARIAPimsGetCrudeCodeIsUsededItemList();

        public VALVARIAPimsGetCrudeCodeIsUsededItemList ItemList
        {
            get { return _itemList; }            
        }

        //
        //  Summary:
        //      Used by developer who resolve VALVARIAPimsGetCrudeCodeIsUsededEvent.
        //   Call this method to add a crude code to the event paramater.
        public void AddCrudeCode(string crudeCode)
        {
            // Has to come first: AddPairForCrudeCode finds nothing to attach to until the code has
            // been added.
            ItemList.AddCrudeCode(crudeCode);
        }
        //
        //  Summary:
        //      Used by developer who resolve VALVARIAPimsGetCrudeCodeIsUsededEvent.
        //   Call this method to add a pair of branch name --> is_used for some crude code to the event paramater.
        public void AddPairForCrudeCode(string crudeCode, string branchName, bool isUsed)
        {
            // A code that was never added makes this call do nothing, and no error is raised.
            VALVARIAPimsGetCrudeCodeIsUsededItem item = ItemList.Find(crudeCode);
            if (item == null)
            {
                return;
            }
            // A duplicate branch for the same code is ignored, so the first IsUsed value reported
            // stays.
            item.AddPair(branchName, isUsed);
        }

        //
        //  Summary:
        //      Check whether the crude code is used by anyone.
        //  Return:
        //  (1). True if it is used;
        //  (2). Otherwise false;
        //      
        public bool IsCrudeCodeUsed(string crudeCode)
        {
            // Answers "used" when at least one branch reports IsUsed, for example pairs
            // (A,false),(B,true) give true.
            VALVARIAPimsGetCrudeCodeIsUsededItem item = ItemList.Find(crudeCode);
            // A code with no item, or an item with no pairs, counts as unused, so a code nobody
            // answered for reads as free.
            if (item == null)
                return false;
            if (item.PairList.Count == 0)
                return false;
            if (item.PairList.Pairs.FirstOrDefault(x => x.IsUsed) != null)
            return true;
            return false;
        }

        public VALVARIAPimsGetCrudeCodeIsUsededEventArgs() : base()
        {
        }
    }

    //
    //  Summary:
    //      The class for event VALVARIAPimsGetCrudeCodeIsUsededEvent. 
    //
    public class VALVARIAPimsGetCrudeCodeIsUsededItem
    {

        //
        //  Summary:
        //      Construct method of VALVARIAPimsGetCrudeCodeIsUsededItem.
        //
        public VALVARIAPimsGetCrudeCodeIsUsededItem(string crudeCode)
        {
            CrudeCode = crudeCode;
        }

        //
        //  Summary:
        //      The crude code.
        public string CrudeCode
        {
            get;
            set;
        }
        /// <summary>
        /// Created once per item with no setter, so pairs always go into this one list.
        /// </summary>
        private VALVARIAPimsGetCrudeCodeIsUsededBranchPairList _pairList = new VALVARIAPimsGetCrudeCodeIsUsededBranchPairList();
        //
        //  Summary:
        //      The list of pair (branch name, is used) about the crude code to be check whether it is used or not.
        public VALVARIAPimsGetCrudeCodeIsUsededBranchPairList PairList
        {
            get { return _pairList; }            
        }

        //
        //  Summary:
        //    This method is used when developer resolve the event VALVARIAPimsGetCrudeCodeIsUsededEvent.
        //  Call this method to add a (branch name, is used) pair to related item.
        public void AddPair(string branchName, bool isUsed)
        {
            // Add also rejects duplicates, so this check only saves one extra lookup.
            if (PairList.Find(branchName) != null)
                return;
            PairList.Add(branchName, isUsed);
        }
    }

    //
    //  Summary:
    //      The list of VALVARIAPimsGetCrudeCodeIsUsededBranchPair
    //      (Branch Name, Is Used) + Branch Name = A Branch Name, Cannot be duplicated. 
    //               Is Used               is a state of crude use.
    //
    public class VALVARIAPimsGetCrudeCodeIsUsededBranchPairList
    {
        /// <summary>
        /// Branch names are unique within the list: Add keeps the first pair for a name.
        /// </summary>
        List<VALVARIAPimsGetCrudeCodeIsUsededBranchPair> _pairs = new List<VALVARIAPimsGetCrudeCodeIsUsededBranchPair>();
        //
        //  Summary:
        //      An iteration property.
        //
        public IEnumerable<VALVARIAPimsGetCrudeCodeIsUsededBranchPair> Pairs
        {
            get { return _pairs; }
        }

        //
        //  Summary:
        //      Add a pair to the list.
        //
        public void Add(string branchName, bool isUsed)
        {
            // A second Add for the same branch is ignored, even when it carries a different IsUsed
            // value.
            if (Find(branchName) != null)
                return;
            VALVARIAPimsGetCrudeCodeIsUsededBranchPair pair = new VALVARIAPimsGetCrudeCodeIsUsededBranchPair(branchName, isUsed);
            _pairs.Add(pair);
        }
        //
        //  Summary:
        //      Find a pair by a specified branch name.
        //  Return:
        //  (1). null if no pair was found;
        //  (2). Otherwise a finded instance of VALVARIAPimsGetCrudeCodeIsUsededBranchPair will be returned;
        public VALVARIAPimsGetCrudeCodeIsUsededBranchPair Find(string branchName)
        {
            // Uses string ==, so the match is case-sensitive and ordinal; "A" and "a" are
            // different branches. The search is linear.
            return Pairs.FirstOrDefault(x => (x.BranchName == branchName));
        }
        //
        //  Summary:
        //        The count of pairs in the list.
        public int Count
        {
            get
            {
                return _pairs.Count;
            }
        }
    }

    //
    //  Summary:
    //      Present a pair (Branch Name, Is Used) for event VALVARIAPimsGetCrudeCodeIsUsededEvent.
    //      Developer who prepare a handle function for the event should prepare such pairs
    //   for a crude code ---- this crude code whether it is used in each of case branches or not.
    //
    public class VALVARIAPimsGetCrudeCodeIsUsededBranchPair
    {
        //
        //  Summary:
        //      Construct a instance of VALVARIAPimsGetCrudeCodeIsUsededBranchPair.
        //
        public VALVARIAPimsGetCrudeCodeIsUsededBranchPair(string branchName, bool isUsed)
        {
            BranchName = branchName;
            IsUsed = isUsed;
        }

        //
        //  Summary:
        //      A branch name.
        public string BranchName
        {
            get;
            set;
        }
        //
        //  Summary:
        //     A state of usage which present the BranchName whether is use crude code.
        //     True if it is being used;
        //     Otherwise false;
        //
        public bool IsUsed
        {
            get;
            set;
        }
    }
}
