/*
 * Bundles a VmGuid with the PimsCode and NewAssayName strings, which start as Guid.Empty and null.
 * The class name keeps the Agrs spelling, and the event's generic argument refers to it by that
 * name.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Event parameter for event VALVARIACutCrudesSetupInfoChangedEvent.
    /// </summary>
    public class VALVARIACutCrudesSetupInfoChangedEventAgrs : EventArgs 
    {
        public Guid VmGuid
        {
            get;
            set;
        }

        public String PimsCode
        {
            get;
            set;
        }

        public String NewAssayName
        {
            get;
            set;
        }

        public VALVARIACutCrudesSetupInfoChangedEventAgrs()
            : base()
        {
        }
    }
}
