/*
 * Screen subject whose constructor sets its key to the re-cut screen factory; it also carries a
 * re-cut startup type value that callers set.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ReCutScreenSubject : VALVARIAScreenSubject
    {
        public ReCutScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.ReCutScreenFactory;
        }
        public VALVARIAReCutStartupType StartupType { get; set; }
    }
}
