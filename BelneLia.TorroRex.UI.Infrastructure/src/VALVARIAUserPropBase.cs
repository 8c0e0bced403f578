/*
 * Keeps a formula with a list of independent properties, marked for data-contract serialization.
 * Each entry is identified by five strings: property name and unit, parameter value and unit, and
 * method. Both AddIndepProp overloads look that key up with Find and add a new entry only when no
 * existing one has all five values equal. As a result, adding only through them never puts two
 * entries with the same key in the list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Security.Principal;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [DataContract]
    public class VALVARIAUserPropBase
    {
        [DataMember]
        public string Formula { get; set; }

        /// <summary>
        /// A DataContract deserializer does not run field initializers, so after deserialization
        /// this list is whatever the IndepPropList member supplied.
        /// </summary>
        List<VALVARIAIndepProp> _indepPropList = new List<VALVARIAIndepProp>();
        [DataMember]
        public List<VALVARIAIndepProp> IndepPropList
        {
            get
            {
                return _indepPropList;
            }
            set
            {
                _indepPropList = value;
            }
        }

        /// <summary>
        /// Linear search with ordinal string equality on all five fields; returns null when nothing
        /// matches, and a null field matches only null.
        /// </summary>
        public VALVARIAIndepProp Find(string propName, string propUnit, string paraValue, string paraUnit, string method)
        {
            return _indepPropList.FirstOrDefault(x => (x.PropertyName == propName && x.PropertyUnit == propUnit && x.ParameterValue == paraValue && x.ParameterUnit == paraUnit && x.Method == method));
        }

        public void AddIndepProp(string propName, string propUnit, string paraValue, string paraUnit, string method)
        {
            VALVARIAIndepProp indepProp = Find(propName, propUnit, paraValue, paraUnit, method);
            if(indepProp != null)
            {
                // A duplicate key is ignored silently; the existing entry is neither replaced nor
                // updated.
                return;
            }

            VALVARIAIndepProp newIndepProp= new VALVARIAIndepProp(propName, propUnit, paraValue, paraUnit, method);
            _indepPropList.Add(newIndepProp);
        }

        /// <summary>
        /// The stored entry is a new object built from the five key values, not the argument
        /// itself; a null argument throws before any lookup.
        /// </summary>
        public void AddIndepProp(VALVARIAIndepProp indepProp)
        {
            string propName = indepProp.PropertyName;
            string propUnit = indepProp.PropertyUnit;
            string paraValue = indepProp.ParameterValue;
            string paraUnit = indepProp.ParameterUnit;
            string method = indepProp.Method;

            VALVARIAIndepProp indepPropCached = Find(propName, propUnit, paraValue, paraUnit, method);
            if (indepPropCached != null)
            {
                return;
            }

            VALVARIAIndepProp newIndepProp = new VALVARIAIndepProp(propName, propUnit,paraValue, paraUnit, method);
            _indepPropList.Add(newIndepProp);
        }
    }
}
