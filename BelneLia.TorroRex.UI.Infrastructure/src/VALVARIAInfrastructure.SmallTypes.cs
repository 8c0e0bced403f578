using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A template an export writes its data into; the host supplies it.
    /// </summary>
    public interface IValvariaTemplate
    {
    }

    /// <summary>
    /// A plug-in assembly file the plug-in manager loads or removes at run time.
    /// </summary>
    public class PlugInInfo
    {
    }

    /// <summary>
    /// One field (column) of a VALVARIA table.
    /// </summary>
    public class VALVARIADataField
    {
    }

    /// <summary>
    /// An independent property of a user formula: the five parts that name a property instance,
    /// with no cut range.
    /// </summary>
    [DataContract]
    public class VALVARIAIndepProp : VALVARIAProperty
    {
        public VALVARIAIndepProp(string propName, string propUnit, string paraValue, string paraUnit, string method)
            : base(propName, propUnit, paraValue, paraUnit, method, string.Empty, string.Empty, string.Empty)
        {
        }
    }

    /// <summary>
    /// The price and quality found for a finished crude, with its crude codes.
    /// </summary>
    public class VALVARIAPimsSceFinishedCrudeInfo
    {
        public double Quality { get; set; }

        public double Price { get; set; }

        public IEnumerable<string> Cds { get; set; }
    }
}
