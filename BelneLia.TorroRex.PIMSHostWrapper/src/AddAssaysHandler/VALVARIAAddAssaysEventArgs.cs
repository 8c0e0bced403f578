/*
 * Payload for adding assays. Each item carries the code matched against existing rows, the name
 * used to find the assay, a branch-scope flag and optional buy values.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysEventArgs : System.EventArgs
    {
        public VALVARIAAddAssaysEventArgs()
        {
            // Starting with an empty list lets handlers iterate Items without a null check, unless
            // a caller sets Items to null.
            Items = new List<VALVARIAAddAssayItem>();
        }

        public List<VALVARIAAddAssayItem> Items { get; set; }
    }

    public class VALVARIAAddAssayItem
    {
        public string AssayCode { get; set; }
        public string AssayName { get; set; }
        /// <summary>
        /// Chooses between every branch and only the current branch in the setup and recut
        /// handlers.
        /// </summary>
        public bool IsAddedToAllBranches { get; set; }

        /// <summary>
        /// When null, the buy handler leaves Min, Max and Cost at their defaults.
        /// </summary>
        public VALVARIAAddAssayItemSce Sce { get; set; }
    }

    public class VALVARIAAddAssayItemSce
    {
        public double Quality { get; set; }
        public double Price { get; set; }
        public IEnumerable<string> Cds { get; set; }
    }
}
