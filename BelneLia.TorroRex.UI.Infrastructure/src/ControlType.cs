/*
 * Lists control kinds; Normal is an alias that shares Button's value 0.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum ControlType
    {
        Button = 0,
        Checkbox = 1,
        Normal = Button
    }
}
