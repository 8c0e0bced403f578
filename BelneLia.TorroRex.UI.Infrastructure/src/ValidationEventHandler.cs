/*
 * Declares the handler signature for ValidationEventArgs events.
 */
namespace BelneLia.TorroRex.UI.Infrastructure {
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
