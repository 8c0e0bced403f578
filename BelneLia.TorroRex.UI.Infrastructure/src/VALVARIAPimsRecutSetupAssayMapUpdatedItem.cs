/*
 * Holds an assay code and an assay name, plus a VALVARIAPimsSceFinishedCrudeInfo in Sce that stays
 * null until it is assigned.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Present (Assay name, Assay Code).
    //  Note:
    //      See more comment in class VALVARIAPimsRecutSetupAssayMapUpdatedItemList.
    //
    public class VALVARIAPimsRecutSetupAssayMapUpdatedItem
    {
        /// <summary>
        /// Leaves AssayCode and AssayName null, for callers that fill them later through the
        /// setters.
        /// </summary>
        public VALVARIAPimsRecutSetupAssayMapUpdatedItem()
        {
        }

        /// <summary>
        /// Takes the code first and the name second, which is the reverse of the (name, code) order
        /// in the class summary.
        /// </summary>
        public VALVARIAPimsRecutSetupAssayMapUpdatedItem(string assayCode, string assayName)
        {
            AssayCode = assayCode;
            AssayName = assayName;
        }

        //
        //  Summary:
        //      Assay code.
        //
        public string AssayCode
        {
            get;
            set;
        }
        //
        //  Summary:
        //      Assay name.
        //
        public string AssayName
        {
            get;
            set;
        }

        /// <summary>
        /// Null by default, so readers should check it before using it.
        /// </summary>
        private VALVARIAPimsSceFinishedCrudeInfo _sce = null;

        public VALVARIAPimsSceFinishedCrudeInfo Sce
        {
            get { return _sce; }
            set { _sce = value; }
        }
    }
}
