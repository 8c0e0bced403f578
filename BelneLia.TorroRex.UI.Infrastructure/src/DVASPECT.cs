/*
 * Values are powers of two, so each occupies a distinct bit.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    internal enum DVASPECT
    {
        DVASPECT_CONTENT = 1,
        DVASPECT_THUMBNAIL = 2,
        DVASPECT_ICON = 4,
        DVASPECT_DOCPRINT = 8
    }
}
