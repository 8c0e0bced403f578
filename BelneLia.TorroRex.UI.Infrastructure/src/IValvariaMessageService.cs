namespace BelneLia.TorroRex.UI.Infrastructure
{
    using System;
    using System.Windows;

    /// <summary>
    /// Service to handle messages.
    /// </summary>
    public interface IValvariaMessageService
    {
        /// <summary>
        /// Handles the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void HandleMessage(String message);

        /// <summary>
        /// Handles the message with default message structure as MS.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="choice">The choice of buttons.</param>
        /// <param name="choosenimage">The choosen images</param>
        /// <returns>MessageBoxResult</returns>
        MessageBoxResult HandleMessageWithMSStyle(String message, MessageBoxButton choice, MessageBoxImage choosenimage);

        /// <summary>
        /// Handles the message with new message structure defined by VALVARIA.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="choice">The choice of buttons.</param>
        /// <param name="choosenimage">The choosen images</param>
        /// <returns>MessageBoxResult</returns>
        MessageBoxResult HandleMessageWithVALVARIAStyle(String message, VALVARIAMessageBoxWindowButton choice, VALVARIAMessageBoxWindowImage choosenimage);
    }
}
