/*
 * Holds recut results as a flat list of property-and-cut entries, each with its own list of
 * per-crude values. Create appends an entry and returns it, so the caller fills the values through
 * AddCrudeValue; both lists are exposed directly and never replaced.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Recut results as the servicer's GetRecutResult command hands them out: one entry per
    /// property and cut, each with a value per crude.
    /// </summary>
    public class VALVARIARecuttingResultList
    {
        private List<VALVARIARecuttingResult> _results = new List<VALVARIARecuttingResult>();

        public List<VALVARIARecuttingResult> Results
        {
            get { return _results; }
        }

        /// <summary>
        /// Create does not check for duplicates, so calling it twice with the same codes yields two
        /// entries.
        /// </summary>
        public VALVARIARecuttingResult Create(string propertyCode, string propertyName, string cutCode)
        {
            VALVARIARecuttingResult result = new VALVARIARecuttingResult
            {
                PropertyCode = propertyCode,
                PropertyName = propertyName,
                CutCode = cutCode
            };
            _results.Add(result);
            return result;
        }
    }

    public class VALVARIARecuttingResult
    {
        private List<VALVARIARecuttingCrudeValue> _crudeValues = new List<VALVARIARecuttingCrudeValue>();

        public string PropertyCode { get; set; }

        public string PropertyName { get; set; }

        public string CutCode { get; set; }

        public List<VALVARIARecuttingCrudeValue> CrudeValues
        {
            get { return _crudeValues; }
        }

        /// <summary>
        /// Values keep the order in which they are added, and a null value is stored as null.
        /// </summary>
        public void AddCrudeValue(string crudeCode, string crudeName, double? value)
        {
            _crudeValues.Add(new VALVARIARecuttingCrudeValue { CrudeCode = crudeCode, CrudeName = crudeName, Value = value });
        }
    }

    public class VALVARIARecuttingCrudeValue
    {
        public string CrudeCode { get; set; }

        public string CrudeName { get; set; }

        public double? Value { get; set; }
    }
}
