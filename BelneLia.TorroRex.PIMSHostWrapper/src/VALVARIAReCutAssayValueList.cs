using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The recut values of the assays of one recut run, one entry per assay.
    /// </summary>
    public class VALVARIAReCutAssayValueList : List<VALVARIAReCutAssayValue>
    {
        /// <summary>
        /// Starts the values of an assay; an assay recut again starts afresh.
        /// </summary>
        public VALVARIAReCutAssayValue CreateAssayValue(IValvariaAssay assay)
        {
            RemoveAll(x => x.Assay == assay);
            VALVARIAReCutAssayValue assayValue = new VALVARIAReCutAssayValue(assay);
            Add(assayValue);
            return assayValue;
        }
    }
}
