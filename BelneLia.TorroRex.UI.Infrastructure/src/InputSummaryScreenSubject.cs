/*
 * Screen subject with no data of its own; its constructor sets its key to the input summary screen
 * factory.
 */
using BelneLia.TorroRex.Infrastructure;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class InputSummaryScreenSubject : VALVARIAScreenSubject
    {
        public InputSummaryScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.InputSummaryScreenFactory;
        }
    }
}
