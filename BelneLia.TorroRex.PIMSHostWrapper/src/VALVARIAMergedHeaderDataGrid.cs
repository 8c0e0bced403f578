/*
 * Builds a fixed, read-only grid of six columns bound by path to properties of the row objects.
 * The bound and marginal columns get a two-line header, with the group header above the column's
 * own, so the grid shows a merged header without a separate header band. Every column is a plain
 * text column, and all of them are built in the constructor.
 */
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Read-only grid of the key active constraints (KeyActiveContraintsItem rows). The bound and
    /// marginal columns carry their case's header above their own, as the merged header of the
    /// exported sheet does.
    /// </summary>
    public class VALVARIAMergedHeaderDataGrid : DataGrid
    {
        public VALVARIAMergedHeaderDataGrid()
        {
            // The columns are added by hand below. With auto-generation left on, setting
            // ItemsSource would add a second set of columns built from the row properties.
            AutoGenerateColumns = false;
            IsReadOnly = true;
            AddColumn(null, VALVARIABasicScreensResource.Text_Label, "Name");
            AddColumn(null, VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString7, "Description");
            // The Ref and Eva pairs each share one group header, and the marginal header text is
            // the same in both pairs.
            AddColumn(VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString1, VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString5, "RefActiveBound");
            AddColumn(VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString1, VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString4, "RefMarginal");
            AddColumn(VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString2, VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString3, "EvaActiveBound");
            AddColumn(VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString2, VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString4, "EvaMarginal");
        }

        /// <summary>
        /// A null groupHeader gives a one-line header. Otherwise the parts are joined with a
        /// newline, so group "A" and header "B" give "A\nB". A path that names no row property
        /// leaves its column empty, because WPF bindings fail silently.
        /// </summary>
        private void AddColumn(string groupHeader, string header, string path)
        {
            Columns.Add(new DataGridTextColumn
            {
                Header = groupHeader == null ? header : groupHeader + "\n" + header,
                Binding = new Binding(path)
            });
        }
    }
}
