using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A property row of the recut property map (MappingProperty on the screen): the PIMS
    /// property tag and the engine property instance it maps to.
    /// </summary>
    public class AFAMUIProperty
    {
        public string Tag { get; set; }
        public string Descrption { get; set; }
        public string PropertyName { get; set; }
        public string PropertyUnit { get; set; }
        public string ParameterValue { get; set; }
        public string ParameterUnit { get; set; }
        public string Method { get; set; }
        public string Digit { get; set; }
        public string Accuracy { get; set; }
        public bool IsIncluded { get; set; }
        public string Formula { get; set; }
        public bool PreserveFormula { get; set; }
        public string SampleValueFromPIMS { get; set; }
        public bool IsFromPIMS { get; set; }
        public IValvariaPropertyInstance PropertyInstance { get; set; }

        /// <summary>
        /// The air-free (AIR1) cuts this property is reported on.
        /// </summary>
        public List<string> Air1Cuts { get; set; }
    }
}
