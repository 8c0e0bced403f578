/*
 * Declares an empty class with no members or behavior.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyValueUnit
    {
    }
}
