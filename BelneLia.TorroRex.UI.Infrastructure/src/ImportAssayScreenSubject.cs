/*
 * Screen subject carrying a file path; it keeps the base's empty factory key.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ImportAssayScreenSubject : VALVARIAScreenSubject
    {

        public string FilePath { get; set; }
    }
}
