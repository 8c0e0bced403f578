namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Infrastructure;

    /// <summary>
    /// Define the extensions base on the IValvariaCutCrudesTower
    /// </summary>
    public static class VALVARIACutCrudesTowerExtensions
    {
        /// <summary>
        /// All feeds are continuous in temps.
        ///    - Exclude "Ignored Cuts" feeds.
        ///    - For "Normal Cuts" feeds, the IVT does not duplicate, and the FVT does not duplicate, the coverage should include all value from  the minmum IVT to the maxmimum FVT
        /// </summary>
        /// <param name="tower">The assay's cutCrudesTower</param>
        /// <param name="type">The <see cref="VALVARIACutCrudesTowerCutType"/> of cut</param>
        /// <param name="cutInfos">The cut infos</param>
        /// <returns>True, all feeds are continuous, otherwise false</returns>
        public static bool IsFeeOrProductTempContiguous(this IValvariaCutCrudesTower tower, VALVARIACutCrudesTowerCutType type, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            // Each empty or missing input counts as valid, so the check passes when there is
            // nothing to compare.
            if (tower == null || tower.CutList == null || tower.CutList.Cuts.Count() == 0)
            {
                return true;
            }

            if (cutInfos == null || cutInfos.Count == 0)
            {
                return true;
            }

            var cuts = tower.CutList.Cuts.Where(x => x.Type == type).ToList();
            if (cuts.Count == 0)
            {
                return true;
            }

            // Cuts whose info is missing or not a normal cut are left out, so ignored cuts never
            // break or bridge the range. A feed with no matching PIMSCutCode is dropped without
            // notice.
            var normalCuts = cuts.Where(feed =>
            {
                var cutInfo = cutInfos.Find(cutInfo => { return cutInfo.PIMSCutCode == feed.Name; });
                if (cutInfo != null && cutInfo.IsNormalCut())
                {
                    return true;
                }

                return false;
            }).ToList();

            if (normalCuts.Count == 0)
            {
                return true;
            }

            var ivts = normalCuts.Select(x => x.GetIvt(cutInfos)).ToList();
            var fvts = normalCuts.Select(x => x.GetFvt(cutInfos)).ToList();

            // Distinct uses exact double equality, so two starts that differ only by rounding
            // count as different here, even though the joining checks below treat them as equal
            // within TOL.
            if (ivts.Distinct().ToList().Count != ivts.Count())
            {
                return false;
            }

            if (fvts.Distinct().ToList().Count != fvts.Count())
            {
                return false;
            }

            var minIvt = ivts.Min();
            var maxFvt = fvts.Max();
            foreach (var feedIvt in ivts)
            {
                // The lowest IVT is the open start of the whole range and has no FVT before it.
                // The comparison is exact, and that holds because minIvt is taken from this same
                // list.
                if (feedIvt == minIvt)
                {
                    continue;
                }

                // Every IVT except the lowest must equal exactly one FVT within TOL, so each cut
                // starts where another ends. For example, cuts 50-100, 100-150 and 150-200 pass,
                // while 50-100 and 110-200 fail at 110.
                var fvtCount = fvts.Where(d => System.Math.Abs(d - feedIvt) < VALVARIAPreDefineValue.TOL).ToList().Count;
                if (fvtCount != 1)
                {
                    return false;
                }
            }

            foreach (var feedFVT in fvts)
            {
                // The highest FVT is the open end of the whole range, so no cut may start there.
                if (feedFVT == maxFvt)
                {
                    continue;
                }

                // This is the mirror check: every FVT except the highest must equal exactly one
                // IVT within TOL, which also rejects ranges whose ends match no other start.
                var ivtCount = ivts.Where(d => System.Math.Abs(d - feedFVT) < VALVARIAPreDefineValue.TOL).ToList().Count;
                if (ivtCount != 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// All products and the only Swing Cut are continuous in temps.
        /// </summary>
        /// <param name="tower">The assay's cutCrudesTower</param>
        /// <param name="type">The <see cref="VALVARIACutCrudesTowerCutType"/> of cut</param>
        /// <param name="cutInfos">The cut infos</param>
        /// <returns>True, all products are continuous, otherwise false</returns>
        public static bool IsProductAndSwingTempContiguous(this IValvariaCutCrudesTower tower, VALVARIACutCrudesTowerCutType type, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            if (tower == null || tower.CutList == null || tower.CutList.Cuts.Count() == 0)
            {
                return true;
            }

            if (cutInfos == null || cutInfos.Count == 0)
            {
                return true;
            }

            // Product and swing cuts are checked together as one chain, and the type parameter is
            // not used here. A swing cut therefore has to fill a gap between products instead of
            // overlapping them.
            var cuts = tower.CutList.Cuts.Where(x => (x.Type == VALVARIACutCrudesTowerCutType.Product || x.Type == VALVARIACutCrudesTowerCutType.Swing)).ToList();
            if (cuts.Count == 0)
            {
                return true;
            }

            var normalCuts = cuts.Where(feed =>
            {
                var cutInfo = cutInfos.Find(cutInfo => { return cutInfo.PIMSCutCode == feed.Name; });
                if (cutInfo != null && cutInfo.IsNormalCut())
                {
                    return true;
                }

                return false;
            }).ToList();

            if (normalCuts.Count == 0)
            {
                return true;
            }

            var ivts = normalCuts.Select(x => x.GetIvt(cutInfos)).ToList();
            var fvts = normalCuts.Select(x => x.GetFvt(cutInfos)).ToList();

            if (ivts.Distinct().ToList().Count != ivts.Count())
            {
                return false;
            }

            if (fvts.Distinct().ToList().Count != fvts.Count())
            {
                return false;
            }

            var minIvt = ivts.Min();
            var maxFvt = fvts.Max();
            foreach (var feedIvt in ivts)
            {
                if (feedIvt == minIvt)
                {
                    continue;
                }

                var fvtCount = fvts.Where(d => System.Math.Abs(d - feedIvt) < VALVARIAPreDefineValue.TOL).ToList().Count;
                if (fvtCount != 1)
                {
                    return false;
                }
            }

            foreach (var feedFVT in fvts)
            {
                if (feedFVT == maxFvt)
                {
                    continue;
                }

                var ivtCount = ivts.Where(d => System.Math.Abs(d - feedFVT) < VALVARIAPreDefineValue.TOL).ToList().Count;
                if (ivtCount != 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check the temps of products, if exists, must cover the IVT (or PC or IBP) and FVT (Or FBP)
        /// </summary>
        /// <param name="tower">The crude cut tower</param>
        /// <param name="cutInfos">Represents the ordering and conversion information for PIMS cut names</param>
        /// <returns>True, if product temps are contiguous, otherwise false</returns>
        public static bool ProductTempsSpanIvt2Fvt(this IValvariaCutCrudesTower tower, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            if (tower == null)
            {
                return true;
            }

            // CutList is not null-checked here. Only a null tower returns early.
            var products = tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Product).ToList();
            if (products.Count == 0)
            {
                return true;
            }

            // the product cut should contain pure component cut
            var hasPcs = HasPureComponentProducts(cutInfos, products);

            // has IVT = PC or IBP
            var hasIvtPc = HasIvtPcSign(cutInfos, products);
            // The product side counts as starting at the lowest point if any product is a pure
            // component, or if any product's IVT equals PC or IBP within TOL.
            if (!hasPcs && !hasIvtPc)
            {
                return false;
            }

            // has FVT = FBP
            var hasFbp = HasFvtSign(cutInfos, products);
            // At least one product must end at FBP within TOL. Without one the products cannot
            // reach the top of the boiling range.
            if (!hasFbp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Product list should contain pure component
        /// </summary>
        /// <param name="cutInfos">Cut crudes tower cut info list</param>
        /// <param name="products">Product list</param>
        /// <returns>Pure component exists or not</returns>
        private static bool HasPureComponentProducts(List<IValvariaCutCrudesCutInfo> cutInfos, List<IValvariaCutCrudesTowerCut> products)
        {
            bool hasPcs = true;
            // The result is true as soon as any product's cut info is marked IsPureComponent.
            // Products with no matching info count as not pure.
            if (products.Where(product =>
            {
                var cutInfo = cutInfos.Find(cutInfo => { return cutInfo.PIMSCutCode == product.Name; });
                if (cutInfo != null && cutInfo.IsPureComponent)
                {
                    return true;
                }

                return false;
            }).ToList().Count() != 0)
            {
                hasPcs = true;
            }
            else
            {
                hasPcs = false;
            }

            return hasPcs;
        }

        /// <summary>
        /// Product list should contain PC or IBP sign
        /// </summary>
        /// <param name="cutInfos">Cut crudes tower cut info list</param>
        /// <param name="products">Product list</param>
        /// <returns>Has PC or IBP sign or not</returns>
        private static bool HasIvtPcSign(List<IValvariaCutCrudesCutInfo> cutInfos, List<IValvariaCutCrudesTowerCut> products)
        {
            bool hasIvtPc = true;
            // FirstOrDefault returning null means no product starts at PC or IBP.
            if (products.FirstOrDefault(cut =>
            {
                double ivt = cut.GetIvt(cutInfos);
                if (System.Math.Abs(ivt - VALVARIAPreDefineValue.PC) < VALVARIAPreDefineValue.TOL || System.Math.Abs(ivt - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
                {
                    return true;
                }

                return false;
            }) == null)
            {
                hasIvtPc = false;
            }

            return hasIvtPc;
        }

        /// <summary>
        /// Product list should contain FBP sign
        /// </summary>
        /// <param name="cutInfos">Cut crudes tower cut info list</param>
        /// <param name="products">Product list</param>
        /// <returns>Has FBP sign or not</returns>
        private static bool HasFvtSign(List<IValvariaCutCrudesCutInfo> cutInfos, List<IValvariaCutCrudesTowerCut> products)
        {
            bool hasFbp = true;
            // FirstOrDefault returning null means no product ends at FBP.
            if (products.FirstOrDefault(cut =>
            {
                var fvt = cut.GetFvt(cutInfos);
                if (System.Math.Abs(fvt - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
                {
                    return true;
                }

                return false;
            }) == null)
            {
                hasFbp = false;
            }

            return hasFbp;
        }

        /// <summary>
        /// Check the temps of products, if exists, must span across the feed temps
        /// </summary>
        /// <param name="tower">The crude cut tower</param>
        /// <param name="cutInfos">Represents the ordering and conversion information for PIMS cut names</param>
        /// <returns>True, if product temps are contiguous, otherwise false</returns>
        public static bool ProductTempSpanFeedTemp(this IValvariaCutCrudesTower tower, List<IValvariaCutCrudesCutInfo> cutInfos)
        {
            if (tower == null)
            {
                return true;
            }

            var feeds = tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Feed).ToList();
            var products = tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Product).ToList();
            if (feeds.Count == 0)
            {
                return true;
            }

            // A tower that has feeds but no products cannot pass, because nothing spans the feeds.
            if (feeds.Count != 0 && products.Count == 0)
            {
                return false;
            }

            // get fvts, ifts
            var feedIvts = feeds.Select(feed => feed.GetIvt(cutInfos)).ToList();
            var feedFvts = feeds.Select(feed => feed.GetFvt(cutInfos)).ToList();
            var productIvts = products.Select(product => product.GetIvt(cutInfos)).ToList();
            var productFvts = products.Select(product => product.GetFvt(cutInfos)).ToList();

            // check if the selection is complete : from IVT or PC to FVT or FBP, while other selections (like Naphtha and Diesel) are not continuous
            var minFeedIvt = feedIvts.Min();
            var maxFeedFvt = feedFvts.Max();
            var minProductIvt = productIvts.Min();
            var maxProductFvt = productFvts.Max();

            // Naphtha and Diesel can # be continuous, but the whole selection span more than feeds
            if (System.Math.Abs(minFeedIvt - minProductIvt) > VALVARIAPreDefineValue.TOL)
            {
                return false;
            }

            if (System.Math.Abs(maxFeedFvt - maxProductFvt) > VALVARIAPreDefineValue.TOL)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the cut combines with cut (an ignored cut or a swing cut) defined in a tower list
        /// is inextricable cut pair in multi towers
        /// </summary>
        /// <param name="cutInfo">The cut info for an ignored cut</param>
        /// <param name="towerList">The tower list</param>
        /// <returns>True or false</returns>
        public static bool ProductNotBelongToMultiTowers(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList)
        {
            if (cutInfo == null)
            {
                return true;
            }

            if (towerList == null || towerList.Towers == null)
            {
                return true;
            }

            var validTowers = cutInfo.GetTowersContainingCutInfo(towerList, VALVARIACutCrudesTowerCutType.Product);
            // A cut may be a product in at most one tower. Being a product in zero towers still
            // passes.
            if (validTowers.Count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the cut combines with cut (an ignored cut) is contained in at least one tower
        /// </summary>
        /// <param name="cutInfo">The cut info for an ignored cut</param>
        /// <param name="towerList">The tower list</param>
        /// <param name="type">Type to determine internal or external operation information</param>
        /// <returns>The tower list that contained.</returns>
        private static List<IValvariaCutCrudesTower> GetTowersContainingCutInfo(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList, VALVARIACutCrudesTowerCutType type)
        {
            return towerList.Towers.Where((tower) =>
            {
                // A tower without a cut list is never counted, so it cannot cause a duplicate.
                if (tower.CutList == null || tower.CutList.Cuts == null)
                {
                    return false;
                }

                // A cut is matched by its PIMSCutCode. The tower is counted only when the cut
                // found there has exactly the requested type.
                var towerCut = tower.CutList.Find(cutInfo.PIMSCutCode);
                if (towerCut == null)
                {
                    return false;
                }
                else if (towerCut.Type == type)
                {
                    return true;
                }

                return false;
            }).ToList();
        }

        /// <summary>
        /// Check whether a cut in all the tower is emtpy or not. Iff all the towers' cut is empty, return ture, otherwise false
        /// </summary>
        /// <param name="cutInfo">Represents the ordering and conversion information for PIMS cut names</param>
        /// <param name="towerList">Represents a collection of crude cut tower objects to be considered</param>
        /// <returns>Current state if the cut exist</returns>
        public static bool IsCutEmptyInTowers(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList)
        {
            // This is true only when every tower holds this cut as Empty. A tower that lacks the
            // cut entirely makes it false. With no towers at all, both counts are 0 and the result
            // is true. towerList and cutInfo are not null-checked.
            var validTowers = cutInfo.GetTowersContainingCutInfo(towerList, VALVARIACutCrudesTowerCutType.Empty);
            return validTowers.Count == towerList.Towers.Count();
        }

        /// <summary>
        /// Check the empty cuts of a tower. If all the tower's cuts are empty, return false, otherwise true
        /// </summary>
        /// <param name="tower">IValvariaCutCrudesTower interface</param>
        /// <returns>True or false</returns>
        public static bool IsTowerEmpty(this IValvariaCutCrudesTower tower)
        {
            if (tower == null)
            {
                return true;
            }

            // This returns false when every cut is Empty, which includes a tower with zero cuts.
            // Despite the name, true means the tower has at least one cut that is not Empty.
            if (tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Empty).ToList().Count() == tower.CutList.Cuts.Count())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the ingored cut combines with ingored cut is contained in only one tower
        /// </summary>
        /// <param name="cutInfo">The cut info for an ignored cut</param>
        /// <param name="towerList">The tower list</param>
        /// <returns>True or false</returns>
        public static bool IgnoredCutNotBelongToMultiTowers(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList)
        {
            if (cutInfo == null)
            {
                return true;
            }

            if (towerList == null || towerList.Towers == null)
            {
                return true;
            }

            var validTowers = cutInfo.GetTowersContainingCutInfo(towerList, VALVARIACutCrudesTowerCutType.Ignored);
            // An ignored cut may be marked Ignored in at most one tower.
            if (validTowers.Count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the ingored cut combines with feed cut is contained in no tower
        /// </summary>
        /// <param name="cutInfo">The cut info for a ignored cut</param>
        /// <param name="towerList">The tower list</param>
        /// <returns>True or false</returns>
        public static bool IgnoredCutNotBelongToFeedOfOtherTowers(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList)
        {
            if (cutInfo == null)
            {
                return true;
            }

            if (towerList == null || towerList.Towers == null)
            {
                return true;
            }

            var validTowers = cutInfo.GetTowersContainingCutInfo(towerList, VALVARIACutCrudesTowerCutType.Feed);
            // An ignored cut must not appear as a feed in any tower, so even one match fails.
            if (validTowers.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the ingored cut combines with product cut is contained in no tower
        /// </summary>
        /// <param name="cutInfo">The cut info for a ignored cut</param>
        /// <param name="towerList">The tower list</param>
        /// <returns>True or false</returns>
        public static bool IgnoredCutNotBelongToProductOfOtherTowers(this IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesTowerList towerList)
        {
            if (cutInfo == null)
            {
                return true;
            }

            if (towerList == null || towerList.Towers == null)
            {
                return true;
            }

            var validTowers = cutInfo.GetTowersContainingCutInfo(towerList, VALVARIACutCrudesTowerCutType.Product);
            // An ignored cut must not appear as a product in any tower, so even one match fails.
            if (validTowers.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the tower only has ignored cut, no products and feeds
        /// </summary>
        /// <param name="tower">The tower</param>
        /// <returns>True or false</returns>
        public static bool IsOnlyIngoredCutInTower(this IValvariaCutCrudesTower tower)
        {
            // A null tower reports true, unlike CutExists, which reports false for null.
            if (tower == null)
            {
                return true;
            }

            var cutProduct = tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Feed || cut.Type == VALVARIACutCrudesTowerCutType.Product).ToList();
            var cutIgnored = tower.CutList.Cuts.Where(cut => cut.Type == VALVARIACutCrudesTowerCutType.Ignored).ToList();
            // This is true only when the tower has no feeds or products and at least one ignored
            // cut. An all-empty tower gives false.
            if (cutProduct.Count == 0 && cutIgnored.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether a cut exists in the tower cut list
        /// </summary>
        /// <param name="tower">Represents the VALVARIA tower cuts</param>
        /// <param name="cutName">Cut name</param>
        /// <returns>Current state if the cut exist</returns>
        public static bool CutExists(this IValvariaCutCrudesTower tower, string cutName)
        {
            if (tower == null || tower.CutList == null || tower.CutList.Cuts == null)
            {
                return false;
            }

            // A null or empty name is treated as absent instead of being passed to Find.
            if (string.IsNullOrEmpty(cutName))
            {
                return false;
            }

            var cutInfo = tower.CutList.Find(cutName);
            return cutInfo != null;
        }
    }
}
