using System.Data;
using BelneLia.TorroRex.UI.Infrastructure.DataType;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Settings shared by the export screens.
    /// </summary>
    public interface IValvariaExportSetting
    {
        /// <summary>
        /// get selected assays
        /// </summary>
        DataTable SelectedAssays { get; set; }

        /// <summary>
        /// get the flag is whether export to csv document from Template
        /// </summary>
        bool IsImportFromTemplate { get; set; }

        /// <summary>
        /// get the flag is whether export to csv document from PIMS
        /// </summary>
        bool IsImportFromPIMS { get; set; }

        /// <summary>
        /// get template object
        /// </summary>
        IValvariaTemplate ValvariaTemplate { get; set; }

        /// <summary>
        /// get the table of cuts for preview grid
        /// </summary>
        DataTable PreviewCuts { get; set; }

        /// <summary>
        /// The target file and sheet of the export.
        /// </summary>
        string FileName { get; set; }
        string SheetName { get; set; }
    }
}
