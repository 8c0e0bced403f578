using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAExternalAssayDownloadScreenSubject : VALVARIAScreenSubject
    {
        public VALVARIAExternalAssayDownloadScreenSubject()
        {
            // A literal key, not taken from VALVARIAScreenFactoryKeys like most subjects.
            ScreenFactoryKey = "VALVARIAExternalAssayDownloadScreenFactory";
        }
    }
}
