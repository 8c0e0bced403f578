using System;
using System.Collections.Generic;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// All three values are unset (null or the enum default) until the publisher assigns them.
    /// </summary>
    public class VALVARIAPimsHandleAllBranchRecutListEventArgs : EventArgs
    {
	/// <summary>
	/// Has no initializer, so readers must allow for null.
	/// </summary>
	private List<string> recutAssayList;
        /// <summary>
        /// List of Cut assay
        /// </summary>
	public List<string> RecutAssayList
	{
	     set
             {
                 recutAssayList = value;
             }
	     get
	     {
                 return recutAssayList;
	     }
	}
	/// <summary>
        /// Select property from property list.
        /// </summary>
        public string propertyCode{set;get;}

        /// <summary>
        /// The handle type..
        /// </summary>
	public VALVARIAPimsRecutListEditType  HandleType{set;get;}

	public VALVARIAPimsHandleAllBranchRecutListEventArgs()
        {
        }
    }
}
