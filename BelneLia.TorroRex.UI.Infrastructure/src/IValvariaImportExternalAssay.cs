using BelneLia.TorroRex.UI.Infrastructure.DataType;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaImportExternalAssay
    {
        /// <summary>
        /// The IDs of the imported assays are added to assayIDLst; returns whether the import went
        /// ahead.
        /// </summary>
        bool ExecuteImportExternalAssay(ref List<Guid> assayIDLst, VALVARIANewAssaysOptions newAssayOption = null);


        /// <summary>
        /// Imports without user interaction; the IDs of the new assays are added to assayIDLst.
        /// </summary>
        void ExecuteImportExternalAssaySilence(VALVARIAAssayTemplate importtype, string fullpath, List<string> assayname, List<Guid> assayIDLst);

        /// <summary>
        /// Gets the assay names from the assay file.
        /// This function only support two templates, one is default mass online assay, the other is default Lab analysis assay.
        /// </summary>
        /// <param name="importtype">The import assay template type.</param>
        /// <param name="fullpath">The name of the file to get assay names from.</param>
        /// <returns>Assay name list</returns>
        List<string> GetAssayNameFromFile(VALVARIAAssayTemplate importtype, string fullpath);
    }
}
