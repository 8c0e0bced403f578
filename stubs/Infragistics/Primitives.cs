// Stand-in for the vendor's shared WPF primitives (Infragistics.Windows.Controls), which no package
// registry serves: the resource keys of the theme brushes the code looks up.
using System.Windows;

namespace Infragistics.Windows.Controls
{
    /// <summary>Keys of the theme brushes.</summary>
    public static class PrimitivesBrushKeys
    {
        public static readonly ResourceKey TabContentBackgroundFillKey =
            new ComponentResourceKey(typeof(PrimitivesBrushKeys), "TabContentBackgroundFill");
    }
}
