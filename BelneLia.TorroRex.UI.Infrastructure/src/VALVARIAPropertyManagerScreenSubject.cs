/*
 * Screen subject with no data of its own; its constructor sets its key to the property manager
 * screen factory.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPropertyManagerScreenSubject : VALVARIAScreenSubject
    {
        public VALVARIAPropertyManagerScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.VALVARIAPropertyManagerScreenFactory;
        }
    }
}
