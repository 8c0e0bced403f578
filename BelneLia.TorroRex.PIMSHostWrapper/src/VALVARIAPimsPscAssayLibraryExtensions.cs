/*
 * Returns, as a new list, the References of the first assay-library entity named assayBranchName.
 * It returns null for an empty name, a null list, an unmatched name or missing references.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIAPimsPscAssayLibraryExtensions
  {
    public static IEnumerable<String> GetCdNames(this IEnumerable<EntityBase> assayLibInfoList, String assayBranchName)
    {
      if (String.IsNullOrEmpty(assayBranchName))
        return null;
      if (assayLibInfoList == null)
        return null;
      var assay = assayLibInfoList.FirstOrDefault(x => x.Name == assayBranchName);
      if (assay == null)
        return null;
      if (assay.References == null)
        return null;
      return assay.References.ToList();
    }
  }
}
