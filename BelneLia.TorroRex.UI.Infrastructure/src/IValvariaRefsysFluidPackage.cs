/*
 * Contract that writes property table data for a sequence of component formats into an assay.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaRefsysFluidPackage
    {
        void WritePropertyTableData(IEnumerable<VALVARIAComponentFormat> ComponentList, IValvariaAssay assay);
    }
}
