/*
 * Assembles the lists behind the recut setup screen (assays, pure components, cuts, properties,
 * fractionation entries and property cut maps). It merges three sources: a PIMS assay structure
 * fetched through AFAMPIMSServiceProxy, the current Valvaria case, and a recut mapping read from
 * XML. The GetUI methods for assays, pure components, cuts and properties read the PIMS side only
 * in automation mode, and then let the mapping overwrite entries whose tags match. The Unity
 * container supplies most services, and they are cached on first read, like the structure, the
 * mapping and the lookup dictionaries built from them. Set BindBranchName before the structure is
 * first read. Queued cuts from UpdateRecutMappingData reach the mapping only on its lazy load, or
 * later when it holds no cuts.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Builds the recut screen lists from three layers: built-in defaults, the current planning
    /// model (read through the PIMS proxy and the Brelelia case) and the saved recut mapping. In
    /// most places the later layers overwrite the earlier ones.
    /// </summary>
    public class RecutService
    {
        #region Properties

        private const Double s1E30 = 1e+30;

        /// <summary>
        /// CrudeBasis compares the ToString name of these members with the crude's Basis text, so
        /// the member names must match that text exactly, for example "Mass".
        /// </summary>
        enum CrudeBasisType
        {
            Mass,
            Unknown,
            Volume
        }
        #region Constant Strings
        /// <summary>
        /// Matched with an ordinal Contains against PIMS SPG property descriptions. An SPG whose
        /// description holds this text becomes the SPGA entry, and its cut names are collected in
        /// that entry's Air1Cuts.
        /// </summary>
        public const string Air1 = "Air = 1";
        /// <summary>
        /// Its value equals both the literal tag in AddPropertySPGA and the SPG + "A" tag built in
        /// GetUIPropertiesFromPIMS, so all three must stay the same text.
        /// </summary>
        public static string SPGA
        {
            get { return "SPGA"; }
        }
        private const string WGT = "WGT";
        private const string API = "API";
        private const string SPG = "SPG";
        /// <summary>
        /// DBAL, VBAL and WBAL are the balance tags. They get the fract. unit and an accuracy of 4
        /// in the property map, five digits in SetDigitAccuracyByProperty, and PreserveFormula
        /// false in GetUIProperty.
        /// </summary>
        private const string DBAL = "DBAL";
        private const string VBAL = "VBAL";
        private const string WBAL = "WBAL";
        public const string A = "A";
        #endregion

        /// <summary>
        /// Written only by UpdateAssayStructure. It stays null until PIMSStructure is first read or
        /// a reload is requested, and after loading it holds only the modes named BindBranchName.
        /// </summary>
        private AFAMPIMSXmlStructure _PIMSStructure;
        /// <summary>
        /// A null result is not cached here, so while the mapping file is missing or unreadable
        /// each read of CrudeCutPropertyMapping tries the file again.
        /// </summary>
        private VALVARIACrudeCutPropertyMapping _crudeCutPropertyMapping;
        private IValvariaOptions _valvariaOption;
        private IValvariaCase _valvariaCase;
        private IValvariaComponentList _valvariaComponentlist;
        private IValvariaPropertyList _valvariaPropertyList;
        private IValvariaUnitTable _valvariaUnitTable;

        private CrudeBasisType _crudeBasis = CrudeBasisType.Volume;

        //Filtered property
        List<string> filteredPropertiesList = new List<string>() { "*IFVT", "IFVT", "FVT", "IFBP", "FBP", "IIVT", "IVT", "IIBP", "IBP" };

        #endregion Properties


        #region Constructors

        /// <summary>
        /// Only stores the two arguments. No service is resolved and no file or proxy is read until
        /// one of the lazy properties is first accessed.
        /// </summary>
        public RecutService(IUnityContainer container, IEventAggregator eventAggregator)
        {
            Container = container;
            EventAggregator = eventAggregator;
        }


        #endregion Constructors

        #region public property
        /// <summary>
        /// Every lazy service getter and each VALVARIAComponentMap built in this class resolve
        /// their dependencies through this container.
        /// </summary>
        private IUnityContainer Container { get; set; }

        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Acts as the mode filter in UpdateAssayStructure, which keeps a mode only when its Name
        /// equals this value with an ordinal, case-sensitive compare. Changing it after the
        /// structure is loaded has no effect until UpdateAssayBuyCrdDistlStructure reloads.
        /// </summary>
        public string BindBranchName { get; set; }

        /// <summary>
        /// Loads lazily on first access. The result is cached until UpdateAssayBuyCrdDistlStructure
        /// reloads it, so callers see the branch filter that was in effect at load time.
        /// </summary>
        public AFAMPIMSXmlStructure PIMSStructure
        {
            get
            {
                if (_PIMSStructure == null)
                {
                    // When the proxy yields no structure, _PIMSStructure stays null, so every
                    // later read calls the proxy again instead of caching the miss.
                    UpdateAssayStructure();
                }
                return _PIMSStructure;
            }
        }

        /// <summary>
        /// Loaded from the same PimsValvariaMappingDataXml path that automation mode uses for the
        /// recut mapping, but read as a different data contract.
        /// </summary>
        private VALVARIACrudeCutPropertyMapping CrudeCutPropertyMapping
        {
            get
            {
                if (_crudeCutPropertyMapping == null)
                {
                    _crudeCutPropertyMapping = GetCrudeCutPropertyMapping();
                }

                return _crudeCutPropertyMapping;
            }
        }

        /// <summary>
        /// Resolved once and cached. Its IsAutoMation flag decides whether GetUIAssay,
        /// GetUIPureComponent, GetUICut and GetUIProperty read PIMS data at all, and which file
        /// RecutMapping loads.
        /// </summary>
        public IValvariaOptions ValvariaOption
        {
            get
            {
                if (_valvariaOption == null)
                {
                    _valvariaOption = Container.Resolve<IValvariaOptions>();
                }

                return _valvariaOption;
            }
        }

        /// <summary>
        /// Resolves the document on every read and caches the case in _valvariaCase.
        /// CreatePropertyInstanceByTag uses that field directly, so this getter must have been read
        /// at least once before it runs.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var document = Container.Resolve<IValvariaDocument>();
                _valvariaCase = document.GetCurrentCase();
                return _valvariaCase;
            }
        }

        public IValvariaComponentList ValvariaComponentList { 
            get
            {
                if (_valvariaComponentlist == null)
                {
                    _valvariaComponentlist = Container.Resolve<IValvariaComponentList>();
                }
                return _valvariaComponentlist;
            }
        }

        /// <summary>
        /// Serves name lookups (Find, FindByPIMSTag) for digits, accuracy and instance creation,
        /// and its group list seeds the defaults of PropertyMapDictionary.
        /// </summary>
        public IValvariaPropertyList ValvariaPropertyList
        {
            get
            {
                if (_valvariaPropertyList == null)
                {
                    _valvariaPropertyList = Container.Resolve<IValvariaPropertyList>();
                }
                return _valvariaPropertyList;
            }
        }

        /// <summary>
        /// Supplies the temperature unit for boiling points and the units for property values and
        /// parameter values when property instances are created.
        /// </summary>
        public IValvariaUnitTable ValvariaUnitTable {
            get
            {
                if (_valvariaUnitTable == null)
                {
                    _valvariaUnitTable = Container.Resolve<IValvariaUnitTable>();
                }
                return _valvariaUnitTable;
            }
        }
        private ComponentPropertyValueAndUnit _cutUnit;
        /// <summary>
        /// Yields a unit named "F" the first time it is read. The value feeds the boiling point
        /// formatting and the sixth entry of each HeartCutDictionary value. Assigning null makes
        /// the next read create the "F" default again.
        /// </summary>
        public ComponentPropertyValueAndUnit CutUnit { 
            get
            {
                if (_cutUnit == null)
                {
                    _cutUnit = new ComponentPropertyValueAndUnit();
                    _cutUnit.Unit = "F";
                }
                return _cutUnit;
            }
            set
            {
                _cutUnit = value;
            }
        }

        private VALVARIARecutMapping _valvariaRecutMapping;
        public VALVARIARecutMapping RecutMapping
        {
            get
            {
                if (_valvariaRecutMapping == null)
                {
                    // Automation mode reads the mapping saved beside the PIMS model. Otherwise it
                    // reads the template file. Either way, cuts queued through
                    // UpdateRecutMappingData are appended afterwards, so they are only merged when
                    // the mapping is loaded lazily.
                    _valvariaRecutMapping = ValvariaOption.IsAutoMation == true ? GetRecutMappingFromPIMS() : GetRecutMappingByDefault();
                    UpdateCutInfoWithMappingData();
                }
                return _valvariaRecutMapping;
            }
            set
            {
                // Assigning a mapping rebuilds the pure component, heart cut, property map and
                // fractionation dictionaries. The crude dictionary is not rebuilt, so it keeps the
                // values from the previous mapping.
                _valvariaRecutMapping = value;
                // Mapping entries are written over the existing pure component dictionary without
                // clearing it, so defaults and entries from an earlier mapping stay. If the
                // dictionary was never built, this creates it with only the mapping entries, and
                // the lazy getter then never adds the defaults because the field is no longer
                // null.
                UpdatePureComponentsDictionaryFromRecutMapping();
                // The heart cut dictionary is cleared and refilled, so afterwards it matches the
                // new mapping's cuts exactly.
                InitialHeartCutDictionaryFromRecutMapping();
                // The property map is likewise updated in place. The fixed SPG and balance units,
                // the accuracy of 4 and the balance descriptions from InitalPropertyMapDictionary
                // are not applied again, so values from the new mapping stay as written. A map
                // that was never built ends up holding only mapping tags.
                UpdatePropertyMapDictionaryFromRecutMapping();
                InitialFractionationModelDictionaryFromRecutMapping();
            }
        }

        private Dictionary<string, string> _crudeDictionary;

        /// <summary>
        /// Maps each crude tag to an assay name. Tags coming from PIMS get a null name, because
        /// GetUIAssaysFromPIMSFile leaves AssayName null. Only a mapping assay with the same tag
        /// supplies a real name, for example tag "K1" named "Light" in the mapping gives "Light".
        /// </summary>
        public Dictionary<string, string> CrudeDictionary
        {
            get
            {
                if (_crudeDictionary == null)
                {
                    InitialCrudeDictionary();
                }
                return _crudeDictionary;
            }
        }

        private Dictionary<string, List<string>> _pureComponentsDictionary;

        /// <summary>
        /// Maps a cut tag to a two-entry list. IsPureComponent tests only whether the key is
        /// present, so adding a key here moves that cut from the cut list to the pure component
        /// list everywhere.
        /// </summary>
        public Dictionary<string, List<string>> PureComponentsDictionary
        {
            get
            {
                if (_pureComponentsDictionary == null)
                {
                    InitialPureComponentsDictionary();
                }
                return _pureComponentsDictionary;
            }
        }

        private Dictionary<string, List<string>> _fractionationModelDictionary;

        /// <summary>
        /// Built only from the mapping's fractionation entries, with the first entry kept for a
        /// repeated tag.
        /// </summary>
        public Dictionary<string, List<string>> FractionationModelDictionary
        {
            get
            {
                if (_fractionationModelDictionary == null)
                {
                    InitialFractionationModelDictionary();
                }
                return _fractionationModelDictionary;
            }
        }

        private Dictionary<string, List<string>> _heartCutDictionary;

        /// <summary>
        /// Built only from the mapping's cuts. Unlike the other dictionaries, a repeated cut tag in
        /// the mapping makes the build throw.
        /// </summary>
        public Dictionary<string, List<string>> HeartCutDictionary
        {
            get
            {
                if (_heartCutDictionary == null)
                {
                    InitialHeartCutDictionary();
                }
                return _heartCutDictionary;
            }
        }


        private Dictionary<string, AFAMUIProperty> _propertyMapDictionary;

        /// <summary>
        /// Maps a converted property tag to the settings each screen property starts from, and
        /// CreatePropertyInstanceByTag, GetUIProperty and FillDigitAndAccuracyForMappedProperty all
        /// read it. Its first build reads itself again through GetUIPropertiesFromPIMS while the
        /// field is already set, so those inner reads see a partly built map.
        /// </summary>
        public Dictionary<string, AFAMUIProperty> PropertyMapDictionary
        {
            get
            {
                if (_propertyMapDictionary == null)
                {
                    InitalPropertyMapDictionary();
                }
                return _propertyMapDictionary;
            }
        }
        
        /// <summary>
        /// Defaults to Volume. Only the basis of the first crude in the first mode is checked. Once
        /// Mass has been seen it is never reset to Volume.
        /// </summary>
        private CrudeBasisType CrudeBasis
        {
            get
            {
                if (PIMSStructure != null && PIMSStructure.Modes != null && PIMSStructure.Modes.Count > 0 && PIMSStructure.Modes[0].Crudes != null && PIMSStructure.Modes[0].Crudes.Count > 0)
                {
                    if (string.Equals(PIMSStructure.Modes[0].Crudes[0].Basis, CrudeBasisType.Mass.ToString()))
                    {
                        _crudeBasis = CrudeBasisType.Mass;
                    }
                }
                return _crudeBasis;
            }
        }

        private MappingCut _LossCut;
        /// <summary>
        /// GetUICut uses this only after a mapping override. It passes the value to the cut sorter
        /// and then appends the cut whose tag matches it after the sorted cuts.
        /// </summary>
        public MappingCut LossCut
        {
            get { return _LossCut; }
            set { _LossCut = value; }
        }

        #endregion


        #region Mapping Data

        /// <summary>
        /// Holds the cuts passed to UpdateRecutMappingData. Merging them into the mapping does not
        /// empty this list, so the same items are offered again on the next merge.
        /// </summary>
        List<MappingCut> _MappingCutList;
        /// <summary>
        /// Replaces the queued cut list with a copy of the given items. A null argument throws.
        /// </summary>
        public void UpdateRecutMappingData(List<MappingCut> mappingCutDatas)
        {
            if (_MappingCutList == null)
            {
                _MappingCutList = new List<MappingCut>();
            }
            if(_MappingCutList.Count > 0)
            {
                _MappingCutList.Clear();
            }
            foreach(MappingCut mapCut in mappingCutDatas)
            {
                _MappingCutList.Add(mapCut);
            }
        }

        /// <summary>
        /// Appends the queued cuts whose tags the mapping does not already hold. Both the lazy
        /// RecutMapping load and GetUICutFromRecutMapping on an empty cut list call it.
        /// </summary>
        private void UpdateCutInfoWithMappingData()
        {
            // With nothing queued or no mapping loaded there is nothing to merge. An empty Cuts
            // collection is created only when both are present.
            if (_MappingCutList == null || _MappingCutList.Count == 0)
            {
                return;
            }

            if (_valvariaRecutMapping == null)
            {
                return;
            }

            if (_valvariaRecutMapping.Cuts == null)
            {
                _valvariaRecutMapping.Cuts = new VALVARIAMappingCut<MappingCut>();
            }

            foreach(MappingCut item in _MappingCutList)
            {
                // Tags are compared ordinally, and a queued cut never replaces a mapping cut with
                // the same tag. Example: the mapping holds "K1" and the queue holds "K1" and "K2",
                // so only "K2" is appended and the queued bounds for "K1" are dropped.
                if (!_valvariaRecutMapping.Cuts.Any(x => string.Equals(x.Tag, item.Tag)))
                {
                    _valvariaRecutMapping.Cuts.Add(item);
                }
            }
        }
        #endregion

        #region public method

        #region Mapping

        /// <summary>
        /// Any failure while reading the template is swallowed and the result is null, so callers
        /// must handle a null mapping.
        /// </summary>
        public VALVARIARecutMapping GetRecutMappingByDefault()
        {
            var filepath = SystemEnvironment.RecutTemplateFilePath;
            VALVARIARecutMapping mapping = null;
            try
            {
                mapping = GetRecutMappingFromFile(filepath);
            }
            catch { }
            
            return mapping;
        }

        /// <summary>
        /// If the mapping file cannot be read, this falls back to a sibling file whose name carries
        /// a "~" prefix. Replace acts on the whole path, so a folder that contains the same text as
        /// the file name is changed as well.
        /// </summary>
        public VALVARIARecutMapping GetRecutMappingFromPIMS()
        {
            var filepath = ValvariaOption.PimsValvariaMappingDataXml;
            VALVARIARecutMapping mapping = null;
            // The path is handed to the utility even when it is null or empty. The tilde fallback
            // below is tried only for a non-empty path whose file name part is non-empty.
            mapping = GetRecutMappingFromFile(filepath);
            if (mapping == null)
            {
                if (!string.IsNullOrEmpty(filepath))
                {
                    string shortFileName = Path.GetFileName(filepath);
                    if (!String.IsNullOrEmpty(shortFileName))
                    {
                        // Example: a path ending in model\map.xml is retried as model\~map.xml.
                        filepath = filepath.Replace(shortFileName, "~" + shortFileName);
                        mapping = GetRecutMappingFromFile(filepath);
                    }
                }
            }
            return mapping;
        }

        public VALVARIARecutMapping GetRecutMappingFromFile(string filePath)
        {
            // After reading, the sources are relabelled only when no saved PIMS model case file
            // exists on disk. The compare is ordinal, so a source such as "current model" in other
            // casing is left unchanged.
            VALVARIARecutMapping mapping = VALVARIAPimsHostWrapperUtility.GetRecutMappingFromFile(filePath);
            // If this a simulation, the assay source should not say "Current model", but rather "from pims"
            if (!File.Exists(ValvariaOption.GetPimsModelSaveCaseName()) && mapping != null && mapping.Assays != null)
            {
                foreach (var assay in mapping.Assays)
                {
                    if (String.Equals(assay.AssaySource, "Current Model"))
                    {
                        assay.AssaySource = "From PIMS";
                    }
                }
            }
            return mapping;
        }

        /// <summary>
        /// Copies a contract crude into the screen model. Collections are only assigned when they
        /// are non-empty, so an empty source list leaves the target property null rather than
        /// holding an empty list.
        /// </summary>
        private VALVARIACrude GetSupplyCrudes(PSCAssayContract.Crude crude)
        {
            VALVARIACrude valvariaCrude = new VALVARIACrude();
            valvariaCrude.Name = crude.Name;
            valvariaCrude.Description = crude.Description;
            // Any basis other than Volume or Mass is written as the text Unknown.
            if (crude.Basis == PSCAssayContract.BasisType.Volume)
            {
                valvariaCrude.Basis = "Volume";
            }
            else if (crude.Basis == PSCAssayContract.BasisType.Mass)
            {
                valvariaCrude.Basis = "Mass";
            }
            else
            {
                valvariaCrude.Basis = "Unknown";
            }
            // Cost becomes a new DataValue filled field by field, so the result holds no reference
            // to the contract's cost object.
            if (crude.Cost != null)
            {
                valvariaCrude.Cost = new DataValue();
                valvariaCrude.Cost.Value = crude.Cost.Value;
                valvariaCrude.Cost.Fix = crude.Cost.Fix;
                valvariaCrude.Cost.Min = crude.Cost.Min;
                valvariaCrude.Cost.Max = crude.Cost.Max;
                valvariaCrude.Cost.IPrice = crude.Cost.IPrice;
            }
            valvariaCrude.Group = crude.Group;
            valvariaCrude.Liquid = crude.Liquid;

            if (crude.Cuts != null)
            {
                VALVARIACuts<VALVARIACut> cuts = new VALVARIACuts<VALVARIACut>();
                foreach (PSCAssayContract.Cut cut in crude.Cuts)
                {
                    VALVARIACut valvariaCut = new VALVARIACut();
                    valvariaCut.Description = cut.Description;
                    valvariaCut.Name = cut.Name;
                    // A component is added even when none of its properties are copied, so the
                    // composition keeps one entry per contract component.
                    if (cut.Composition != null)
                    {
                        VALVARIAComponents<VALVARIAComponentMapPIMS> components = new VALVARIAComponents<VALVARIAComponentMapPIMS>();
                        foreach (PSCAssayContract.Component component in cut.Composition)
                        {
                            VALVARIAComponentMapPIMS valvariaComponent = new VALVARIAComponentMapPIMS();
                            valvariaComponent.Name = component.Name;
                            valvariaComponent.Description = component.Description;
                            if (component.Properties != null)
                            {
                                VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                                foreach (PSCAssayContract.Property property in component.Properties)
                                {
                                    VALVARIAProperty valvariaProperty = new VALVARIAProperty();
                                    valvariaProperty.Description = property.Description;
                                    valvariaProperty.Name = property.Name;
                                    valvariaProperty.StringValue = property.StringValue;
                                    valvariaProperty.Value = property.Value;
                                    properties.Add(valvariaProperty);
                                }
                                if (properties.Count > 0)
                                {
                                    valvariaComponent.Properties = properties;
                                }
                            }
                            components.Add(valvariaComponent);
                        }
                        if (components.Count > 0)
                        {
                            valvariaCut.Composition = components;
                        }
                    }
                    if (cut.Properties != null)
                    {
                        VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                        foreach (PSCAssayContract.Property property in cut.Properties)
                        {
                            VALVARIAProperty valvariaProperty = new VALVARIAProperty();
                            valvariaProperty.Description = property.Description;
                            valvariaProperty.Name = property.Name;
                            valvariaProperty.StringValue = property.StringValue;
                            valvariaProperty.Value = property.Value;
                            properties.Add(valvariaProperty);
                        }
                        if (properties.Count > 0)
                        {
                            valvariaCut.Properties = properties;
                        }
                    }
                    cuts.Add(valvariaCut);
                }
                if (cuts.Count > 0)
                {
                    valvariaCrude.Cuts = cuts;
                }
            }
            if (crude.Properties != null)
            {
                VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                foreach (PSCAssayContract.Property property in crude.Properties)
                {
                    VALVARIAProperty valvariaProperty = new VALVARIAProperty();
                    valvariaProperty.Description = property.Description;
                    valvariaProperty.Name = property.Name;
                    valvariaProperty.StringValue = property.StringValue;
                    valvariaProperty.Value = property.Value;
                    properties.Add(valvariaProperty);
                }
                if (properties.Count > 0)
                {
                    valvariaCrude.Properties = properties;
                }
            }
            return valvariaCrude;
        }

        /// <summary>
        /// Follows the same copy rules as the crude overload but carries no cuts.
        /// </summary>
        private AFAMNONCrude GetSupplyCrudes(PSCAssayContract.NonCrude NONCrude)
        {
            AFAMNONCrude valvariaNONCrude = new AFAMNONCrude();
            valvariaNONCrude.Name = NONCrude.Name;
            valvariaNONCrude.Description = NONCrude.Description;
            if (NONCrude.Basis == PSCAssayContract.BasisType.Volume)
            {
                valvariaNONCrude.Basis = "Volume";
            }
            else if (NONCrude.Basis == PSCAssayContract.BasisType.Mass)
            {
                valvariaNONCrude.Basis = "Mass";
            }
            else
            {
                valvariaNONCrude.Basis = "Unknown";
            }
            // Same field-by-field Cost copy as for crudes, so the result holds no reference to the
            // contract's cost object.
            if (NONCrude.Cost != null)
            {
                valvariaNONCrude.Cost = new DataValue();
                valvariaNONCrude.Cost.Value = NONCrude.Cost.Value;
                valvariaNONCrude.Cost.Fix = NONCrude.Cost.Fix;
                valvariaNONCrude.Cost.Min = NONCrude.Cost.Min;
                valvariaNONCrude.Cost.Max = NONCrude.Cost.Max;
                valvariaNONCrude.Cost.IPrice = NONCrude.Cost.IPrice;
            }
            valvariaNONCrude.Group = NONCrude.Group;
            valvariaNONCrude.Liquid = NONCrude.Liquid;

            if (NONCrude.Properties != null)
            {
                VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                foreach (PSCAssayContract.Property property in NONCrude.Properties)
                {
                    VALVARIAProperty valvariaProperty = new VALVARIAProperty();
                    valvariaProperty.Description = property.Description;
                    valvariaProperty.Name = property.Name;
                    valvariaProperty.StringValue = property.StringValue;
                    valvariaProperty.Value = property.Value;
                    properties.Add(valvariaProperty);
                }
                if (properties.Count > 0)
                {
                    valvariaNONCrude.Properties = properties;
                }
            }
            return valvariaNONCrude;
        }

        /// <summary>
        /// Unlike GetRecutMappingFromPIMS, this tries no "~" fallback file when the main file is
        /// missing or unreadable.
        /// </summary>
        private VALVARIACrudeCutPropertyMapping GetCrudeCutPropertyMapping()
        {
            var filepath = ValvariaOption.PimsValvariaMappingDataXml;
            return GetCrudeCutPropertyMappingFromFile(filepath);
        }

        /// <summary>
        /// Returns null when the path is missing or the file does not exist. Any parse error is
        /// swallowed and also returns null. The reader is closed before the stream in all cases.
        /// </summary>
        private VALVARIACrudeCutPropertyMapping GetCrudeCutPropertyMappingFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            FileStream fileStream = null;
            XmlDictionaryReader reader = null;
            VALVARIACrudeCutPropertyMapping crudeCutPropertyMapping = null;
            try
            {
                // This FileStream constructor requests read and write access. A read-only file, or
                // one another process holds open for writing, therefore fails here, and the empty
                // catch turns that into a null result.
                fileStream = new FileStream(filePath, FileMode.Open);
                // Get an XML reader object.
                reader = XmlDictionaryReader.CreateTextReader(fileStream, new XmlDictionaryReaderQuotas());

                // Create a serializer and use it.
                var dcs = new DataContractSerializer(typeof(VALVARIACrudeCutPropertyMapping));
                // The second argument asks the serializer to verify the root element name before
                // reading.
                crudeCutPropertyMapping = (VALVARIACrudeCutPropertyMapping)dcs.ReadObject(reader, true);
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return crudeCutPropertyMapping;
        }

        /// <summary>
        /// Only writes the given mapping to disk. The cached RecutMapping and the dictionaries
        /// built from it are not refreshed by saving.
        /// </summary>
        public void SaveRecutMapping(string filePath, VALVARIARecutMapping recutMapping)
        {
            VALVARIAPimsHostWrapperUtility.SaveRecutMapping(filePath, recutMapping);
        }

        /// <summary>
        /// Returns the references of the first remaining mode only, and null when there is no
        /// structure or mode, so callers must check before enumerating.
        /// </summary>
        public IEnumerable<string> GetReferencesForCrdDistl()
        {
            IEnumerable<string> assayReference = null;
            if (PIMSStructure != null && PIMSStructure.Modes != null && PIMSStructure.Modes.Count > 0 && PIMSStructure.Modes[0] != null)
            {
                assayReference = PIMSStructure.Modes[0].References;
            }
            return assayReference;
        }

        /// <summary>
        /// Order matters here. First the PIMS assays are gathered (automation only), then names and
        /// sources come from the current case matched by tag, then the saved mapping overrides
        /// them, and finally the default branch is filled in. Only assays already present from PIMS
        /// are updated; mapping-only assays are ignored.
        /// </summary>
        public List<AFAMUIAssay> GetUIAssay()
        {
            // Outside automation mode this list stays empty, and every later step only updates
            // entries already in it, so the method then returns an empty list.
            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();

            // Get assays from pims
            if (ValvariaOption.IsAutoMation)
            {
                foreach (AFAMUIAssay assay in GetUIAssaysFromPIMSFile())
                {
                    assays.Add(assay);
                }
            }

            // Read in every mode. Besides the tag match below, the list is used to check that a
            // saved Current Model source still names an assay in the case.
            List<AFAMUIAssay> currentModelAssays = GetUIAssayFromCurrentCase();
            foreach (AFAMUIAssay assaypims in assays)
            {
                // Empty tags never match, so current-model assays without a PIMS tag cannot
                // overwrite PIMS entries.
                AFAMUIAssay currentModelAssay = currentModelAssays.Find(x => !string.IsNullOrEmpty(x.Tag) && string.Equals(x.Tag, assaypims.Tag));
                if (currentModelAssay != null)
                {
                    assaypims.AssayName = currentModelAssay.AssayName;
                    assaypims.Source = currentModelAssay.Source;
                }
            }

            // Update Assays with Recut Mappings            
            foreach (AFAMUIAssay mappingAssay in GetUIAssaysFromRecutMapping())
            {
                AFAMUIAssay foundAssay = assays.Find(x => !string.IsNullOrEmpty(x.Tag) && String.Equals(x.Tag, mappingAssay.Tag));
                if (foundAssay != null)
                {
                    foundAssay.AssayName = mappingAssay.AssayName;
                    if (foundAssay.AssayNames == null)
                    {
                        foundAssay.AssayNames = new List<string>();
                    }
                    if (mappingAssay.AssayNames != null)
                    {
                        // AssayNames are merged as a union: the PIMS names stay, and each new
                        // non-empty mapping name is appended once. Example: PIMS ["Ras"] and
                        // mapping ["Ras", "", "Bon"] give ["Ras", "Bon"].
                        mappingAssay.AssayNames.ForEach((string assayName) => {
                            if (!foundAssay.AssayNames.Contains(assayName) && !String.IsNullOrEmpty(assayName))
                            {
                                foundAssay.AssayNames.Add(assayName);
                            }
                        });
                    }
                    if (!string.IsNullOrEmpty(mappingAssay.Source))
                    {
                        //If user saved a Currentmodel from a simulation then a psc file was saved that won't work
                        //for a simulation ie from pims. Currently only saving one PSC file.
                        if (String.Equals(mappingAssay.Source, VALVARIAPimsAssayFinder.CurrentModelSource))
                        {
                            // A saved Current Model source is kept only when the case still holds
                            // an assay with the mapping's AssayName. Otherwise continue skips the
                            // rest of this assay's updates, so its Sources, BranchLibName and
                            // BranchLibNames stay as PIMS set them.
                            var assayFoundInCurrentModel = currentModelAssays.Find(x => String.Equals(x.AssayName, mappingAssay.AssayName));
                            if (assayFoundInCurrentModel != null)
                            {
                                foundAssay.Source = mappingAssay.Source;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            foundAssay.Source = mappingAssay.Source;
                        }
                    }
                    if (mappingAssay.Sources != null)
                    {
                        // Sources are merged like AssayNames: new non-empty choices from the
                        // mapping are appended once after the PIMS choices.
                        mappingAssay.Sources.ForEach((string s) => {
                            if (foundAssay.Sources == null)
                            {
                                foundAssay.Sources = new List<string>();
                            }
                            if (!foundAssay.Sources.Contains(s) && !String.IsNullOrEmpty(s))
                            {
                                foundAssay.Sources.Add(s);
                            }
                        });
                    }
                    if (!string.IsNullOrEmpty(mappingAssay.BranchLibName))
                    {
                        foundAssay.BranchLibName = mappingAssay.BranchLibName;
                    }
                    // The branch names are rebuilt from the mapping alone, which discards the mode
                    // names collected from PIMS.
                    foundAssay.BranchLibNames = new List<string>();
                    if (mappingAssay.BranchLibNames != null)
                    {
                        mappingAssay.BranchLibNames.ForEach((string x) => {
                            if (!foundAssay.BranchLibNames.Contains(x) && !String.IsNullOrEmpty(x))
                            {
                                foundAssay.BranchLibNames.Add(x);
                            }
                        });
                    }
                }
            }

            // set default branch name
            SetDefaultBranchName(assays);

            return assays;
        }

        /// <summary>
        /// Collects one entry per crude tag across every mode. A second occurrence of a tag only
        /// adds its assay name to the list. AssayName stays null until the mapping or the current
        /// case supplies one.
        /// </summary>
        public List<AFAMUIAssay> GetUIAssaysFromPIMSFile()
        {
            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();
            if (PIMSStructure != null && PIMSStructure.Modes != null)
            {
                foreach (VALVARIAMode mode in PIMSStructure.Modes)
                {
                    if (mode.Crudes != null)
                    {
                        foreach (VALVARIACrude crude in mode.Crudes)
                        {
                            // A crude with a null Name throws at the Contains check below, because
                            // the tag is used without a null test.
                            var tag = crude.Name;

                            // Filter out simulation inputs as buy streams
                            if (!tag.Contains("!"))
                            {
                                // The name lookup runs for every occurrence of a crude, repeats
                                // included, and each run may call the PIMS proxy for supplies and
                                // scan the case's assays.
                                var assayName = GetAssayNameFromCrude(tag, crude);
                                string currentlyUsedInPims = VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.Yes;
                                // Every PIMS assay starts with the same state Yes and the default
                                // action derived from it.
                                string action = VALVARIAPimsRecutSetupSupport.Action.GetDefaultAction(currentlyUsedInPims, true);

                                AFAMUIAssay valvariaAssay = assays.FirstOrDefault(x => x.Tag == tag);
                                if (valvariaAssay == null)
                                {
                                    valvariaAssay = new AFAMUIAssay()
                                    {
                                        Tag = tag,
                                        AssayName = null,
                                        AssayNames = new List<string>() { assayName },
                                        Source = VALVARIAReCutViewModel.NoneSource,
                                        IsFromPIMS = true,
                                        CurrentlyUsedInPims = currentlyUsedInPims,
                                        Process = (action)
                                    };
                                    SetAssaySources(valvariaAssay);
                                    // Branch names are recorded only for the mode where a tag
                                    // first appears. Later modes holding the same tag only add
                                    // assay names, so their mode names are not listed.
                                    SetAssayBranchOrLibNames(mode, valvariaAssay);

                                    assays.Add(valvariaAssay);
                                }
                                else
                                {
                                    if (valvariaAssay.AssayNames == null)
                                    {
                                        valvariaAssay.AssayNames = new List<string>();
                                    }
                                    if (!valvariaAssay.AssayNames.Contains(assayName))
                                    {
                                        valvariaAssay.AssayNames.Add(assayName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return assays;
        }

        /// <summary>
        /// The source choices always include From PIMS, Library and None. Current Model is offered
        /// only when the case holds at least one assay.
        /// </summary>
        private void SetAssaySources(AFAMUIAssay assay)
        {
            assay.Sources = new List<string>();
            assay.Sources.Add(VALVARIAReCutViewModel.FromPIMSSource);
            // Each ValvariaCase read resolves the document again and refreshes _valvariaCase. A
            // case whose Assays is null throws at Count.
            if(ValvariaCase != null && ValvariaCase.Assays.Count() != 0)
            {
                assay.Sources.Add(VALVARIAReCutViewModel.CurrentModelSource);
            }
            assay.Sources.Add(VALVARIAReCutViewModel.LibrarySource);
            assay.Sources.Add(VALVARIAReCutViewModel.NoneSource);
        }
        /// <summary>
        /// Adds the mode name once and turns a null chosen branch into an empty string. A branch
        /// that is already chosen is left alone.
        /// </summary>
        private void SetAssayBranchOrLibNames(VALVARIAMode mode, AFAMUIAssay assay)
        {
            if (assay.BranchLibNames == null)
            {
                assay.BranchLibNames = new List<string>();
            }
            if (!assay.BranchLibNames.Contains(mode.Name))
            {
                assay.BranchLibNames.Add(mode.Name);
            }
            // BranchLibNames is always non-null at this point, so a null BranchLibName becomes
            // empty. That lets SetDefaultBranchName detect it as unset.
            if (assay.BranchLibName == null && assay.BranchLibNames != null)
            {
                assay.BranchLibName = String.Empty;
            }
        }

        public List<AFAMUIAssay> GetUIAssaysFromRecutMapping()
        {
            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();
            // Reading RecutMapping here can trigger the first load of the mapping file and the
            // merge of queued cuts.
            if (RecutMapping != null && RecutMapping.Assays != null)
            {
                foreach (MappingAssay mappingAssay in RecutMapping.Assays)
                {
                    AFAMUIAssay UIAssay = new AFAMUIAssay();
                    UIAssay.Tag = mappingAssay.Tag;
                    UIAssay.AssayName = mappingAssay.AssayName;
                    UIAssay.AssayNames = new List<string>();
                    if (mappingAssay.AssayNames != null)
                    {
                        mappingAssay.AssayNames.ForEach((string x) => {UIAssay.AssayNames.Add(x); });
                    }
                    UIAssay.IsFromPIMS = false;
                    UIAssay.CurrentlyUsedInPims = mappingAssay.CurrentlyUsedInPims;
                    UIAssay.Process = mappingAssay.Action;
                    // Stored source values are turned into display text, so they can be compared
                    // with the display-source constants that GetUIAssay and SetDefaultBranchName
                    // use.
                    UIAssay.Source = AssaySource.AssaySourceToDisplayText(mappingAssay.AssaySource);
                    List<string> sources = new List<string>();
                    if (mappingAssay.AssaySources != null)
                    {
                        mappingAssay.AssaySources.ForEach((string x) => { sources.Add(AssaySource.AssaySourceToDisplayText(x)); });
                    }
                    UIAssay.Sources = sources;
                    UIAssay.BranchLibName = mappingAssay.BranchOrLibName;
                    // A freshly constructed AFAMUIAssay is assumed to have BranchLibNames null, so
                    // the mapping's branch list is copied in.
                    if (UIAssay.BranchLibNames == null)
                    {
                        // The mapping's branch list is assigned rather than copied, so changes
                        // made through the UI assay's BranchLibNames reach the mapping object as
                        // well.
                        UIAssay.BranchLibNames = mappingAssay.BranchOrLibNames;
                    }
                    assays.Add(UIAssay);
                }
            }
            return assays;
        }

        /// <summary>
        /// The name is looked up in this order: the crude's *NAMCRD property, the description of
        /// the buy crude with the same tag, the current case assay whose PIMS tag matches, and
        /// finally the crude name. A null crude passes the first check but throws on the last line.
        /// </summary>
        public string GetAssayNameFromCrude(string tag, VALVARIACrude crude)
        {
            string assayName = null;
            if (crude != null && crude.Properties != null)
            {
                // The property name must equal "*NAMCRD" exactly (ordinal compare), and its value
                // is used only when it is non-empty.
                var index = crude.Properties.FindIndex(x => !String.IsNullOrEmpty(x.Name) && string.Equals(x.Name, "*NAMCRD"));
                if (-1 != index && !string.IsNullOrEmpty(crude.Properties[index].StringValue))
                {
                    return crude.Properties[index].StringValue;
                }
            }
                        
            // The PIMS proxy is asked for supplies on every lookup, because this class keeps no
            // cache of them.
            assayName = GetAssayNameFromBuy(tag);
            if (!string.IsNullOrEmpty(assayName))
            {
                return assayName;
            }
            // get from current model
            if (ValvariaCase != null && ValvariaCase.Assays != null)
            {
                foreach (var assay in ValvariaCase.Assays)
                {
                    if (assay.Description != null && !string.IsNullOrEmpty(assay.Description.PIMSTag) && string.Equals(assay.Description.PIMSTag, tag))
                    {
                        return assay.Name;
                    }
                }
            }
            // get from PIMS
            return crude.Name;

        }

        /// <summary>
        /// Only the first supply is searched. Returns an empty string when nothing is found.
        /// </summary>
        private static string GetAssayNameFromBuy(string tag)
        {
            string assayName = string.Empty;
            var supplies = AFAMPIMSServiceProxy.GetSupplies();
            if (supplies != null && supplies.Count != 0)
            {
                var supply = supplies.First();
                if (supply.Crudes != null)
                {
                    // Names are compared ordinally, and a crude with an empty Description counts
                    // as not found.
                    PSCAssayContract.Crude crude = supply.Crudes.FirstOrDefault(x => !String.IsNullOrEmpty(x.Name) && string.Equals(x.Name, tag));
                    if (crude != null && !string.IsNullOrEmpty(crude.Description))
                    {
                        assayName = crude.Description;
                    }
                }
            }
            return assayName;
        }

        /// <summary>
        /// Every case assay is expected to have a non-null Description; a null one throws. The tag
        /// may be empty, and such entries are never matched by tag.
        /// </summary>
        public List<AFAMUIAssay> GetUIAssayFromCurrentCase()
        {
            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();
            // Each ValvariaCase access resolves the document again, and a null current case throws
            // here.
            if (ValvariaCase.Assays != null)
            {
                foreach (var currentModelAssay in ValvariaCase.Assays.ToList())
                {
                    AFAMUIAssay currentModelUIAssay = new AFAMUIAssay();
                    currentModelUIAssay.Tag = currentModelAssay.Description.PIMSTag;
                    currentModelUIAssay.AssayName = currentModelAssay.Name;
                    currentModelUIAssay.Source = VALVARIAPimsAssayFinder.CurrentModelSource;
                    currentModelUIAssay.IsFromPIMS = false;
                    
                    assays.Add(currentModelUIAssay);
                }
            }

            return assays;
        }

        /// <summary>
        /// Only assays whose source is From PIMS and whose branch is unset receive the default.
        /// There is no default unless the filtered structure has exactly one mode.
        /// </summary>
        private void SetDefaultBranchName(List<AFAMUIAssay> assays)
        {
            // Only set default branch if a single branch and not crude dist
            var defaultBranch = GetBranchName();           
            // Example: with one remaining mode "M1", a From PIMS assay with an empty branch gets
            // BranchLibName "M1", and "M1" is added to its branch names once.
            foreach (AFAMUIAssay uiAssay in assays)
            {
                if (string.Equals(uiAssay.Source, VALVARIAReCutViewModel.FromPIMSSource))
                {
                    if (string.IsNullOrEmpty(uiAssay.BranchLibName) && !string.IsNullOrEmpty(defaultBranch))
                    {
                        uiAssay.BranchLibName = defaultBranch;
                        if (uiAssay.BranchLibNames == null)
                        {
                            uiAssay.BranchLibNames = new List<string>();
                        }
                        if (!uiAssay.BranchLibNames.Contains(defaultBranch))
                        {
                            uiAssay.BranchLibNames.Add(defaultBranch);
                        }

                        // When the current PIMS branch is empty, the branch just assigned is
                        // replaced with that empty value.
                        if (string.IsNullOrEmpty((ValvariaOption.CurrentPimsBranch)))
                        {
                            // Simulation
                            uiAssay.BranchLibName = ValvariaOption.CurrentPimsBranch;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string unless exactly one mode remains after the branch filter.
        /// </summary>
        private string GetBranchName()
        {
            string branchName = string.Empty;
            if (PIMSStructure != null && PIMSStructure.Modes != null && PIMSStructure.Modes.Count == 1)
            {
                // Since we don't support branches in VALVARIA, set the branch name to the 
                // first branch name. 
                VALVARIAMode mode = PIMSStructure.Modes.First();
                branchName = mode.Name;
            }
            return branchName;
        }

        /// <summary>
        /// PIMS tags are added first, then the mapping overwrites the name for any tag it also
        /// holds.
        /// </summary>
        private void InitialCrudeDictionary()
        {
            // Each call rebuilds the dictionary: the PIMS tags are reloaded first, and then the
            // mapping names are applied over them.
            InitialCrudeDictionaryFromPIMS();
            UpdateCrudeDictionaryFromRecutMapping();
        }

        private void InitialCrudeDictionaryFromPIMS()
        {
            if (_crudeDictionary != null)
            {
                _crudeDictionary.Clear();
            }
            else
            {
                _crudeDictionary = new Dictionary<string, string>();
            }

            // Reads the PIMS crude tags whatever the automation flag, unlike GetUIAssay, so the
            // dictionary holds PIMS tags even outside automation mode.
            List<AFAMUIAssay> assays = GetUIAssaysFromPIMSFile();
            if (assays != null)
            {
                foreach(AFAMUIAssay assay in assays)
                {
                    // A null tag would throw here. Duplicate tags keep their first entry.
                    if (!_crudeDictionary.ContainsKey(assay.Tag))
                    {
                        _crudeDictionary.Add(assay.Tag, assay.AssayName);
                    }
                }
            }
                       
        }

        private void UpdateCrudeDictionaryFromRecutMapping()
        {
            if (RecutMapping != null && RecutMapping.Assays != null)
            {
                foreach (MappingAssay assay in RecutMapping.Assays)
                {
                    // A null mapping tag throws at ContainsKey. When the mapping repeats a tag,
                    // the last name wins.
                    if (!_crudeDictionary.ContainsKey(assay.Tag))
                    {
                        _crudeDictionary.Add(assay.Tag, assay.AssayName);
                    }
                    else // It is possible that we are intializing the assay name from a crude that has the same tag
                    {
                        _crudeDictionary[assay.Tag] = assay.AssayName;
                    }
                }
            }
        }

        /// <summary>
        /// Pure components read from PIMS are updated from the mapping by tag. Components that
        /// appear only in the mapping are appended.
        /// </summary>
        public List<AFAMUIPureComponent> GetUIPureComponent()
        {
            List<AFAMUIPureComponent> uiPureComponents = new List<AFAMUIPureComponent>();

            // Get pure components from pims
            if (ValvariaOption.IsAutoMation)
            {
                foreach (AFAMUIPureComponent uiPureComponent in GetUIPureComponenFromPIMSFile())
                {
                    uiPureComponents.Add(uiPureComponent);
                }
            }

            // Update Pure Components with Recut Mappings
            int index = -1;
            foreach (AFAMUIPureComponent uiPureComponent in GetUIPureComponentFromRecutMapping())
            {
                // Tags are compared ordinally. A mapping tag "nc1" therefore does not update a
                // PIMS entry "NC1" and is appended as a separate row, even though both are pure
                // component keys.
                index = uiPureComponents.FindIndex(x => !string.IsNullOrEmpty(x.TagName) && String.Equals(x.TagName, uiPureComponent.TagName));
                if (index == -1)
                {
                    uiPureComponents.Add(uiPureComponent);
                }
                else
                {
                    // Matched PIMS entries keep IsFromPIMS true. The boiling point is replaced
                    // even when the mapping entry has none, which happens when its component is
                    // not found.
                    uiPureComponents[index].Description = uiPureComponent.Description;
                    uiPureComponents[index].CompName = uiPureComponent.CompName;
                    uiPureComponents[index].IsIncluded = uiPureComponent.IsIncluded;
                    uiPureComponents[index].BoilingPoint = uiPureComponent.BoilingPoint;
                }
            }

            return uiPureComponents;
        }

        /// <summary>
        /// Reads only the first mode. _pureComponentsDictionary is read directly, and it has been
        /// built by the time IsPureComponent returns true, because that check goes through
        /// PureComponentsDictionary.
        /// </summary>
        public List<AFAMUIPureComponent> GetUIPureComponenFromPIMSFile()
        {
            List<AFAMUIPureComponent> uiPureComponents = new List<AFAMUIPureComponent>();

            // Reading PIMSStructure here may load it from the proxy, and ValvariaComponentList is
            // resolved on first use.
            if (PIMSStructure == null || ValvariaComponentList == null)
            {
                return uiPureComponents;
            }

            List<string> foundPureCompTags = new List<string>();
            if (PIMSStructure.Modes != null && PIMSStructure.Modes.Count > 0 && PIMSStructure.Modes[0].Crudes != null)
            {
                foreach (VALVARIACrude crude in PIMSStructure.Modes[0].Crudes)
                {
                    if (crude.Cuts != null)
                    {
                        foreach (VALVARIACut cut in crude.Cuts)
                        {
                            if (IsPureComponent(cut.Name))
                            {
                                AFAMUIPureComponent uiPureComponent = new AFAMUIPureComponent();
                                uiPureComponent.TagName = cut.Name;
                                List<string> pureCompInfo = new List<string>();
                                // TryGetValue replaces pureCompInfo, so the list created on the
                                // previous line is discarded.
                                if (_pureComponentsDictionary.TryGetValue(cut.Name, out pureCompInfo))
                                {
                                    // Each dictionary value holds two entries: [0] is the
                                    // component name and [1] is its description.
                                    uiPureComponent.CompName = pureCompInfo[0];
                                    uiPureComponent.Description = pureCompInfo[1];
                                    uiPureComponent.IsIncluded = true;

                                    if (!String.IsNullOrEmpty(uiPureComponent.CompName))
                                    {
                                        var component = ValvariaComponentList.FindComponent(uiPureComponent.CompName);
                                        // The temperature unit is looked up again for every
                                        // component, using whatever CutUnit holds at this moment.
                                        var UnitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(ValvariaUnitTable, "Temperature", CutUnit.Unit);
                                        // Formats the boiling point in the current cut temperature
                                        // unit, for example 231.1 rendered as "231.1000".
                                        if (component != null)
                                            uiPureComponent.BoilingPoint = component.BoilingPoint.GetValueInUnits(UnitValue).ToString("#0.0000");
                                    }
                                }
                                else
                                {
                                    uiPureComponent.CompName = string.Empty;
                                    uiPureComponent.Description = string.Empty;
                                    uiPureComponent.IsIncluded = false;
                                }
                                uiPureComponent.IsFromPIMS = true;
                                // The same tag can appear in several crudes, but only the first
                                // one is kept.
                                if (!foundPureCompTags.Contains(uiPureComponent.TagName))
                                {
                                    uiPureComponents.Add(uiPureComponent);
                                    foundPureCompTags.Add(uiPureComponent.TagName);
                                }
                            }
                        }
                    }
                }
            }

            return uiPureComponents;
        }

        /// <summary>
        /// Scans the pure components of the first mode. Where a component has no IBP, its FBP is
        /// used instead. Returns null when there is no mode or crude list, an empty string when
        /// nothing can be parsed, and otherwise the largest value with four decimals.
        /// </summary>
        public string GetLargestIBPOfPureComponentFromPIMSFile()
        {
            if (PIMSStructure == null || PIMSStructure.Modes == null || PIMSStructure.Modes.Count == 0 || PIMSStructure.Modes[0].Crudes == null)
            {
                return null;
            }

            // MinValue marks "nothing parsed". Example: pure cuts with IBP "-43.7" and with no IBP
            // but FBP "31.1" give "31.1000".
            double largestIBP = double.MinValue;
            foreach (VALVARIACrude crude in PIMSStructure.Modes[0].Crudes)
            {
                if (crude.Cuts != null)
                {
                    foreach (VALVARIACut cut in crude.Cuts)
                    {
                        if (IsPureComponent(cut.Name))
                        {
                            var ibpString = ReCutUtilities.FindIBPFromCut(cut);
                            if (string.IsNullOrEmpty(ibpString))
                            {
                                ibpString = ReCutUtilities.FindFBPFromCut(cut);
                            }
                            double ibpDouble = 0;
                            // Double.TryParse uses the current culture, so the decimal separator
                            // in the cut text must match the machine's culture to be read.
                            if (Double.TryParse(ibpString, out ibpDouble))
                            {
                                if (ibpDouble > largestIBP)
                                {
                                    largestIBP = ibpDouble;
                                }
                            }
                        }
                    }
                }
            }
            if (largestIBP == double.MinValue)
            {
                return string.Empty;
            }
            return largestIBP.ToString("#0.0000");
        }

        public List<AFAMUIPureComponent> GetUIPureComponentFromRecutMapping()
        {
            List<AFAMUIPureComponent> uiPureComponents = new List<AFAMUIPureComponent>();
            if (RecutMapping == null)
            {
                return uiPureComponents;
            }            

            var componentList = Container.Resolve<IValvariaComponentList>();
            
            if (RecutMapping.PureComponents != null)
            {
                // One component map is created per call and supplies the display name for every
                // mapping entry.
                VALVARIAComponentMap valvariaComponentMap = new VALVARIAComponentMap(Container);
                foreach (MappingPureComponent component in RecutMapping.PureComponents)
                {
                    AFAMUIPureComponent uiPureComponent = new AFAMUIPureComponent();
                    uiPureComponent.TagName = component.Tag;
                    uiPureComponent.CompName = component.CompName;
                    // Display names are taken from the component map at runtime, not from the Desc
                    // saved in the mapping.
                    string compDesc = component.CompName == null ? string.Empty : valvariaComponentMap.GetComponentDisplayNameByName(component.CompName);
                    uiPureComponent.Description = compDesc;
                    uiPureComponent.IsIncluded = component.IsIncluded;
                    // If the mapping is done for previous PIMS version and some of the pure
                    // components don't exist for latest PIMS version, no boiling point is set
                    if (!String.IsNullOrEmpty(uiPureComponent.CompName))
                    {
                        var comp = ValvariaComponentList.FindComponent(uiPureComponent.CompName);
                        var UnitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(ValvariaUnitTable, "Temperature", CutUnit.Unit);
                        if (comp != null)
                            uiPureComponent.BoilingPoint = comp.BoilingPoint.GetValueInUnits(UnitValue).ToString("#0.0000");
                    }
                    // IsFromPIMS follows the automation flag, not the source of the entry, so
                    // outside automation every mapping row is marked as not from PIMS.
                    uiPureComponent.IsFromPIMS = ValvariaOption.IsAutoMation;
                    uiPureComponents.Add(uiPureComponent);
                }
            }

            return uiPureComponents;
        }

        /// <summary>
        /// The built-in defaults are loaded first. Mapping entries then replace a tag's whole
        /// name/description pair.
        /// </summary>
        private void InitialPureComponentsDictionary()
        {
            InitialPureComponentsDictionaryByDefault();
            UpdatePueComponentsDictionaryFromPIMS();
            UpdatePureComponentsDictionaryFromRecutMapping();
        }

        private void UpdatePueComponentsDictionaryFromPIMS()
        {
        }

        private void UpdatePureComponentsDictionaryFromRecutMapping()
        {
            // Creates the dictionary when the RecutMapping setter calls this before any lazy build
            // has run.
            if (_pureComponentsDictionary == null)
            {
                _pureComponentsDictionary = new Dictionary<string, List<string>>();
            }

            // Inside the lazy build, reading RecutMapping can itself trigger the first mapping
            // load.
            if (RecutMapping == null || RecutMapping.PureComponents == null || RecutMapping.PureComponents.Count == 0)
            {
                return;
            }
            foreach (MappingPureComponent component in RecutMapping.PureComponents)
            {
                List<string> pureCompInfo = new List<string>();
                pureCompInfo.Add(component.CompName);
                pureCompInfo.Add(component.Desc);
                // A null Tag throws here. Replacing the list of one alias, such as "NC1", ends its
                // sharing with the other casings, which keep the default list.
                if (!_pureComponentsDictionary.ContainsKey(component.Tag))
                {
                    _pureComponentsDictionary.Add(component.Tag, pureCompInfo);
                }
                else // It is possible that we are intializing the assay name from a crude that has the same tag
                {
                    _pureComponentsDictionary[component.Tag] = pureCompInfo;
                }
            }
        }

        /// <summary>
        /// Case variants are listed explicitly because the dictionary uses case-sensitive keys. If
        /// any Add fails (for example a duplicate key on a second run), the exception is swallowed
        /// and the entries that follow it are skipped.
        /// </summary>
        private void InitialPureComponentsDictionaryByDefault()
        {
            if (_pureComponentsDictionary == null)
            {
                _pureComponentsDictionary = new Dictionary<string, List<string>>();
            }

            List<string> pureCompInfo = new List<string>();
            var componentList = Container.Resolve<IValvariaComponentList>();
            
            VALVARIAComponentMap valvariaComponentMap = new VALVARIAComponentMap(Container);

            // Each alias of a tag shares the same list instance, so a change through one key shows
            // through all of them.
            try
            {
                // NC1
                pureCompInfo.Add("METHANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("METHANE"));
                _pureComponentsDictionary.Add("NC1", pureCompInfo);
                _pureComponentsDictionary.Add("nc1", pureCompInfo);
                _pureComponentsDictionary.Add("Nc1", pureCompInfo);
                _pureComponentsDictionary.Add("nC1", pureCompInfo);
                // NC2
                pureCompInfo = new List<string>();
                pureCompInfo.Add("ETHANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("ETHANE"));
                _pureComponentsDictionary.Add("NC2", pureCompInfo);
                _pureComponentsDictionary.Add("nc2", pureCompInfo);
                _pureComponentsDictionary.Add("Nc2", pureCompInfo);
                _pureComponentsDictionary.Add("nC2", pureCompInfo);
                // NC3
                pureCompInfo = new List<string>();
                pureCompInfo.Add("PROPANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("PROPANE"));
                _pureComponentsDictionary.Add("NC3", pureCompInfo);
                _pureComponentsDictionary.Add("nc3", pureCompInfo);
                _pureComponentsDictionary.Add("Nc3", pureCompInfo);
                _pureComponentsDictionary.Add("nC3", pureCompInfo);
                // IC4
                pureCompInfo = new List<string>();
                pureCompInfo.Add("ISOBUTANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("ISOBUTANE"));
                _pureComponentsDictionary.Add("IC4", pureCompInfo);
                _pureComponentsDictionary.Add("ic4", pureCompInfo);
                _pureComponentsDictionary.Add("Ic4", pureCompInfo);
                _pureComponentsDictionary.Add("iC4", pureCompInfo);
                // NC4
                pureCompInfo = new List<string>();
                pureCompInfo.Add("N-BUTANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("N-BUTANE"));
                _pureComponentsDictionary.Add("NC4", pureCompInfo);
                _pureComponentsDictionary.Add("nc4", pureCompInfo);
                _pureComponentsDictionary.Add("Nc4", pureCompInfo);
                _pureComponentsDictionary.Add("nC4", pureCompInfo);
                // C31
                pureCompInfo = new List<string>();
                // C31 reuses the PROPANE entry and is registered in two casings only.
                // IsPureComponent treats it as a distillation cut when the single branch is
                // MICROCUT.
                pureCompInfo.Add("PROPANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("PROPANE"));
                _pureComponentsDictionary.Add("C31", pureCompInfo);
                _pureComponentsDictionary.Add("c31", pureCompInfo);
                // SI4
                pureCompInfo = new List<string>();
                pureCompInfo.Add("ISOBUTANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("ISOBUTANE"));
                _pureComponentsDictionary.Add("SI4", pureCompInfo);
                _pureComponentsDictionary.Add("si4", pureCompInfo);
                _pureComponentsDictionary.Add("Si4", pureCompInfo);
                _pureComponentsDictionary.Add("sI4", pureCompInfo);
                // SN4
                pureCompInfo = new List<string>();
                pureCompInfo.Add("N-BUTANE");
                pureCompInfo.Add(valvariaComponentMap.GetComponentDisplayNameByName("N-BUTANE"));
                _pureComponentsDictionary.Add("SN4", pureCompInfo);
                _pureComponentsDictionary.Add("sn4", pureCompInfo);
                _pureComponentsDictionary.Add("Sn4", pureCompInfo);
                _pureComponentsDictionary.Add("sN4", pureCompInfo);

            }
            catch { }
        }

        /// <summary>
        /// Merges the PIMS cuts with the mapping cuts by tag, including the DBAL sub-cuts.
        /// Mapping-only cuts are added only outside automation mode.
        /// </summary>
        public List<AFAMUICut> GetUICut()
        {
            List<AFAMUICut> uiCuts = new List<AFAMUICut>();
            
            // GetCuts from PIMS
            if (ValvariaOption.IsAutoMation)
            {
                foreach (AFAMUICut uiCut in GetUICutFromPIMSFile(CutUnit.Unit))
                {
                    uiCuts.Add(uiCut);
                }
            }

            // Update UI Cuts with Recut mapppings
            bool overriden = false;
            // This flag is never reset inside the loop. Once one cut has matched, every later
            // unmatched cut is also treated as defined, so it is not appended.
            bool definiedInMapping = false;
            // A mapping cut is matched against top-level tags first. A parent whose own tag
            // differs has its DBAL sub-cuts searched, and the inner break leaves only the sub-cut
            // loop, so later parents are still scanned.
            foreach (AFAMUICut uiCut in GetUICutFromRecutMapping())
            {
                for (int i = 0; i < uiCuts.Count; i++)
                {
                    if (!string.IsNullOrEmpty(uiCuts[i].Tag) &&
                        string.Equals(uiCuts[i].Tag, uiCut.Tag))
                    {
                        uiCuts[i].Description = uiCut.Description;
                        uiCuts[i].OldIBP = uiCut.OldIBP;
                        uiCuts[i].OldFBP = uiCut.OldFBP;
                        uiCuts[i].NewIBP = uiCut.NewIBP;
                        uiCuts[i].NewFBP = uiCut.NewFBP;
                        overriden = true;
                        definiedInMapping = true;
                        break;
                    }
                    else if (uiCuts[i].DBALCuts != null)
                    {
                        for (int j = 0; j < uiCuts[i].DBALCuts.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(uiCuts[i].DBALCuts[j].Tag) &&
                        string.Equals(uiCuts[i].DBALCuts[j].Tag, uiCut.Tag))
                            {
                                uiCuts[i].DBALCuts[j].Description = uiCut.Description;
                                uiCuts[i].DBALCuts[j].OldIBP = uiCut.OldIBP;
                                uiCuts[i].DBALCuts[j].OldFBP = uiCut.OldFBP;
                                uiCuts[i].DBALCuts[j].NewIBP = uiCut.NewIBP;
                                uiCuts[i].DBALCuts[j].NewFBP = uiCut.NewFBP;
                                overriden = true;
                                definiedInMapping = true;
                                break;
                            }
                        }
                    }
                }
                // Outside automation uiCuts starts empty and is filled only here, so each mapping
                // cut is compared only with the mapping cuts appended before it.
                if (!ValvariaOption.IsAutoMation && !definiedInMapping)
                {
                    uiCuts.Add(uiCut);
                }
            }

            // If cut override happens (with user defined cut mapping), need to re-sort cuts
            if (overriden)
            {
                List<AFAMUICut> sortedCuts = null;
                if (uiCuts.Count > 0)
                {
                    // This sort passes an empty string as the second argument and the loss cut as
                    // the third, whereas GetUICutFromPIMSFile passes the largest pure component
                    // IBP and null.
                    sortedCuts = ReCutUtilities.SortedCutsWithCutMappingInput(uiCuts, string.Empty, LossCut);
                }
                if (LossCut != null)
                {
                    if (sortedCuts == null)
                    {
                        sortedCuts = new List<AFAMUICut>();
                    }
                    // The loss cut is looked up by tag in the unsorted list and appended after the
                    // sorted cuts. When no cut has that tag, a null entry is appended.
                    sortedCuts.Add(uiCuts.FirstOrDefault(x => string.Equals(x.Tag, LossCut.Tag)));
                }
                // This can return null when the list is empty and there is no loss cut.
                return sortedCuts;
            }

            return uiCuts;
        }

        /// <summary>
        /// Reads only the first mode, and returns null when the structure, mode or crude list is
        /// missing. The currentUnit argument is not read.
        /// </summary>
        public List<AFAMUICut> GetUICutFromPIMSFile(string currentUnit)
        {
            if (this.PIMSStructure == null)
            {
                return null;
            }

            List<AFAMUICut> uiCuts = new List<AFAMUICut>();
            List<AFAMUICut> DBALUICuts = new List<AFAMUICut>();
            List<string> includedCutTags = new List<string>();

            if (PIMSStructure.Modes != null && PIMSStructure.Modes.Count > 0)
            {
                VALVARIAMode mode = PIMSStructure.Modes[0];
                if (mode == null)
                {
                    return null;
                }

                if (mode.Crudes == null)
                {
                    return null;
                }

                foreach (VALVARIACrude crude in mode.Crudes)
                {
                    if (crude.Cuts != null)
                    {
                        foreach (VALVARIACut cut in crude.Cuts)
                        {
                            // Pure component cuts are left to GetUIPureComponent. Every other tag
                            // is taken once, from the first crude where it passes the balance
                            // checks.
                            if (!IsPureComponent(cut.Name))
                            {
                                if (!includedCutTags.Contains(cut.Name))
                                {
                                    bool vbalCutInCrude = ReCutUtilities.IsVBALCut(cut);
                                    bool wbalCutInCrude = ReCutUtilities.IsWBALCut(cut);
                                    bool dbalCutInCrude = ReCutUtilities.IsDBALCut(cut);
                                    // Only cuts that the utility classifies as VBAL, WBAL or DBAL
                                    // are shown. Any other cut is skipped without recording its
                                    // tag, so the same tag in a later crude is checked again.
                                    if (vbalCutInCrude || wbalCutInCrude || dbalCutInCrude)
                                    {
                                        AFAMUICut uiCut = new AFAMUICut();
                                        uiCut.Tag = cut.Name;
                                        uiCut.Description = cut.Description;
                                        uiCut.OldIBP = ReCutUtilities.FindIBPFromCut(cut);
                                        // NewIBP starts equal to OldIBP. NewFBP is not set here,
                                        // and in this method only the microcut rule below assigns
                                        // it.
                                        uiCut.NewIBP = uiCut.OldIBP;
                                        uiCut.OldFBP = ReCutUtilities.FindFBPFromCut(cut);

                                        uiCut.IsFromPIMS = true;
                                        
                                        uiCut.IsDBALCut = dbalCutInCrude;
                                        
                                        // Cuts with neither IBP nor FBP skip sorting, are marked
                                        // as excluded, and are appended after the sorted cuts.
                                        if (String.IsNullOrEmpty(uiCut.OldIBP) && String.IsNullOrEmpty(uiCut.OldFBP))
                                        {
                                            uiCut.IsInculded = false;
                                            DBALUICuts.Add(uiCut);
                                        }
                                        else
                                        {
                                            uiCut.IsInculded = true;
                                            uiCuts.Add(uiCut);
                                        }
                                        includedCutTags.Add(cut.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (uiCuts.Count > 0)
            {
                // The largest pure component IBP comes from the same first mode. It is null or
                // empty when none can be found.
                uiCuts = ReCutUtilities.SortOutCuts(uiCuts, GetLargestIBPOfPureComponentFromPIMSFile(),null);            
            }
           
            AFAMUICut lastCut = uiCuts.LastOrDefault();
            // When microcut creation is on, the last cut keeps its original FBP.
            if (lastCut != null && lastCut.IsLastCut && (AFAMPIMSServiceProxy.GetCreateMicrocutData() != 0))
            {
                lastCut.NewFBP = lastCut.OldFBP;
            }

            foreach (AFAMUICut dbaluiCut in DBALUICuts)
            {
                uiCuts.Add(dbaluiCut);
            }

            return uiCuts;
        }

        /// <summary>
        /// C31 counts as a distillation cut rather than a pure component when the single branch is
        /// MICROCUT.
        /// </summary>
        private bool IsPureComponent(string cutName)
        {
            bool found = false;
            
            if (PureComponentsDictionary != null && PureComponentsDictionary.Keys.Contains(cutName))
            {
                // The C31 test ignores case, but the branch compare is exact. GetBranchName
                // returns a name only when exactly one mode remains, so with several modes C31
                // stays a pure component.
                if ((cutName.Equals("C31", StringComparison.InvariantCultureIgnoreCase) && GetBranchName().Equals("MICROCUT")))
                {
                    found = false;
                }                                              
                else
                {
                    found = true;
                }
            }
            return found;
        }

        public List<AFAMUICut> GetUICutFromRecutMapping()
        {
            List<AFAMUICut> uiCuts = new List<AFAMUICut>();
            if (RecutMapping == null)
            {
                return uiCuts;
            }

            // With no stored cuts, the queued cuts are merged into the mapping here. Once Cuts
            // holds items this branch is skipped, so later edits appear through the mapping rather
            // than being re-read.
            if(RecutMapping.Cuts == null || RecutMapping.Cuts.Count == 0)
            {
                // Get cut mapping data from case mapping, only run at the first time after open a Case, for every after, we can see
                // cut mapping modification directly, can't retrieve stored RecutMapping to display
                UpdateCutInfoWithMappingData();
            }
            

            if (RecutMapping.Cuts != null)
            {
                foreach (MappingCut cut in RecutMapping.Cuts)
                {
                    AFAMUICut uiCut = new AFAMUICut();
                    uiCut.Tag = cut.Tag;
                    uiCut.Description = cut.Desc;
                    uiCut.OldIBP = cut.OldIBP;
                    uiCut.OldFBP = cut.OldFBP;
                    uiCut.NewIBP = cut.NewIBP;
                    uiCut.NewFBP = cut.NewFBP;
                    // Mapping cuts are never flagged as DBAL and are always included. IsFromPIMS
                    // follows the automation flag.
                    uiCut.IsDBALCut = false;
                    uiCut.IsFromPIMS = ValvariaOption.IsAutoMation;
                    uiCut.IsInculded = true;
                    uiCuts.Add(uiCut);
                }
            }

            return uiCuts;
        }

        private void InitialHeartCutDictionary()
        {
            // Currently only input get from PIMS, will not initialize it from PIMS.
            InitialHeartCutDictionaryFromRecutMapping();
        }

        /// <summary>
        /// Each dictionary value holds six entries in order: description, old IBP, old FBP, new
        /// IBP, new FBP, unit. A duplicate cut tag in the mapping throws at Add.
        /// </summary>
        private void InitialHeartCutDictionaryFromRecutMapping()
        {
            if (_heartCutDictionary != null)
            {
                _heartCutDictionary.Clear();
            }
            else
            {
                _heartCutDictionary = new Dictionary<string, List<string>>();
            }

            if (RecutMapping == null || RecutMapping.Cuts == null || RecutMapping.Cuts.Count == 0)
            {
                return;
            }

            foreach (MappingCut cut in RecutMapping.Cuts)
            {
                List<string> heartCutInfo = new List<string>();
                heartCutInfo.Add(cut.Desc);
                heartCutInfo.Add(cut.OldIBP);
                heartCutInfo.Add(cut.OldFBP);
                heartCutInfo.Add(cut.NewIBP);
                heartCutInfo.Add(cut.NewFBP);
                // The unit stored is the CutUnit at build time, so changing CutUnit later does not
                // update entries that already exist.
                heartCutInfo.Add(CutUnit.Unit);
                _heartCutDictionary.Add(cut.Tag, heartCutInfo);
            }
        }

        /// <summary>
        /// The order is PIMS properties, then the dictionary defaults, then the mapping overrides,
        /// then filling blank digit and accuracy values. The balance properties never preserve
        /// their formula.
        /// </summary>
        public List<AFAMUIProperty> GetUIProperty()
        {
            List<AFAMUIProperty> uiProperties = new List<AFAMUIProperty>();

            // GetProperties from PIMS
            if (ValvariaOption.IsAutoMation)
            {
                foreach (AFAMUIProperty uiProperty in GetUIPropertiesFromPIMS())
                {
                    uiProperties.Add(uiProperty);
                }
            }


            // reset description and units from PropertyMapDictionary
            foreach (var uiProperty in uiProperties)
            {
                // Tags missing from the dictionary keep their PIMS description and the digit and
                // accuracy set by SetDigitAccuracyByProperty.
                if (PropertyMapDictionary.ContainsKey(uiProperty.Tag))
                {
                    // An empty dictionary description keeps the PIMS text, but every other field
                    // is overwritten.
                    if(!String.IsNullOrEmpty(PropertyMapDictionary[uiProperty.Tag].Descrption))
                        uiProperty.Descrption = PropertyMapDictionary[uiProperty.Tag].Descrption;
                    uiProperty.PropertyName = PropertyMapDictionary[uiProperty.Tag].PropertyName;
                    uiProperty.PropertyUnit = PropertyMapDictionary[uiProperty.Tag].PropertyUnit;
                    uiProperty.ParameterValue = PropertyMapDictionary[uiProperty.Tag].ParameterValue;
                    uiProperty.ParameterUnit = PropertyMapDictionary[uiProperty.Tag].ParameterUnit;
                    uiProperty.Digit = PropertyMapDictionary[uiProperty.Tag].Digit;
                    uiProperty.Accuracy = PropertyMapDictionary[uiProperty.Tag].Accuracy;
                }
            }

            // Update Properties with Recut Mappings
            if (RecutMapping != null && RecutMapping.Properties != null)
            {
                foreach (AFAMUIProperty uiProperty in uiProperties)
                {
                    // Tags are matched ordinally. A mapped property whose Digit or Accuracy is
                    // null keeps the value from the dictionary step.
                    int index = RecutMapping.Properties.FindIndex(x => String.Equals(x.Tag, uiProperty.Tag));
                    if (index != -1)
                    {
                        MappingProperty mappingProperty = RecutMapping.Properties[index];
                        if (mappingProperty.PropertyInformation != null)
                        {
                            uiProperty.PropertyName = mappingProperty.PropertyInformation.PropertyName;
                            uiProperty.PropertyUnit = mappingProperty.PropertyInformation.PropertyUnit;
                            uiProperty.ParameterValue = mappingProperty.PropertyInformation.ParameterValue;
                            uiProperty.ParameterUnit = mappingProperty.PropertyInformation.ParameterUnit;
                            uiProperty.Method = mappingProperty.PropertyInformation.Method;
                            if (uiProperty.PropertyInstance != null)
                            {
                                uiProperty.PropertyInstance.Method = mappingProperty.PropertyInformation.Method;
                            }
                        }

                        if (mappingProperty.Digit != null)
                        {
                            uiProperty.Digit = mappingProperty.Digit;
                        }

                        if (mappingProperty.Accuracy != null)
                        {
                            uiProperty.Accuracy = mappingProperty.Accuracy;
                        }

                        // Whenever a tag is mapped, the mapping's PreserveFormula replaces the
                        // value from the PIMS "Yes" rule, even when PropertyInformation is null.
                        uiProperty.PreserveFormula = mappingProperty.PreserveFormula;
                    }
                }
            }

            // Fills only blank values, and only for properties that have a property instance.
            // Example: a blank Digit on SPG is filled from the dictionary's SPG entry.
            FillDigitAndAccuracyForMappedProperty(uiProperties);

            SetPreserveFormulaFalseForBalProperties(uiProperties);

            return uiProperties;
        }

        private void SetPreserveFormulaFalseForBalProperties(List<AFAMUIProperty> properties)
        {
            List<string> balPropTags = new List<string>() { VBAL, WBAL, DBAL };
            properties.ForEach((p) =>
            {
                if (balPropTags.Contains(p.Tag))
                    p.PreserveFormula = false;
            });
        }

        private void FillDigitAndAccuracyForMappedProperty(List<AFAMUIProperty> properties)
        {
            foreach (AFAMUIProperty uiProperty in properties)
            {
                if (uiProperty.PropertyInstance != null)
                {
                    if (String.IsNullOrEmpty(uiProperty.Digit) && PropertyMapDictionary.ContainsKey(uiProperty.Tag))
                    {
                        uiProperty.Digit = PropertyMapDictionary[uiProperty.Tag].Digit;

                    }
                    if (String.IsNullOrEmpty(uiProperty.Accuracy) && PropertyMapDictionary.ContainsKey(uiProperty.Tag))
                    {
                        uiProperty.Accuracy = PropertyMapDictionary[uiProperty.Tag].Accuracy;
                    }
                }
            }
        }

        /// <summary>
        /// Uses every remaining mode. Tags in filteredPropertiesList, which are boiling and volume
        /// points, are skipped. Each tag is added once, except SPG, which can appear twice.
        /// </summary>
        public List<AFAMUIProperty> GetUIPropertiesFromPIMS()
        {
            List<AFAMUIProperty> uiProperties = new List<AFAMUIProperty>();
            // This read also refreshes the cached case field that AddUIPropertyFromPims relies on
            // when it creates property instances.
            if (ValvariaCase == null)
            {
                return uiProperties;
            }

            if (PIMSStructure == null || PIMSStructure.Modes == null)
            {
                return uiProperties;
            }

            foreach (VALVARIAMode mode in PIMSStructure.Modes)
            {
                // Both indexes are reset for each mode, so the SPG and SPGA reordering only links
                // entries added within the same mode.
                int spgaPropertyIndex = -1;
                int spgPropertyIndex = -1;
                // A mode with a null Crudes list is skipped.
                if (mode.Crudes == null)
                {
                    continue;
                }
                foreach (VALVARIACrude crude in mode.Crudes)
                {
                    if (crude != null && crude.Cuts != null)
                    {
                        foreach (VALVARIACut cut in crude.Cuts)
                        {
                            if (cut != null && cut.Properties != null)
                            {
                                foreach (VALVARIAProperty property in cut.Properties)
                                {
                                    string valvariaPropertyTag;
                                    if ((!string.IsNullOrEmpty(property.Name)))
                                    {
                                        // The PIMS name is converted before filtering, so
                                        // filteredPropertiesList must hold converted tags, not raw
                                        // PIMS names.
                                        valvariaPropertyTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(property.Name);
                                        if (!string.IsNullOrEmpty(valvariaPropertyTag) && !filteredPropertiesList.Contains(valvariaPropertyTag))
                                        {
                                            // An SPG whose description contains "Air = 1" is added
                                            // as SPGA; any other SPG stays as SPG. The moves below
                                            // try to keep SPGA placed directly after SPG.
                                            if (string.Equals(valvariaPropertyTag, SPG))
                                            {
                                                int spgaExists = uiProperties.FindIndex(x => !string.IsNullOrEmpty(x.Tag) &&
                                                    string.Equals(x.Tag, valvariaPropertyTag + "A"));
                                                int spgaNonAirExists = uiProperties.FindIndex(x => !string.IsNullOrEmpty(x.Tag) &&
                                                    string.Equals(x.Tag, valvariaPropertyTag));
                                                // Example: a plain SPG already sits at index 2, and
                                                // an SPG described with "Air = 1" arrives. SPGA is
                                                // appended at the end and then moved to index 3,
                                                // directly after SPG.
                                                if (!string.IsNullOrEmpty(property.Description) && property.Description.Contains(Air1) && spgaExists == -1)
                                                {
                                                    AddUIPropertyFromPims(uiProperties, property, valvariaPropertyTag + "A");
                                                    spgaPropertyIndex = uiProperties.Count - 1;
                                                    if (spgPropertyIndex >= 0)
                                                    {
                                                        AFAMUIProperty uiProperty = uiProperties[spgaPropertyIndex];
                                                        uiProperties.RemoveAt(spgaPropertyIndex);
                                                        uiProperties.Insert(spgPropertyIndex + 1, uiProperty);
                                                    }
                                                }
                                                else if ((string.IsNullOrEmpty(property.Description) || !property.Description.Contains(Air1)) && spgaNonAirExists == -1)
                                                {
                                                    AddUIPropertyFromPims(uiProperties, property, valvariaPropertyTag);
                                                    spgPropertyIndex = uiProperties.Count - 1;
                                                    if (spgaPropertyIndex >= 0)
                                                    {
                                                        AFAMUIProperty uiProperty = uiProperties[spgaPropertyIndex];
                                                        uiProperties.RemoveAt(spgaPropertyIndex);
                                                        uiProperties.Add(uiProperty);
                                                        spgaPropertyIndex = uiProperties.Count - 1;
                                                    }
                                                }
                                            }
                                            else if (uiProperties.FindIndex(x => !string.IsNullOrEmpty(x.Tag) &&
                                                string.Equals(x.Tag, valvariaPropertyTag)) == -1)
                                            {
                                                // Check whether already being imported 
                                                AddUIPropertyFromPims(uiProperties, property, valvariaPropertyTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Whole-crude properties are added after each crude's cuts. This only
                        // happens when the crude has cuts.
                        AddWholeCrudeProperties(uiProperties, crude);
                    }
                }
            }

            AddAir1CutsToSPGA(uiProperties);
            return uiProperties;
        }

        private void AddWholeCrudeProperties(List<AFAMUIProperty> properties, VALVARIACrude crude)
        {
            if (crude.Properties != null)
            {
                foreach (VALVARIAProperty property in crude.Properties)
                {
                    // Whole-crude properties use their own tag conversion. Tags that the
                    // description-tag check accepts are left out of the property list.
                    var valvariaPropertyTag = VALVARIAPimsHostWrapperUtility.GetWholeCrudePropertyTag(property.Name);

                    if (!VALVARIAWholeCrudeDescriptionTags.IsWholeCrudeDescriptonTag(valvariaPropertyTag))
                    {
                        // Check whether already being imported 
                        if (!string.IsNullOrEmpty(valvariaPropertyTag) &&
                            properties.FindIndex(x => !string.IsNullOrEmpty(x.Tag) &&
                                string.Equals(x.Tag, valvariaPropertyTag)) == -1)
                        {
                            AddUIPropertyFromPims(properties, property, valvariaPropertyTag);
                        }
                    }
                }
            }
        }

        private void AddUIPropertyFromPims(List<AFAMUIProperty> properties, VALVARIAProperty property, string valvariaPropertyTag)
        {
            AFAMUIProperty uiProperty = new AFAMUIProperty();
            uiProperty.Tag = valvariaPropertyTag;
            uiProperty.Descrption = property.Description;
            // The formula is looked up in the whole structure by the raw PIMS name, not by the
            // converted tag.
            uiProperty.Formula = ReCutUtilities.GetFormulaForProperty(property.Name, PIMSStructure);
            uiProperty.SampleValueFromPIMS = VALVARIAUtility.GetEnglishCultureString(property.Value);

            // The instance is created first because SetDigitAccuracyByProperty inspects it, and
            // because IsIncluded is true only when an instance exists.
            uiProperty.PropertyInstance = CreatePropertyInstanceByTag(valvariaPropertyTag);
            uiProperty.IsIncluded = uiProperty.PropertyInstance != null;

            SetDigitAccuracyByProperty(property, uiProperty);

            // Only the literal formula text "Yes" turns on formula preservation.
            if (!string.IsNullOrEmpty(uiProperty.Formula) && string.Equals(uiProperty.Formula, "Yes"))
            {
                uiProperty.PreserveFormula = true;
            }
            else
            {
                uiProperty.PreserveFormula = false;
            }
            
            uiProperty.IsFromPIMS = true;
            // Assigns the first available method. GetUIProperty can later replace it with the
            // method stored in the mapping.
            SetMethodForUIProperty(uiProperty);
            properties.Add(uiProperty);
        }

        /// <summary>
        /// Returns null when the tag has no mapped property name or the name is unknown. Unparsable
        /// parameter values leave the default in place, but the state is still set to Value.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstanceByTag(string tag)
        {
            IValvariaPropertyInstance propertyInstance = null;
            AFAMUIProperty uiProperty = null;
            if (PropertyMapDictionary != null)
            {
                // A null tag throws in TryGetValue. A tag without an entry, or with an empty
                // PropertyName, returns null.
                if (PropertyMapDictionary.TryGetValue(tag, out uiProperty))
            {
                if (!string.IsNullOrEmpty(uiProperty.PropertyName))
                {
                    string propName = uiProperty.PropertyName;
                    if (!PropertyNameExist(propName))
                    {
                        return null;
                    }
                        // This uses the cached _valvariaCase field rather than the ValvariaCase
                        // property. It relies on an earlier read of ValvariaCase, which the
                        // callers do before reaching this point.
                        propertyInstance = _valvariaCase.CreatePropertyInstance(propName);

                        string dimension;
                        string unit;
                        // The unit is set only when the property has a dimension and the map
                        // supplies a unit text. Otherwise the instance keeps the unit it was
                        // created with.
                        if (propertyInstance.UnitDimension != null)
                        {
                            dimension = propertyInstance.UnitDimensionName;
                            unit = uiProperty.PropertyUnit;
                            if (!string.IsNullOrEmpty(unit))
                            {
                                propertyInstance.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(ValvariaUnitTable, dimension, unit);
                            }
                        }
                        switch (propertyInstance.Property.ParameterType)
                        {
                            case ValvariaValueType.Double:
                            case ValvariaValueType.Integer:
                                double paraValue = double.NaN;
                                // Example: ParameterValue "650" with ParameterUnit "F" is stored
                                // through a unit conversion. With no parameter unit, 650 is stored
                                // directly as the SI value.
                                if (double.TryParse(uiProperty.ParameterValue, out paraValue))
                                {
                                    if (propertyInstance.Property.ParameterUnitDimensionName != null && !String.IsNullOrEmpty(uiProperty.ParameterUnit))
                                    {
                                        string parameterUnit = uiProperty.ParameterUnit;
                                        var paraUnitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(ValvariaUnitTable, propertyInstance.Property.ParameterUnitDimensionName, parameterUnit);
                                        propertyInstance.Parameter.SetValueInUnits(paraValue, paraUnitValue);
                                    }
                                    else
                                    {
                                        propertyInstance.Parameter.ValueSI = paraValue;
                                    }
                                }
                                propertyInstance.Parameter.State = ValvariaValueState.Value;
                                break;
                            case ValvariaValueType.Component:
                                // Component parameters store the component name resolved from the
                                // display name held in ParameterValue, as with the Benzene display
                                // name in the BNZ entry.
                                propertyInstance.Parameter.StringValue = VALVARIAUtility.getCompNameByDisplayName(Container, uiProperty.ParameterValue);
                                propertyInstance.Parameter.State = ValvariaValueState.Value;
                                break;
                        }
                    }
                }
            }
            return propertyInstance;
        }

        private bool PropertyNameExist(string propName)
        {
            return (ValvariaPropertyList.Find(propName) != null);
        }

        private void AddAir1CutsToSPGA(List<AFAMUIProperty> properties)
        {
            // Assumes Modes is non-null. Only the first mode's SPG "Air = 1" cuts are recorded
            // against SPGA.
            if (PIMSStructure.Modes.Count == 0 || PIMSStructure.Modes[0].Crudes == null)
                return;

            VALVARIAMode mode = PIMSStructure.Modes[0];

            foreach (VALVARIACrude crude in mode.Crudes)
            {
                if (crude != null && crude.Cuts != null)
                {
                    foreach (VALVARIACut cut in crude.Cuts)
                    {
                        if (cut != null && cut.Properties != null)
                        {

                            foreach (VALVARIAProperty property in cut.Properties)
                            {
                                var valvariaPropertyTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(property.Name);

                                if (!string.IsNullOrEmpty(property.Name) && !filteredPropertiesList.Contains(valvariaPropertyTag) &&
                                    string.Equals(valvariaPropertyTag, SPG))
                                {
                                    if (!string.IsNullOrEmpty(property.Description) && property.Description.Contains(Air1))
                                    {
                                        string SPGA = valvariaPropertyTag + "A";
                                        var currentProperty = properties.Find(p => String.Equals(p.Tag, SPGA));
                                        if (currentProperty != null)
                                        {
                                            if (currentProperty.Air1Cuts == null)
                                            {
                                                currentProperty.Air1Cuts = new List<string>();
                                            }
                                            string cutName = cut.Name;
                                            if (!currentProperty.Air1Cuts.Contains(cutName))
                                            {
                                                currentProperty.Air1Cuts.Add(cutName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The PIMS tag is tried first, then the converted tag. Special tags always get 5 digits.
        /// </summary>
        private void SetDigitAccuracyByProperty(VALVARIAProperty property, AFAMUIProperty uiProperty)
        {
            var valvariaProperty = ValvariaPropertyList.FindByPIMSTag(property.Name);
            if (valvariaProperty == null)
            {
                // Property name in PSC is not PIMS Tag, which is not able to get digit and accuracy information from assay library
                string pimsTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(property.Name);
                valvariaProperty = ValvariaPropertyList.FindByPIMSTag(pimsTag);

            }

            // Example: VBAL gets Digit "5". With a property instance it also gets Accuracy "4".
            // Without one, its accuracy comes from the property list lookup below.
            if (SpecialPropertyTags.Contains(uiProperty.Tag))
            {
                uiProperty.Digit = ("5");
            }
            else
            {
                uiProperty.Digit = ReCutUtilities.GetDigitValueFromValvariaProperty(valvariaProperty);
            }


            if (uiProperty.PropertyInstance != null && uiProperty.PropertyInstance.Property != null)
            {
                // These compare the property object with strings, so only the SpecialPropertyTags
                // check can take effect here.
                if (Object.Equals(uiProperty.PropertyInstance.Property, "CutYieldByVol") ||
                      Object.Equals(uiProperty.PropertyInstance.Property, "CutYieldByWt") ||
                      Object.Equals(uiProperty.PropertyInstance.Property, "StdLiquidDensity") ||
                      SpecialPropertyTags.Contains(uiProperty.Tag))
                {
                    uiProperty.Accuracy = "4";
                    return;
                }
            }

            uiProperty.Accuracy = ReCutUtilities.GetAccuracyValueFromValvariaProperty(valvariaProperty);
        }

        private static void SetMethodForUIProperty(AFAMUIProperty uiProperty)
        {
            // A property whose Methods is null or empty leaves the method unset on both the
            // instance and the UI property.
            if (uiProperty.PropertyInstance != null && uiProperty.PropertyInstance.Property.Methods != null && uiProperty.PropertyInstance.Property.Methods.Count() != 0)
            {
                var method = uiProperty.PropertyInstance.Property.Methods.First();

                uiProperty.PropertyInstance.Method = method;
                uiProperty.Method = method;
            }
        }

        /// <summary>
        /// Unlike GetUIProperty, this copies the mapping properties as stored. No defaults from
        /// PropertyMapDictionary, no property instances and no balance rules are applied.
        /// </summary>
        public List<AFAMUIProperty> GetUIPropertiesFromRecutMapping()
        {
            List<AFAMUIProperty> uiProperties = new List<AFAMUIProperty>();
            if (RecutMapping == null)
            {
                return uiProperties;
            }

            if (RecutMapping.Properties != null)
            {
                foreach (MappingProperty property in RecutMapping.Properties)
                {
                    AFAMUIProperty uiProperty = new AFAMUIProperty();
                    uiProperty.Tag = property.Tag;
                    uiProperty.Descrption = property.Desc;

                    // A mapping property without PropertyInformation throws here, and again at
                    // 2194.
                    uiProperty.PropertyName = property.PropertyInformation.PropertyName;
                    uiProperty.PropertyUnit = property.PropertyInformation.PropertyUnit;
                    uiProperty.ParameterValue = property.PropertyInformation.ParameterValue;
                    uiProperty.ParameterUnit = property.PropertyInformation.ParameterUnit;

                    uiProperty.Digit = property.Digit;
                    uiProperty.Accuracy = property.Accuracy;
                    uiProperty.IsIncluded = property.IsIncluded;
                    uiProperty.Formula = property.Formula;
                    uiProperty.PreserveFormula = property.PreserveFormula;

                    uiProperty.IsFromPIMS = false;
                    uiProperties.Add(uiProperty);
                }
            }

            return uiProperties;
        }

        // Initial PropertyMapDictionary, from database first then Recut Mapping file(overrdie by it)       
        private void InitalPropertyMapDictionary()
        {
            // The order matters: the defaults come first, then the added DBAL, BNZ and SPGA, then
            // the mapping overrides. After that the fixed units, the accuracy of 4 and the balance
            // descriptions always take priority over the mapping.
            InitialPropertyMapDictionaryFromDefault();
            AddPropertyDBAL();
            AddPropertyBNZ();
            AddPropertySPGA();
            UpdatePropertyMapDictionaryFromRecutMapping();
            ApplyDefaultUnitForProperties();
            ApplyAccuracy();
            SetDescriptionForVBAL();
            SetDescriptionForWBAL();
        }

        private void InitialPropertyMapDictionaryFromDefault()
        {
            if (_propertyMapDictionary == null)
            {
                _propertyMapDictionary = new Dictionary<string, AFAMUIProperty>();
            }

            if (ValvariaPropertyList != null && ValvariaPropertyList.GroupList != null && ValvariaPropertyList.GroupList.Groups != null)
            {
                foreach (IValvariaPropertyGroup group in ValvariaPropertyList.GroupList.Groups)
                {
                    foreach (IValvariaProperty prop in group.Properties)
                    {
                        // Properties without a PIMS tag never enter the map, so they can be
                        // reached only through the mapping.
                        if (!string.IsNullOrEmpty(prop.PIMSTag))
                        {
                            // When different PIMS tags convert to the same tag, the first group's
                            // property is kept.
                            var tag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(prop.PIMSTag);
                            if (!_propertyMapDictionary.ContainsKey(tag))
                            {
                                AFAMUIProperty uiProperty = new AFAMUIProperty();
                                uiProperty.Descrption = prop.Description;
                                uiProperty.PropertyName = prop.Name;
                                if (!String.IsNullOrEmpty(prop.UnitDimensionName))
                                {
                                    // PropertyUnit is the case's current unit for the dimension,
                                    // so the map reflects the units in effect when it is first
                                    // built.
                                    uiProperty.PropertyUnit = ValvariaCase.CurrentUnits.GetUnitValueForDimension(prop.UnitDimensionName).Name;
                                }
                                if (prop.ParameterType != ValvariaValueType.None)
                                {
                                    // Properties that take no parameter are skipped here, so their
                                    // ParameterValue and ParameterUnit stay null.
                                    SetupParameterValueUnit(prop, uiProperty);
                                }
                                uiProperty.Digit = ReCutUtilities.GetDigitValueFromValvariaProperty(prop);
                                uiProperty.Accuracy = ReCutUtilities.GetAccuracyValueFromValvariaProperty(prop);
                                uiProperty.Tag = tag;
                                _propertyMapDictionary.Add(tag, uiProperty);
                            }
                        }
                    }
                }
            }
        }

        private void SetupParameterValueUnit(IValvariaProperty prop, AFAMUIProperty UIProperty)
        {
            string value;
            string unit;
            if (!string.IsNullOrEmpty(prop.ParameterUnitDimensionName))
            {
                // Get current unit value for this paramater
                string currentUnit = ValvariaCase.CurrentUnits.GetUnitValueForDimension(prop.ParameterUnitDimensionName).Name;
                // The conversion uses the parameter's own dimension.
                double parameterValue = ValvariaUnitTable.FindDimension(prop.ParameterUnitDimensionName).FindValue(currentUnit).ConvertSIToThis(prop.ParameterDefaultValue);
                // ToString uses the current culture, the same culture that double.TryParse in
                // CreatePropertyInstanceByTag uses to read the value back.
                value = parameterValue.ToString();
                unit = currentUnit;
            }
            else
            {
                value = prop.ParameterDefaultValue.ToString();
                unit = string.Empty;
            }
            UIProperty.ParameterValue = value;
            UIProperty.ParameterUnit = unit;
        }

        /// <summary>
        /// DBAL copies its property settings from WBAL when PIMS has WBAL, and from VBAL otherwise.
        /// It runs inside the lazy dictionary build and touches PropertyMapDictionary, which is
        /// already non-null at that point.
        /// </summary>
        private void AddPropertyDBAL()
        {
            // Runs the full PIMS property scan while the map holds only the defaults. The
            // instances that scan creates are built from those defaults.
            var propertiesFromPIMS = GetUIPropertiesFromPIMS();
            int indexDBAL = propertiesFromPIMS.FindIndex(x => String.Equals(x.Tag, DBAL));
            if (indexDBAL != -1)
            {
                if (!PropertyMapDictionary.ContainsKey(DBAL))
                {
                    PropertyMapDictionary.Add(DBAL, new AFAMUIProperty());
                }

                string baseTag = String.Empty;
                // WBAL Base?
                if (propertiesFromPIMS.FindIndex(x => string.Equals(x.Tag, WBAL)) != -1)
                {
                    baseTag = WBAL;
                }
                else
                {
                    baseTag = VBAL;
                }
                var dbalProperty = PropertyMapDictionary[DBAL];
                dbalProperty.Tag = DBAL;
                dbalProperty.Descrption = VALVARIABasicScreensResource.TextDeferredCut;
                AFAMUIProperty baseProperty = null;
                // When the base tag is not in the map, DBAL keeps only its tag and description and
                // has no property instance.
                if (PropertyMapDictionary.TryGetValue(baseTag, out baseProperty))
                {
                    dbalProperty.PropertyName = baseProperty.PropertyName;
                    dbalProperty.PropertyUnit = baseProperty.PropertyUnit;
                    dbalProperty.ParameterValue = baseProperty.ParameterValue;
                    dbalProperty.ParameterUnit = baseProperty.ParameterUnit;
                    dbalProperty.Digit = baseProperty.Digit;
                    dbalProperty.Accuracy = baseProperty.Accuracy;
                    // The instance is created after the settings are copied, so it is built from
                    // the base property's name and units.
                    dbalProperty.PropertyInstance = this.CreatePropertyInstanceByTag(dbalProperty.Tag);
                }
            }
        }

        private void AddPropertyBNZ()
        {
            string BNZTag = "BNZ";
            string BenzeneCompName = "Benzene";
            string BenzeneDisplayName = string.Empty;
            // Without a Benzene component the parameter value stays an empty display name.
            var BenzeneComponent = ValvariaComponentList.FindComponent(BenzeneCompName);
            if (BenzeneComponent != null)
            {
                VALVARIAComponentMap componentMapping = new VALVARIAComponentMap(Container);
                BenzeneDisplayName = componentMapping.GetComponentDisplayNameByName(BenzeneComponent.Name);
            }

            string digit = string.Empty;
            string accuracy = string.Empty;
            var volumeProperty = ValvariaPropertyList.Find("VolumeComposition");
            if (volumeProperty != null)
            {
                digit = ReCutUtilities.GetDigitValueFromValvariaProperty(volumeProperty);
                accuracy = ReCutUtilities.GetAccuracyValueFromValvariaProperty(volumeProperty);
            }
            var description = GetBNZDescriptionInPimsStructure();
            // An existing BNZ entry from the defaults is left untouched, so these values apply
            // only when the property list has no property that converts to BNZ.
            if (!_propertyMapDictionary.ContainsKey(BNZTag))
            {
                _propertyMapDictionary.Add(BNZTag, new AFAMUIProperty { Descrption = description, PropertyName = "VolumeComposition", PropertyUnit = "%", ParameterValue = BenzeneDisplayName, ParameterUnit = String.Empty, Digit = digit, Accuracy = accuracy, Tag = BNZTag });
            }
        }

        private string GetBNZDescriptionInPimsStructure()
        {
            string description = string.Empty;
            if (PIMSStructure != null && PIMSStructure.Modes.Count != 0)
            {
                var mode = PIMSStructure.Modes[0];
                if (mode != null && mode.Crudes != null && mode.Crudes.Count != 0)
                {

                    var crude = mode.Crudes.First();

                    if (crude.Cuts != null && crude.Cuts.Count != 0)
                    {
                        foreach (var cut in crude.Cuts)
                        {
                            if (cut.Properties != null && cut.Properties.Count != 0)
                            {
                                // The description is taken from the first cut of the first crude
                                // that carries a "BNZ" property.
                                var benzProp = cut.Properties.FirstOrDefault(x => x.Name == "BNZ");
                                if (benzProp != null)
                                {
                                    description = benzProp.Description;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return description;
        }

        private void AddPropertySPGA()
        {
            string SPGATag = "SPGA";

            // Runs the PIMS property scan a second time. SPGA is mapped only when that scan
            // produced an SPGA entry, which means some SPG description contained "Air = 1".
            var SPGAInUI = GetUIPropertiesFromPIMS().FirstOrDefault(p => string.Equals(p.Tag, SPGATag));
            if (SPGAInUI == null)
            {
                return;
            }

            if (!_propertyMapDictionary.ContainsKey(SPGATag))
            {
                _propertyMapDictionary.Add(SPGATag, new AFAMUIProperty
                {
                    Descrption = SPGAInUI.Descrption,
                    PropertyName = "StdGasDensity",
                    PropertyUnit = "SG_Air=1",
                    Digit = "5",
                    Accuracy = "2",
                    Tag = SPGATag
                });
            }
        }

        private void UpdatePropertyMapDictionaryFromRecutMapping()
        {
            if (_propertyMapDictionary == null)
            {
                _propertyMapDictionary = new Dictionary<string, AFAMUIProperty>();
            }

            if (RecutMapping == null || RecutMapping.Properties == null || RecutMapping.Properties.Count == 0)
            {
                return;
            }

            foreach(MappingProperty property in RecutMapping.Properties)
            {
                AFAMUIProperty uiProperty = null;
                // Tags missing from the defaults are added as new entries. Digit and Accuracy keep
                // their previous values when the mapping leaves them null, but the name, units and
                // parameter fields are always replaced, even with null.
                if (_propertyMapDictionary.ContainsKey(property.Tag))
                {
                    uiProperty = _propertyMapDictionary[property.Tag];
                }
                else
                {
                    uiProperty = new AFAMUIProperty();
                    _propertyMapDictionary.Add(property.Tag, uiProperty);
                }

                uiProperty.Descrption = property.Desc;

                uiProperty.PropertyName = property.PropertyInformation.PropertyName;
                uiProperty.PropertyUnit = property.PropertyInformation.PropertyUnit;
                uiProperty.ParameterValue = property.PropertyInformation.ParameterValue;
                uiProperty.ParameterUnit = property.PropertyInformation.ParameterUnit;
                if (property.Digit != null)
                {
                    uiProperty.Digit = property.Digit;
                }
                if (property.Accuracy != null)
                {
                    uiProperty.Accuracy = property.Accuracy;
                }
                uiProperty.Tag = property.Tag;
            }
        }

        private void ApplyDefaultUnitForProperties()
        {
            // Apply Special Gravity 60/60
            string SPGTag = SPG;
            // Runs after the mapping update, so a unit saved in the mapping for SPG or a balance
            // tag is replaced here.
            if (_propertyMapDictionary.ContainsKey(SPGTag))
            {
                _propertyMapDictionary[SPGTag].PropertyUnit = "SG_60/60";
            }

            // Apply Assay component balance fraction
            List<string> tags = new List<string>() { VBAL, WBAL, DBAL };
            foreach (string tag in tags)
            {
                if (_propertyMapDictionary.ContainsKey(tag))
                {
                    _propertyMapDictionary[tag].PropertyUnit = "fract.";
                }
            }

            // Set default ppm unit
            foreach (KeyValuePair<string, AFAMUIProperty> kvp in _propertyMapDictionary)
            {
                AFAMUIProperty uiProperty = kvp.Value;
                // Matched by property name, not tag. Every entry whose PropertyName is in this
                // list gets ppm, whatever unit the mapping set.
                if (PropertiesDefaultPPMUnit.Contains(uiProperty.PropertyName))
                {
                    uiProperty.PropertyUnit = "ppm";
                }
            }
        }

        private List<string> _propertiesDefaultPPMUnit = new List<string> { "AluminiumByWt", "BasicNitrogenByWt",
                    "ChromiumByWt","CopperByWt", "IronByWt", "LeadByWt","MagnesiumByWt", "SodiumByWt", "NickelByWt",
                    "TinByWt","VanadiumByWt","ZincByWt","NitrogenByWt"};
        public List<string> PropertiesDefaultPPMUnit
        {
            get
            {
                return _propertiesDefaultPPMUnit;
            }
        }

        private void ApplyAccuracy()
        {
            //update accuracy for VBAL, WBAL, DBAL and ISPG 
            List<string> tags = new List<string>() { VBAL, WBAL, DBAL, "ISPG" };
            foreach (string tag in tags)
            {
                if (_propertyMapDictionary.ContainsKey(tag))
                {
                    // Like the units above, this runs after the mapping update, so a saved
                    // accuracy for these four tags is replaced.
                    _propertyMapDictionary[tag].Accuracy = "4";
                }
            }
        }


        public List<string> SpecialPropertyTags
        {
            // A new list is returned on each read, so changes made by callers are lost.
            get { return new List<string> { VBAL, DBAL, WBAL, "ISPG", SPG }; }

        }

        private void SetDescriptionForVBAL()
        {
            string tag = VBAL;
            if (PropertyMapDictionary.ContainsKey(tag))
            {
                PropertyMapDictionary[tag].Descrption = VALVARIABasicScreensResource.TextVolumeBalance;
            }
        }

        private void SetDescriptionForWBAL()
        {
            string tag = WBAL;
            if (PropertyMapDictionary.ContainsKey(tag))
            {
                PropertyMapDictionary[tag].Descrption = VALVARIABasicScreensResource.TextMassBalance;
            }
        }

        /// <summary>
        /// Only the mapping feeds this list. It returns null when there is no mapping, unlike the
        /// assay, pure component and property methods, which return empty lists.
        /// </summary>
        public List<AFAMUIFractionation> GetUIFractionation()
        {
            return GetUIFractionationFromRecutMapping();
        }

        public List<AFAMUIFractionation> GetUIFractionationFromRecutMapping()
        {
            if (RecutMapping == null)
            {
                return null;
            }
            List<AFAMUIFractionation> uiFractions = new List<AFAMUIFractionation>();
            if (RecutMapping.Factionations != null)
            {
                foreach (MappingFactionationMode fraction in RecutMapping.Factionations)
                {
                    AFAMUIFractionation uiFraction = new AFAMUIFractionation();
                    uiFraction.Tag = fraction.Tag;
                    uiFraction.Description = fraction.CutDescription;
                    uiFraction.EffectiveCutPoint = fraction.EffectiveCutPoint;
                    uiFraction.SITop = fraction.SITop;
                    uiFraction.SIBottom = fraction.SIBottom;
                    uiFractions.Add(uiFraction);
                }
            }
            return uiFractions;
        }

        private void InitialFractionationModelDictionary()
        {
            // Currently only input get from PIMS, will not initialize it from PIMS.
            InitialFractionationModelDictionaryFromRecutMapping();
        }

        private void InitialFractionationModelDictionaryFromRecutMapping()
        {
            if (_fractionationModelDictionary != null)
            {
                _fractionationModelDictionary.Clear();
            }
            else
            {
                _fractionationModelDictionary = new Dictionary<string, List<string>>();
            }

            if (RecutMapping == null || RecutMapping.Factionations == null || RecutMapping.Factionations.Count == 0)
            {
                return;
            }

            foreach (MappingFactionationMode fraction in RecutMapping.Factionations)
            {
                List<string> fractionInfo = new List<string>();
                fractionInfo.Add(fraction.CutDescription);
                fractionInfo.Add(fraction.EffectiveCutPoint);
                fractionInfo.Add(fraction.SITop);
                fractionInfo.Add(fraction.SIBottom);                
                // A duplicate tag keeps its first entry. Each value holds four entries:
                // description, effective cut point, SI top, SI bottom.
                if (!_fractionationModelDictionary.ContainsKey(fraction.Tag))
                {
                    _fractionationModelDictionary.Add(fraction.Tag, fractionInfo);
                }
            }
        }

        public List<AFAMUIPropertyCutMap> GetUIPropertyCutMap()
        {
            // Also mapping-only, and also null when no mapping can be loaded.
            return GetUIPropertyCutMapFromRecutMapping();
        }

        public List<AFAMUIPropertyCutMap> GetUIPropertyCutMapFromRecutMapping()
        {
            if (RecutMapping == null)
            {
                return null;
            }
            List<AFAMUIPropertyCutMap> propetyCutMap = new List<AFAMUIPropertyCutMap>();
            if (RecutMapping.PropertyCutMaps != null)
            {
                foreach (MappingPropertyCutMap propertCutPair in RecutMapping.PropertyCutMaps)
                {
                    AFAMUIPropertyCutMap uiPropertyCutMap = new AFAMUIPropertyCutMap();
                    uiPropertyCutMap.ComponentOrCutName = propertCutPair.Name;
                    uiPropertyCutMap.PropertyValues = propertCutPair.Values;
                    propetyCutMap.Add(uiPropertyCutMap);
                }
            }
            return propetyCutMap;
        }

        #endregion


        #region Recut Setup

        // This method is open for PIMS data update
        public void UpdateAssayBuyCrdDistlStructure()
        {
            // Reloading replaces the structure but not what was built from it. CrudeDictionary,
            // PureComponentsDictionary and PropertyMapDictionary keep the values they read before.
            UpdateAssayStructure();
        }

        #region Methods

        /// <summary>
        /// Reloads the structure from the proxy and then drops every mode whose name differs from
        /// BindBranchName. Set BindBranchName before the first read of PIMSStructure, because a
        /// null or unmatched name removes every mode.
        /// </summary>
        private void UpdateAssayStructure()
        {
            PSCAssayContract.Assays pscAssays = AFAMPIMSServiceProxy.GetPscAssays();
            _PIMSStructure = VALVARIAPimsHostWrapperUtility.GetValvariaStructureFromPscAssays(pscAssays); 
                
            if(_PIMSStructure!=null && _PIMSStructure.Modes != null)
            {
                // This loops over a ToList() snapshot so that Remove on the live Modes collection
                // does not break the enumeration.
                _PIMSStructure.Modes.ToList().ForEach(mode => {
                    // Example: modes "M1" and "M2" with BindBranchName "M2" leave only "M2". The
                    // compare is ordinal and case-sensitive, so "m2" would match neither mode.
                    if(mode.Name != BindBranchName)
                    {
                        _PIMSStructure.Modes.Remove(mode);
                    }
                });
            }
        }
        

        #endregion
        #endregion

        #endregion
    }

}
