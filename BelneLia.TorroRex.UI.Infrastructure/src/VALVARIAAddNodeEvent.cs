using System;
using System.Collections.Generic;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells the navigator that SubModels were added under the view model Updatenode.
    /// </summary>
    public class VALVARIAAddNodeEvent : RoutedCompositePresentationEvent<VALVARIAAddNodeEventArgs>
    {
    }

    public class VALVARIAAddNodeEventArgs : EventArgs
    {
        public IValvariaViewModel Updatenode { get; set; }

        public List<IValvariaViewModel> SubModels { get; set; }
    }
}
