/*
 * Carries a property change through the routed event: the arguments take the property id and
 * change type in the constructor and fix them there, while the name is optional.
 */
using System;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells that a user property or formula property was added, changed or removed.
    /// </summary>
    public class VALVARIAPropertyCustomizationEvent : RoutedCompositePresentationEvent<VALVARIAPropertyCustomizationEventArgs>
    {
    }

    public class VALVARIAPropertyCustomizationEventArgs : EventArgs
    {
        public VALVARIAPropertyCustomizationEventArgs(Guid propertyID, VALVARIAPropertyCustomerizationType changeType)
        {
            PropertyID = propertyID;
            ChangeType = changeType;
        }

        public Guid PropertyID { get; private set; }

        public VALVARIAPropertyCustomerizationType ChangeType { get; private set; }

        /// <summary>
        /// Left null unless the sender assigns it after construction.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
