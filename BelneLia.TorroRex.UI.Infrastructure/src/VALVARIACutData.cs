/*
 * Plain holder for a named cut, with its upper and lower temperatures as text and a column index.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACutData
    {
        public string CutName { get; set; }
        public string UpperTemperature { get; set; }
        public string LowerTemplerature { get; set; }
        public int ColIndex { get; set; }
    }
}
