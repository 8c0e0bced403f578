/*
 * Declares PlotType, which selects a kind of plot, and RibbonControlSize, whose values begin at 1.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public enum PlotType {
        cutdist,
        cutprop,
        cutvisc,
        cutyield,
        pna,
        propprof, 
        visctemp,
        propprofrecut,
        cutquality,
        MCsegmentprob,
        MCpropprof,
        MCresidual,
        MCMolDist,
        MCMolDistResult,
        mcpna,
        bubble
    }

    public enum RibbonControlSize {
        ImageAndTextNormal = 1,
        ImageAndTextLarge,
        ImageOnly,
        /// <summary>
        /// Middle has the same value, 1, as ImageAndTextNormal, so the two compare equal.
        /// </summary>
        Middle = ImageAndTextNormal
    }

}
