using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// VALVARIA UI Event for VALVARIA hosted presentation compiler views to communiate to assay input views.
    /// </summary>
    public class VALVARIAInputViewEvent : RoutedCompositePresentationEvent<VALVARIAInputViewEventArgs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAInputViewEvent"/> class.
        /// </summary>
        public VALVARIAInputViewEvent()
        {
            // Assigning the appropriate event routing strategy
            RoutingStrategy = CompositeEventRoutingStrategy.Direct;
        }
    }
}
