/*
 * Lists tower cut kinds marked DataContract, so data-contract serialization writes each member as
 * its EnumMember code rather than its name.
 */
using System.Runtime.Serialization;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    [DataContract]
    public enum VALVARIAServiceTowerCutType
    {
        /// <summary>
        /// None serializes as an empty string, while every other member has a non-empty short code.
        /// </summary>
        [EnumMember(Value = "")]
        None,
        [EnumMember(Value = "Fd")]
        Feed,
        [EnumMember(Value = "Pr")]
        Product,
        [EnumMember(Value = "Ls")]
        Loss,
        [EnumMember(Value = "Ig")]
        Ignore,
        [EnumMember(Value = "LSR")]
        LSR,
        [EnumMember(Value = "HSR")]
        HSR,
        [EnumMember(Value = "A_Ave")]
        A_Ave,
        [EnumMember(Value = "A_Real")]
        A_Real
    }
}
