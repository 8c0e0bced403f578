/*
 * Names a command in CommandName and passes an untyped Parameter, both null until set, on top of
 * VALVARIABasicEventArgs.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIARunCommandEventArgs : VALVARIABasicEventArgs
    {
        public String CommandName
        {
            get;
            set;
        }

        public Object Parameter
        {
            get;
            set;
        }

        public VALVARIARunCommandEventArgs()
            : base()
        {
        }
    }
}
