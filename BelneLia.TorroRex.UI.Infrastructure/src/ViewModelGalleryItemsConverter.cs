/*
 * Multi-binding converter that turns a view model into the ribbon gallery items offered for it.
 * Convert needs exactly two bound values but reads only the first. It passes the work to the view
 * model itself when that view model implements IValvariaPlotData, and returns null in every other
 * case. The private helpers each build a fixed group of gallery items for molecular
 * characterization, conventional characterization or re-cut plots. Each item pairs a key and tag
 * with localized text, an icon and a tooltip. GetAssay finds an assay by walking up the view-model
 * parent chain, and IsMCHasResult reads the assay's RegStatusFlag to decide whether the molecular
 * group gets its extra items.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Controls;


using Infragistics.Windows.Ribbon;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ViewModelGalleryItemsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two bound values are required: with one or three values the result is null,
            // whatever the first value holds.
            if (value == null || value.Count() != 2)
            {
                return null;
            }

            // The second value is never read here, but it is still a source of the multi-binding,
            // so any change to it makes WPF call Convert again.
            IValvariaViewModel vm = value[0] as IValvariaViewModel;

            if (vm == null)
            {
                return null;
            }

            // Items come from the view model only when it implements IValvariaPlotData; otherwise the
            // result is null.
            return GetItemsCollection(vm);
        }

        /// <summary>
        /// Returns null for any input, so nothing is ever converted back into the bound sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Hands back the collection that GetPlotItems returns without copying it, so the view
        /// model alone decides which items appear and in what order.
        /// </summary>
        private ObservableCollection<GalleryItem> GetItemsCollection(IValvariaViewModel ViewModel)
        {
            IValvariaPlotData PlotViewModel = ViewModel as IValvariaPlotData;
            if (PlotViewModel != null)
            {
                return PlotViewModel.GetPlotItems();
            }
            return null;

        }
        /// <summary>
        /// Finds the nearest assay or blend-assay view model by walking up Parent, and returns its
        /// data object as an IValvariaAssay.
        /// </summary>
        private IValvariaAssay GetAssay(IValvariaViewModel vm)
        {
            if (vm == null)
            {
                return null;
            }
            // An assay view model is answered at once; a blend-assay view model passed in directly
            // falls through to the loop, which stops on it straight away.
            if (string.Equals(vm.Type, "VALVARIAAssayViewModel"))
            {
                return vm.GetDataObject() as IValvariaAssay;
            }
            // Walks up Parent until it reaches a matching type or runs out of parents; for
            // example, a view model two levels below an assay reaches it after two steps.
            while (vm != null
                && !string.Equals(vm.Type, "VALVARIAAssayViewModel")
                && !string.Equals(vm.Type, "VALVARIABlendAssayViewModel"))
            {
                vm = vm.Parent;
            }
            // vm is null here when no ancestor matched, and that case yields null.
            if (vm != null && (string.Equals(vm.Type, "VALVARIAAssayViewModel") || string.Equals(vm.Type, "VALVARIABlendAssayViewModel")))
            {
                // as gives null when the data object is not an IValvariaAssay, so even a matching
                // view model can produce null.
                return vm.GetDataObject() as IValvariaAssay;
            }
            return null;
        }

        private ObservableCollection<GalleryItem> MolecularCharacterizationWithOrWithoutResultGroup(IValvariaAssay assay)
        {
            ObservableCollection<GalleryItem> items = new ObservableCollection<GalleryItem>();

            // Null is returned, not an empty list, when the assay is missing or has neither the
            // MolecularCharacterization flag nor MolChar data; either one alone is enough to
            // continue.
            if (assay == null || (!assay.MolecularCharacterization && assay.MolChar == null))
            {
                return null;
            }
            // The two base items are added whenever the guard is passed; for example, an assay
            // with the flag set but MolChar null gets only these two, because IsMCHasResult then
            // returns false.
            GalleryItem prob = new GalleryItem()
            {
                Key = "Segment-Propability",
                Tag = "Seg-Prop",
                Text = VALVARIAPlotResource.SegmentPlotString,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/ProbabilitySegmentPlot32.ico", UriKind.RelativeOrAbsolute))

            };
            items.Add(prob);
            ToolTipService.SetToolTip(prob, VALVARIAPlotResource.MCSegmentFullName);
            GalleryItem dist = new GalleryItem()
            {
                Key = "Molecular-Distribution",
                Tag = "Mol-Dist",
                Text = VALVARIAPlotResource.PlotTypeMolecular,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/ProbabilitySegmentPlot32.ico", UriKind.RelativeOrAbsolute))

            };
            items.Add(dist);
            // This tooltip is a fixed English string, unlike the localized resource strings used
            // for the other items.
            ToolTipService.SetToolTip(dist, "Molecular distribution");

            // The two result items need RegStatusFlag 1; with them the group holds four items, and
            // without them it holds two.
            if (IsMCHasResult(assay))
            {
                GalleryItem mcpPlot = new GalleryItem()
                {
                    Key = "MCPropertyProfile",
                    Tag = "MC-Prop",
                    Text = VALVARIAPlotResource.MCPropertyPlotString,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotPropertyProfile-32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(mcpPlot);

                ToolTipService.SetToolTip(mcpPlot, VALVARIAPlotResource.MCPropertyProfileFullName);

                // Residual comes after the MC property profile, and its tooltip reuses the short
                // ResidualPlotString text rather than a full-name resource.
                GalleryItem residual = new GalleryItem()
                {
                    Key = "Residual",
                    Tag = "Residual",
                    Text = VALVARIAPlotResource.ResidualPlotString,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/ResidualPlot32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(residual);

                ToolTipService.SetToolTip(residual, VALVARIAPlotResource.ResidualPlotString);
            }

            return items;
        }

        private bool IsMCHasResult(IValvariaAssay assay)
        {
            if (assay.MolChar == null)
            {
                return false;
            }
            // Only flag value 1 counts as having a result; 2 and every other value, including 0,
            // return false.
            switch(assay.MolChar.RegStatusFlag)
            {
                case 1:
                        return true;
                case 2:
                        return false;
                default:
                        return false;
            }
        }

        /// <summary>
        /// Both flags default to false, which gives the six base items. IsContainMCPNA adds four
        /// molecular items after PNA, and IsContainCurPropItem appends Cut-Property at the end, so
        /// with both flags set the list holds eleven items.
        /// </summary>
        private ObservableCollection<GalleryItem> ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(bool IsContainCurPropItem = false, bool IsContainMCPNA = false)
        {
            ObservableCollection<GalleryItem> items = new ObservableCollection<GalleryItem>();

            // Each item gets its own new BitmapImage from a relative pack URI into the
            // localization assembly, so items from separate calls share no image instances.
            GalleryItem cutYield = new GalleryItem()
            {
                Key = "Cut-Yield",
                Tag = "Cut-Yield",
                Text = VALVARIAPlotResource.CutYield,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotCutYield-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(cutYield);
            ToolTipService.SetToolTip(cutYield, VALVARIAPlotResource.CutYieldFullName);

            GalleryItem distillationCut = new GalleryItem()
            {
                Key = "Cut-Distillation",
                Tag = "Cut-Dist",
                Text = VALVARIAPlotResource.CutDistillation,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotDistillation-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(distillationCut);
            ToolTipService.SetToolTip(distillationCut, VALVARIAPlotResource.CutDistillationFullName);

            GalleryItem PropertyProfile = new GalleryItem()
            {
                Key = "PropertyProfile",
                Tag = "Prop-Prof",
                Text = VALVARIAPlotResource.PropertyProfile,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotPropertyProfile-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(PropertyProfile);
            ToolTipService.SetToolTip(PropertyProfile, VALVARIAPlotResource.PropertyProfileFullName);

            GalleryItem viscosity = new GalleryItem()
            {
                Key = "Cut-Viscosity",
                Tag = "Cut-Visc",
                Text = VALVARIAPlotResource.CutViscosity,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotCutViscosity-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(viscosity);
            ToolTipService.SetToolTip(viscosity, VALVARIAPlotResource.CutViscosityFullName);

            GalleryItem visTemp = new GalleryItem()
            {
                Key = "Viscosity-Temperature",
                Tag = "Visc-Temp",
                Text = VALVARIAPlotResource.ViscosityTemperature,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotViscosityTemperature-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(visTemp);
            ToolTipService.SetToolTip(visTemp, VALVARIAPlotResource.ViscosityTemperatureFullName);

            GalleryItem PNA = new GalleryItem()
            {
                Key = "PNA",
                Tag = "PNA",
                Text = VALVARIAPlotResource.PNA,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotPNA-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(PNA);
            ToolTipService.SetToolTip(PNA, VALVARIAPlotResource.PNAFullName);

            // These four items reuse the keys, tags, texts and icons of the molecular group's
            // items, for example "MCPropertyProfile" with "MC-Prop".
            if (IsContainMCPNA)
            {
                GalleryItem MCPNA = new GalleryItem()
                {
                    Key = "MCPNA",
                    Tag = "MCPNA",
                    Text = VALVARIAPlotResource.PlotTypeMCPNA,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotPNA-32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(MCPNA);
                ToolTipService.SetToolTip(MCPNA, VALVARIAPlotResource.TooltipMocularPNA);

                GalleryItem mcpPlot = new GalleryItem()
                {
                    Key = "MCPropertyProfile",
                    Tag = "MC-Prop",
                    Text = VALVARIAPlotResource.MCPropertyPlotString,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotPropertyProfile-32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(mcpPlot);

                ToolTipService.SetToolTip(mcpPlot, VALVARIAPlotResource.MCPropertyProfileFullName);

                GalleryItem residual = new GalleryItem()
                {
                    Key = "Residual",
                    Tag = "Residual",
                    Text = VALVARIAPlotResource.ResidualPlotString,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/ResidualPlot32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(residual);

                ToolTipService.SetToolTip(residual, VALVARIAPlotResource.ResidualPlotString);

                GalleryItem dist = new GalleryItem()
                {
                    Key = "Molecular-Distribution",
                    Tag = "Mol-Dist",
                    Text = VALVARIAPlotResource.PlotTypeMolecular,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/ProbabilitySegmentPlot32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(dist);
                ToolTipService.SetToolTip(dist, "Molecular distribution");
            }
            

            // This item is added last, so whenever it is present it sits at the end of the list.
            if (IsContainCurPropItem)
            {
                GalleryItem curPropPlot = new GalleryItem()
                {
                    Key = "Cut-Property",
                    Tag = "Cut-Prop",
                    Text = VALVARIAPlotResource.CutProperty,
                    Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotCutProperty-32.ico", UriKind.RelativeOrAbsolute))
                };
                items.Add(curPropPlot);
                ToolTipService.SetToolTip(curPropPlot, VALVARIAPlotResource.CutPropertyFullName);
            }
            return items;
        }

        /// <summary>
        /// Builds three fixed items. Cut-Distillation reuses the conventional group's key, tag,
        /// text and icon, while the quality and property profile items have their own re-cut keys,
        /// so "ReCutPropertyProfile" differs from "PropertyProfile".
        /// </summary>
        private ObservableCollection<GalleryItem> ReCutGroup()
        {
            ObservableCollection<GalleryItem> items = new ObservableCollection<GalleryItem>();
            GalleryItem distReCut = new GalleryItem()
            {
                Key = "Cut-Distillation",
                Tag = "Cut-Dist",
                Text = VALVARIAPlotResource.CutDistillation,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotDistillation-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(distReCut);
            ToolTipService.SetToolTip(distReCut, VALVARIAPlotResource.CutDistillationFullName);

            GalleryItem qualityReCut = new GalleryItem()
            {
                Key = "Cut-Quality",
                Tag = "Cut-Qual",
                Text = VALVARIAPlotResource.CutQuality,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotRecutQuality-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(qualityReCut);
            ToolTipService.SetToolTip(qualityReCut, VALVARIAPlotResource.CutQualityFullName);

            GalleryItem PropertyProfile = new GalleryItem()
            {
                Key = "ReCutPropertyProfile",
                Tag = "ReCutProp-Prof",
                Text = VALVARIAPlotResource.ReCutPropertyProfile,
                Image = new BitmapImage(
                        new Uri("/VALVARIA.Localization;component/Resources/Icons/PlotRecutProperty-32.ico", UriKind.RelativeOrAbsolute))
            };
            items.Add(PropertyProfile);
            ToolTipService.SetToolTip(PropertyProfile, VALVARIAPlotResource.ReCutPropertyProfileFullName);
            return items;
        }
    }
}
