/*
 * Gives each assay of a case that has a tower list but no towers a default tower named "CDU". The
 * tower gets one cut per fractionation entry, then the first loss-stream cut.
 */
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIACaseExtensions
  {
    public static void CreateDefaultTower(this IValvariaCase valvariaCase)
    {
      if (valvariaCase == null)
        return;
      if (valvariaCase.PIMSTables == null)
        return;

      if (valvariaCase.PIMSTables.PIMSTableAssays == null)
        return;
      foreach (var assay in valvariaCase.PIMSTables.PIMSTableAssays)
      {
        if (assay.CutCrudes == null)
          continue;
        if (assay.CutCrudes.TowerList == null)
          continue;
        // Assays that already have any tower are skipped, so calling this again adds no second
        // default tower.
        if (assay.CutCrudes.TowerList.Towers.Count() > 0)
          continue;
        var defaultTower = assay.CutCrudes.TowerList.Create("CDU");
        foreach (var cutInfo in assay.CutCrudes.CrdFractionationList)
        {
          var tempCut = assay.CutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutInfo.PIMSCutCode);
          // Fractionation codes with no matching cut info get no tower cut, and neither do
          // loss-stream or non-distillation cuts; the loss stream is appended last instead.
          if (tempCut == null || tempCut.IsLossStream || tempCut.IsNonDistillationCut)
            continue;

          var cut = defaultTower.CutList.Create(cutInfo.PIMSCutCode);
          if (tempCut.ParentCut == null)
            cut.Type = VALVARIACutCrudesTowerCutType.SideReboiled;
        }
        var lossCut = assay.CutCrudes.CutInfoList.FirstOrDefault(x => x.IsLossStream);
        if (lossCut != null)
          defaultTower.CutList.Create(lossCut.PIMSCutCode);      
      }
    }
  }
}
