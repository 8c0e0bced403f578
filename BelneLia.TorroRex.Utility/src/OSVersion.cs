/*
 * Names the Windows versions the code tells apart, with Default standing for any other system.
 */
namespace BelneLia.TorroRex.Utility
{
    public enum OSVersion
    {
        Window7,
        WindowVista,
        WindowXP,
        Default // Another OS version.
    };
}
