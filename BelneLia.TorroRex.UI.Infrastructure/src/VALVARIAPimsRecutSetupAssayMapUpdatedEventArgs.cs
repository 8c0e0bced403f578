using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for VALVARIAPimsRecutSetupAssayMapUpdatedEvent.
    //      Recut setup will fire this event if Add Assay or Remove an assay to Recut assay list..
    //
    public class VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs : EventArgs
    {
        //
        //  Summary:
        //      List of VALVARIAPimsRecutSetupAssayMapUpdatedItem.
        //  Return:
        //      Set of VALVARIAPimsRecutSetupAssayMapUpdatedItem instance.
        //
        VALVARIAPimsRecutSetupAssayMapUpdatedItemList _itemList = new VALVARIAPimsRecutSetupAssayMapUpdatedItemList();

        /// <summary>
        /// Created once per instance with no setter; the publisher fills it before publishing.
        /// </summary>
        public VALVARIAPimsRecutSetupAssayMapUpdatedItemList ItemList
        {
            get { return _itemList; }
        }
        //
        //  Summary:
        //      Type of updare.
        //      VALVARIA recut setup fire a event of VALVARIAPimsRecutSetupAssayMapUpdatedEvent if it remove an assay or add an
        //   assay to Recut assay list. The two entries will impact all exisiting cut-grids, it will use this property to
        //   indicats the action using an enum of VALVARIAPimsRecutSetupAssayMapUpdatedType.
        //
        public VALVARIAPimsRecutSetupAssayMapUpdatedType UpdatedType
        {
            // Holds the enum default until it is set, so the publisher has to assign it for add or
            // remove to be read correctly.
            get;
            set;
        }
    }
}
