/*
 * Holds an assay description name together with a checked flag, marked so both values can be
 * written and read by data-contract serializers.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class VALVARIAAssayDescriptionInfo
    {
        string _DescriptionName;
        bool _IsChecked;

        /// <summary>
        /// Sets both values at once; the type offers no parameterless constructor.
        /// </summary>
        public VALVARIAAssayDescriptionInfo(string name, bool ischecked)
        {
            _DescriptionName = name;
            _IsChecked = ischecked;
        }

        /// <summary>
        /// Only members marked DataMember are serialized; the backing fields themselves are not.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DescriptionName
        {
            get
            {
                return _DescriptionName;
            }
            set
            {
                _DescriptionName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
            }
        }
    }
}
