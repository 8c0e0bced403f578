// Stand-in for the vendor's WPF tab control and data grid (Infragistics.Windows.Controls,
// Infragistics.Windows.DataPresenter), which no package registry serves: plain WPF controls.
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    /// <summary>A tab control.</summary>
    public class XamTabControl : TabControl
    {
    }

    /// <summary>A tab of a XamTabControl.</summary>
    public class TabItemEx : TabItem
    {
    }
}

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>A data grid.</summary>
    public class XamDataGrid : DataGrid
    {
    }
}
