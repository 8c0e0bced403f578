/*
 * Lists button sets for a message window, each with a Description string; the first six members
 * take the values 0 to 5.
 */
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAMessageBoxWindowButton
    {
        [Description("VStr:OK")]
        OK = 0,

        [Description("VStr:OKCancel")]
        OKCancel = 1,

        [Description("VStr:AbortRetryIgnore")]
        AbortRetryIgnore = 2,

        [Description("VStr:YesNoCancel")]
        YesNoCancel = 3,

        [Description("VStr:YesNo")]
        YesNo = 4,

        [Description("VStr:RetryCancel")]
        RetryCancel = 5,

        /// <summary>
        /// Extended choices start at YesNoCancel + 10 = 13, so YesAllNo is 14 and YesNoAll is 15,
        /// which leaves a gap after RetryCancel at 5.
        /// </summary>
        [Description("VStr:YesAllNoAll")]
        YesAllNoAll = YesNoCancel + 10,

        [Description("VStr:YesAllNo")]
        YesAllNo = YesNoCancel + 11,

        [Description("VStr:YesNoAll")]
        YesNoAll = YesNoCancel + 12
    }
}
