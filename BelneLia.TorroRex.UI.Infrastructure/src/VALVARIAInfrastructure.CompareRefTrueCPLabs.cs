/*
 * Declares MapOptions, selecting mapping by parameter or by component.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public enum MapOptions {
        Parameter  = 0,
        Component = 1
    }

} 
