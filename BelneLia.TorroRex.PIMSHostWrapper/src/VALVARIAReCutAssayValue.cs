using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The new cut property values one recut produced for one assay.
    /// </summary>
    public class VALVARIAReCutAssayValue
    {
        private readonly ValueDictionary _valueList = new ValueDictionary();

        public VALVARIAReCutAssayValue(IValvariaAssay assay)
        {
            Assay = assay;
        }

        public IValvariaAssay Assay { get; private set; }

        /// <summary>
        /// Values keyed by (property tag, cut tag).
        /// </summary>
        public ValueDictionary ValueList
        {
            get { return _valueList; }
        }

        public class ValueDictionary : Dictionary<Tuple<string, string>, double>
        {
            /// <summary>
            /// Sets the value of a property on a cut; a later value replaces an earlier one.
            /// </summary>
            public void Add(string propertyTag, string cutTag, double value)
            {
                this[Tuple.Create(propertyTag, cutTag)] = value;
            }
        }
    }
}
