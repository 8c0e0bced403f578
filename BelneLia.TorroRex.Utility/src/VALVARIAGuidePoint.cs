/*
 * A mutable pair of double coordinates, X and Y, with no logic.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAGuidePoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
