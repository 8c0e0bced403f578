/*
 * Holds the Unity container given at construction in a public field.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyMap
    {
        public IUnityContainer _unityContainer;
        public VALVARIAPropertyMap(IUnityContainer container)
        {
            _unityContainer = container;
        }
    }
}
