/*
 * Screen subject with no data of its own; its constructor sets its factory key to the component
 * manager screen factory.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ComponentManagerScreenSubject : VALVARIAScreenSubject
    {
        public ComponentManagerScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.ComponentManagerScreenFactory;
        }
    }
}
