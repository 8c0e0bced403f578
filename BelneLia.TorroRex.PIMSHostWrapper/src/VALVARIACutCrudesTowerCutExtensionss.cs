/*
 * Extension methods that find the cut-info entry whose PIMSCutCode equals the tower cut's Name and
 * return its NewIBP or NewFBP, or NaN when either argument is null or nothing matches.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIACutCrudesTowerCutExtensionss
    {
        public static Double GetIvt(this IValvariaCutCrudesTowerCut towerCut, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            if (towerCut == null || cutInfos == null) return Double.NaN;

            // Find returns the first match, so if several entries share a code, the earliest in
            // the list wins.
            IValvariaCutCrudesCutInfo? info = cutInfos.Find(x => x.PIMSCutCode == towerCut.Name);
            if (info == null) return Double.NaN;

            return info.NewIBP;
        }

        public static Double GetFvt(this IValvariaCutCrudesTowerCut towerCut, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            if (towerCut == null || cutInfos == null) return Double.NaN;

            IValvariaCutCrudesCutInfo? info = cutInfos.Find(x => x.PIMSCutCode == towerCut.Name);
            if (info == null) return Double.NaN;

            return info.NewFBP;
        }
    }
}
