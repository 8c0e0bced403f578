/*
 * Appends a crude to a supply by copying its crudes into a new list, adding the crude and
 * assigning the list back; null Crudes start as an empty list.
 */
using System.Linq;
using System.Collections.Generic;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIAPscSupplyExtensions
  {
    public static void AddPscCrude(this Supply supply, Crude pscCrude)
    {
      if (supply == null)
        return;
      if (pscCrude == null)
        return;
      if (supply.Crudes == null)
        supply.Crudes = new List<Crude>();
      var crudes = supply.Crudes.ToList();
      crudes.Add(pscCrude);
      supply.Crudes = crudes;
    }
  }
}
