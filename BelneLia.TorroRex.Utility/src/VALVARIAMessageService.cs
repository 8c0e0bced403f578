using System.Windows;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Shows messages through the IValvariaMessageService registered in the application's
    /// container, or through VALVARIADefalultMessageService when none is registered.
    /// </summary>
    public static class VALVARIAMessageService
    {
        private static IValvariaMessageService Service
        {
            get
            {
                IUnityContainer container = VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
                if (container != null && container.IsRegistered<IValvariaMessageService>())
                {
                    return container.Resolve<IValvariaMessageService>();
                }
                return new VALVARIADefalultMessageService();
            }
        }

        public static void HandleMessage(string message)
        {
            Service.HandleMessage(message);
        }

        public static MessageBoxResult HandleMessageWithVALVARIAStyle(string message, VALVARIAMessageBoxWindowButton choice, VALVARIAMessageBoxWindowImage choosenimage)
        {
            return Service.HandleMessageWithVALVARIAStyle(message, choice, choosenimage);
        }
    }
}
