/*
 * Screen subject carrying a stream name; its factory key is fixed in the constructor, and callers
 * fill StreamName after creating it.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAAssayWatcherScreenSubject : VALVARIAScreenSubject
    {
        public VALVARIAAssayWatcherScreenSubject()
        {
            // A literal key, not taken from VALVARIAScreenFactoryKeys.
            ScreenFactoryKey = "VALVARIAAssayWatcherScreenFactory";
        }

        public string StreamName { get; set; }
    }
}
