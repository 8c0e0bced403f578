using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Icon choices for the message box; several names share one value, so Error, Hand and Stop
    /// compare equal.
    /// </summary>
    public enum VALVARIAMessageBoxWindowImage
    {
        /// <summary>
        /// Zero means the box shows no symbol.
        /// </summary>
        [Description("VStr:None")]
        None = 0,

        // Summary:
        //     The message box contains a symbol consisting of a white X in a circle with
        //     a red background.
        [Description("VStr:Error")]
        Error = 16,

        // Summary:
        //     The message box contains a symbol consisting of white X in a circle with a
        //     red background. Same as Microsoft.Windows.Controls.MessageBoxImage.Error.
        [Description("VStr:Hand")]
        Hand = 16,

        // Summary:
        //     The message box contains a symbol consisting of a white X in a circle with
        //     a red background. Same as Microsoft.Windows.Controls.MessageBoxImage.Error.
        [Description("VStr:Stop")]
        Stop = 16,

        // Summary:
        //     The message box contains a symbol consisting of a question mark in a circle.
        //     The question mark message icon is no longer recommended because it does not
        //     clearly represent a specific type of message and because the phrasing of
        //     a message as a question could apply to any message type. In addition, users
        //     can confuse the message symbol question mark with Help information. Therefore,
        //     do not use this question mark message symbol in your message boxes. The system
        //     continues to support its inclusion only for backward compatibility.
        [Description("VStr:Question")]
        Question = 32,

        // Summary:
        //     The message box contains a symbol consisting of an exclamation point in a
        //     triangle with a yellow background.
        [Description("VStr:Exclamation")]
        Exclamation = 48,

        // Summary:
        //     The message box contains a symbol consisting of an exclamation point in a
        //     triangle with a yellow background. Same as Microsoft.Windows.Controls.MessageBoxImage.Warning.
        [Description("VStr:Warning")]
        Warning = 48,

        // Summary:
        //     The message box contains a symbol consisting of a lowercase letter i in a
        //     circle.
        [Description("VStr:Information")]
        Information = 64,

        // Summary:
        //     The message box contains a symbol consisting of a lowercase letter i in a
        //     circle. Same as Microsoft.Windows.Controls.MessageBoxImage.Information.
        [Description("VStr:Asterisk")]
        Asterisk = 64
    }
}
