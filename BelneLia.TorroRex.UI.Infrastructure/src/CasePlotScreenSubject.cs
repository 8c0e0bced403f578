/*
 * Represents a case plot screen subject: Plot always reads back as "Plot" and discards writes,
 * while DisplayText keeps whatever is assigned.
 */
using BelneLia.TorroRex.Infrastructure;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class CasePlotScreenSubject : VALVARIAAdditionalScreenSubject
    {
        public string Plot
        {
            get
            {
                return "Plot";
            }
            set
            {
                return;
            }
        }
        public string DisplayText { get; set; }
    }
}
