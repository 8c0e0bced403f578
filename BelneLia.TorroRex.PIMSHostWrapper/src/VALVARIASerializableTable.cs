using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A light product table as a template: its cuts (name, temperatures in SI, basis) and its
    /// components.
    /// </summary>
    public class VALVARIASerializableTable
    {
        public List<VALVARIASerializableComponentCut> ComponentCuts { get; set; }

        public List<VALVARIASerializableComponent> Components { get; set; }
    }

    public class VALVARIASerializableComponentCut
    {
        public string Name { get; set; }

        public double LT { get; set; }

        public double UT { get; set; }

        public string Method { get; set; }
    }

    public class VALVARIASerializableComponent
    {
        public string ComponentName { get; set; }
    }
}
