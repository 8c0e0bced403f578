using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Reads the cut property values of one assay branch: the old ones from the PIMS assays
    /// (PSC mode), the new ones cut from the case assays, by sharp separation through the engine
    /// or, after ExecuteScd, from the distillation engine's results.
    /// </summary>
    public class VALVARIAReCutPropertyValueGetter
    {
        private readonly IUnityContainer _container;
        private readonly IValvariaCase _valvariaCase;
        private readonly IValvariaCutCrudes _cutCrudes;

        /// <summary>
        /// Distillation results per assay name, keyed "cut tag|property tag".
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, double>> _scdValues = new Dictionary<string, Dictionary<string, double>>();

        public VALVARIAReCutPropertyValueGetter(IUnityContainer container, IValvariaCase valvariaCase, IValvariaCutCrudes cutCrudes)
        {
            _container = container;
            _valvariaCase = valvariaCase;
            _cutCrudes = cutCrudes;
        }

        /// <summary>
        /// Cut codes flagged as pure components, in cut list order.
        /// </summary>
        public IEnumerable<string> PureComponentTags
        {
            get
            {
                if (_cutCrudes == null || _cutCrudes.CutInfoList == null)
                {
                    return new List<string>();
                }
                return _cutCrudes.CutInfoList.Where(x => x.IsPureComponent).Select(x => x.PIMSCutCode).ToList();
            }
        }

        /// <summary>
        /// Distillation cut codes that are not pure components, in cut list order.
        /// </summary>
        public IEnumerable<string> NormalCutTags
        {
            get
            {
                if (_cutCrudes == null || _cutCrudes.CutInfoList == null)
                {
                    return new List<string>();
                }
                return _cutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut && !x.IsPureComponent).Select(x => x.PIMSCutCode).Distinct().ToList();
            }
        }

        /// <summary>
        /// PIMS property codes that are mapped to an engine property instance.
        /// </summary>
        public IEnumerable<string> MappedPropertyTags
        {
            get
            {
                if (_valvariaCase == null || _valvariaCase.PIMSTables == null || _valvariaCase.PIMSTables.PropInfoList == null)
                {
                    return new List<string>();
                }
                return _valvariaCase.PIMSTables.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.PIMSPropertyCode).ToList();
            }
        }

        /// <summary>
        /// A cut/property cell takes part in the recut only when it is checked in the property-cut
        /// map; a cell missing from the map is not checked.
        /// </summary>
        public bool IsCutPropertyChecked(string cutTag, string propertyTag)
        {
            if (_cutCrudes == null || _cutCrudes.PropertyCutTableInfoDic == null || cutTag == null || propertyTag == null)
            {
                return false;
            }
            Dictionary<string, IValvariaPropertyCutTableInfo> cutInfos;
            IValvariaPropertyCutTableInfo info;
            return _cutCrudes.PropertyCutTableInfoDic.TryGetValue(cutTag, out cutInfos)
                && cutInfos != null
                && cutInfos.TryGetValue(propertyTag, out info)
                && info != null
                && info.IsChecked;
        }

        /// <summary>
        /// The value PIMS holds for the crude's cut property (the property named with its PIMS tag,
        /// e.g. SPG as ISPG, the balances as they are). Null when PIMS has no such value.
        /// </summary>
        public double? GetCutPropertyValue(PSCAssayContract.Mode mode, string assayTag, string cutTag, string propertyTag)
        {
            if (mode == null || mode.Crudes == null || string.IsNullOrEmpty(assayTag))
            {
                return null;
            }
            PSCAssayContract.Crude crude = mode.Crudes.FirstOrDefault(x => x.Name == assayTag);
            double value = VALVARIAPimsHostWrapperUtility.FindPimsPropertyValue(crude, cutTag, VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(propertyTag));
            if (double.IsNaN(value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// The new value of the assay's cut property: the distillation result when ExecuteScd has
        /// run for the assay, otherwise the sharp-separation value the engine calculates for the
        /// cut between its new IVT and FVT. Values are in the unit of the mapped property instance.
        /// </summary>
        public double? GetCutPropertyValue(IValvariaAssay assay, string cutTag, string propertyTag)
        {
            if (assay == null || string.IsNullOrEmpty(cutTag) || string.IsNullOrEmpty(propertyTag))
            {
                return null;
            }

            Dictionary<string, double> scdValues;
            double scdValue;
            if (_scdValues.TryGetValue(assay.Name, out scdValues) && scdValues.TryGetValue(cutTag + "|" + propertyTag, out scdValue))
            {
                return scdValue;
            }

            if (_cutCrudes == null || _valvariaCase == null || _valvariaCase.PIMSTables == null)
            {
                return null;
            }
            IValvariaCutCrudesCutInfo cutInfo = _cutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
            IValvariaCutCrudesPropertyInfo propInfo = _valvariaCase.PIMSTables.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propertyTag);
            if (cutInfo == null || propInfo == null || propInfo.AssayManagerPropInstance == null)
            {
                return null;
            }

            // A loss cut reports its loss fraction for the balances.
            if (cutInfo.IsLossStream && VALVARIAPimsPropertyMapSupport.BalPropCodes.Contains(propertyTag))
            {
                return double.IsNaN(cutInfo.LossFraction) ? (double?)null : cutInfo.LossFraction;
            }

            IValvariaCutDescription cut = CreateCut(assay, cutInfo);
            if (cut == null)
            {
                return null;
            }
            IValvariaPropertyValue pv = assay.CutProperty(propInfo.AssayManagerPropInstance, cut);
            if (pv == null)
            {
                return null;
            }
            double value = VALVARIAUtility.GetPropertyValue(pv, propInfo.AssayManagerPropInstance);
            if (double.IsNaN(value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// The relative change from the old to the new value, e.g. 10 to 11 gives 0.1. Null when
        /// either value is missing, or the old value is zero and the new one is not.
        /// </summary>
        public double? GetDiff(double? oldValue, double? newValue)
        {
            if (!oldValue.HasValue || !newValue.HasValue || double.IsNaN(oldValue.Value) || double.IsNaN(newValue.Value))
            {
                return null;
            }
            if (Math.Abs(oldValue.Value) < double.Epsilon)
            {
                return Math.Abs(newValue.Value) < double.Epsilon ? (double?)0 : null;
            }
            return (newValue.Value - oldValue.Value) / Math.Abs(oldValue.Value);
        }

        /// <summary>
        /// Cuts the assays with the distillation engine: each assay is exported to a case file and
        /// the worker (VALVARIATaskWorker /scd) writes its cut properties, which later reads of
        /// GetCutPropertyValue return.
        /// </summary>
        public void ExecuteScd(string branchName, List<IValvariaAssay> assays)
        {
            if (assays == null || assays.Count == 0)
            {
                return;
            }
            IValvariaOptions options = _container.Resolve<IValvariaOptions>();
            IValvariaCaseManager caseManager = _container.Resolve<IValvariaCaseManager>();
            string folder = options.TempPath;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string workerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(VALVARIAReCutPropertyValueGetter)).Location), "VALVARIATaskWorker.exe");

            foreach (IValvariaAssay assay in assays.Where(x => x != null))
            {
                string caseFile = Path.Combine(folder, assay.uuid.ToString() + "_" + branchName + ".valvaria");
                string resultFile = Path.Combine(folder, assay.uuid.ToString() + ".xml");
                caseManager.ExportCase(_valvariaCase, caseFile, new List<string> { assay.Name }, true, string.Empty);

                ProcessStartInfo startInfo = new ProcessStartInfo(workerPath);
                foreach (string arg in new[] { "/scd", caseFile, assay.Name, resultFile, branchName, options.PimsModelPath ?? string.Empty, options.PimsModelName ?? string.Empty })
                {
                    startInfo.ArgumentList.Add(arg);
                }
                startInfo.UseShellExecute = false;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                }
                ReadScdResult(assay.Name, resultFile);
            }
        }

        private void ReadScdResult(string assayName, string resultFile)
        {
            if (!File.Exists(resultFile))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(resultFile);
            Dictionary<string, double> values = new Dictionary<string, double>();
            XmlNodeList nodes = xml.SelectNodes("/Data/RecutData/RecutValue");
            foreach (XmlNode node in nodes)
            {
                double value;
                XmlNode cutTag = node.Attributes.GetNamedItem("CutTag");
                XmlNode propertyTag = node.Attributes.GetNamedItem("PropertyTag");
                XmlNode valueNode = node.Attributes.GetNamedItem("Value");
                if (cutTag != null && propertyTag != null && valueNode != null
                    && double.TryParse(valueNode.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    values[cutTag.Value + "|" + propertyTag.Value] = value;
                }
            }
            _scdValues[assayName] = values;
            File.Delete(resultFile);
        }

        /// <summary>
        /// The engine cut for a cut of the cut map: IVT/FVT ends stay open, a pure component (PC)
        /// start begins at the heaviest pure component's boiling point.
        /// </summary>
        private IValvariaCutDescription CreateCut(IValvariaAssay assay, IValvariaCutCrudesCutInfo cutInfo)
        {
            if (double.IsNaN(cutInfo.NewIBP) || double.IsNaN(cutInfo.NewFBP))
            {
                return null;
            }
            IValvariaUnitTable unitTable = _container.Resolve<IValvariaUnitTable>();
            string unitName = string.IsNullOrEmpty(cutInfo.TemperatureUnit) ? "C" : cutInfo.TemperatureUnit;
            IValvariaUnitValue unit = unitTable.FindDimension("Temperature").FindValue(unitName);

            IValvariaCutDescription cut = assay.CreateCut();
            cut.Name = cutInfo.PIMSCutCode;
            double ibp = cutInfo.NewIBP;
            if (Math.Abs(ibp - VALVARIAPreDefineValue.PC) < VALVARIAPreDefineValue.TOL)
            {
                ibp = _cutCrudes.GetMaxBoilingPoint(_container);
            }
            if (Math.Abs(ibp - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
            {
                cut.LowerTemperature.ValueSI = -12345.0;
            }
            else
            {
                cut.LowerTemperature.SetValueInUnits(ibp, unit);
            }

            if (Math.Abs(cutInfo.NewFBP - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
            {
                cut.UpperTemperature.ValueSI = 12345.0;
            }
            else
            {
                cut.UpperTemperature.SetValueInUnits(cutInfo.NewFBP, unit);
            }
            return cut;
        }
    }
}
