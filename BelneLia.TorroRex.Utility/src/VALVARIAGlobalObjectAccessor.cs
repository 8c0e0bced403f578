using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// One place to reach the application's Unity container from code that is not created by it.
    /// The host sets UnityContainer when it starts.
    /// </summary>
    public class VALVARIAGlobalObjectAccessor
    {
        private static readonly VALVARIAGlobalObjectAccessor _instance = new VALVARIAGlobalObjectAccessor();

        private VALVARIAGlobalObjectAccessor()
        {
        }

        public static VALVARIAGlobalObjectAccessor Instance
        {
            get { return _instance; }
        }

        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Sets the [Dependency] members of an object created outside the container.
        /// </summary>
        public object BuildUpInstance(object instance)
        {
            return UnityContainer.BuildUp(instance.GetType(), instance);
        }
    }
}
