/*
 * Contract that returns the assays selected in a given view model as a list.
 */
using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaAssaySummary
    {
        List<IValvariaAssay> GetAllSelectedAssays(IValvariaViewModel viewModel);
    }
}
