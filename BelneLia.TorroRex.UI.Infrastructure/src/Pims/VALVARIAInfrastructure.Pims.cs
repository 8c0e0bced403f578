/*
 * Declares a serializable volume-or-mass basis; Unknown is fixed at 999.
 */
using System.Runtime.Serialization;


namespace BelneLia.TorroRex.UI.Infrastructure.Pims {
    [DataContract()]
    public enum VALVARIAPimsBasisType {
        [EnumMember()]
        Volume,
        [EnumMember()]
        Mass,
        [EnumMember()]
        Unknown = 999
    }
}
