/*
 * Carries method setup data and routes property filter checks. MethodData pairs a formula text
 * with a dictionary of independent properties and a flag derived from that text.
 * VALVARIAPropertyFilterService sends every IsFilterOut call to one static, replaceable filter,
 * which by default excludes nothing.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;


namespace BelneLia.TorroRex.Utility
{
    public class MethodData
    {
        private string _Formular = string.Empty;
        public string Formular
        {
            get
            {
                return _Formular;
            }
            set
            {
                // Assigning the formula also sets IsFormular: null or empty gives false and any
                // other text gives true. A later direct assignment to IsFormular is not undone.
                _Formular = value;
                if (string.IsNullOrEmpty(value))
                {
                    IsFormular = false;
                }
                else
                {
                    IsFormular = true;
                }
            }
        }

        private Dictionary<string, IValvariaPropertyInstance> _independentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();

        public Dictionary<string, IValvariaPropertyInstance> IndependentPropertyDic
        {
            get
            {
                // Each get returns a new dictionary with the same keys and values, so adding or
                // removing entries on the result leaves the stored dictionary unchanged. The
                // setter keeps the passed reference itself.
                return _independentPropertyDic.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            set { _independentPropertyDic = value; }
        }

        public bool IsFormular
        {
            get;
            set;
        }
    }

    public class VALVARIAPropertyFilterService
    {
        /// <summary>
        /// One filter is shared by the whole process, so replacing it affects every later
        /// IsFilterOut call.
        /// </summary>
        private static IValvariaUIPrpertyFilter _propertyfilter = new VALVARIADefaultPropertyFilterService();
        public static void SetPropertyFilterService(IValvariaUIPrpertyFilter service)
        {
            _propertyfilter = service;
        }

        public static bool IsFilterOut(IValvariaProperty prop)
        {
            bool filteroOut = false;
            // With a null filter, the result stays false and nothing is filtered out.
            if (_propertyfilter != null)
            {
                filteroOut = _propertyfilter.IsFilterOut(prop);
            }
            return filteroOut;
        }
    }

    public class VALVARIADefaultPropertyFilterService : IValvariaUIPrpertyFilter
    {
        public bool IsFilterOut(IValvariaProperty prop)
        {
            return false;
        }
    }
}
