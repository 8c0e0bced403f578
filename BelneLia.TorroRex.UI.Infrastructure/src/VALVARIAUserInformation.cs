/*
 * Holds a user's display text, an ID and several path settings, all as settable strings.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAUserInformation
    {
        public string DisplayText { get; set; }
        public string DomainPath { get; set; }
        public string CustomerPath { get; set; }
        public string ID { get; set; }
        public string ScdCalculationPath { get; set; }
    }
}
