/*
 * Screen subject that carries a case name; its constructor sets its factory key to the case screen
 * factory.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class CaseScreenSubject : VALVARIAScreenSubject
    {
        public CaseScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.CaseScreenFactory;
        }
        public string CaseName { get; set; }
    }
}
