/*
 * Routed presentation event whose payload is the list of assays to add.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysEvent : RoutedCompositePresentationEvent<VALVARIAAddAssaysEventArgs> { }
}
