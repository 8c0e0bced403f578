/*
 * Contract that saves the format when the default changes, plus a settable flag.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaRecutSaveFormat
    {
        void SaveFormatOnDefaultChanged();

        bool IsDefaultFormatChanged { get; set;}
    }
}
