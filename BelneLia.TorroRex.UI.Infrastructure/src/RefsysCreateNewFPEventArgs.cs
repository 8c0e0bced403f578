/*
 * Carries an Fp name and Fp XML text as settable strings, both null until the publisher assigns
 * them.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class RefsysCreateNewFPEventArgs : EventArgs
    {
        public RefsysCreateNewFPEventArgs() : base()
        {
        }

        public String FpName { get; set; }

        public String FpXmlData { get; set; }
    }
}
