/*
 * Converts assay, supply and crude-distillation data between the PSCAssayContract types from the
 * PIMS service and the VALVARIA structure types, in both directions, and loads or saves ReCut
 * mapping files as XML through DataContractSerializer. The mapping file holds numbers as
 * invariant-culture text, while memory holds current-culture text. A second group fills a VALVARIA
 * assay table in a fixed order: cut descriptions and GC property instances are created first and
 * stored on their info objects, then a value is written for each cut/property pair. Other helpers
 * read service data through AFAMPIMSServiceProxy into the PIMS buy and crude-distillation tables,
 * map property tags, copy setup records, and supply small parsing and grid utilities. Every member
 * is static and the class holds no state; shared state travels only through arguments, such as the
 * ValvariaCutDesc and ValvariaPropIns references left on the info objects.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Unity;
    using PSCAssayContract;
    using GridDataTable = BelneLia.TorroRex.GridControls.DataTable;

    /// <summary>
    /// This class is a utility to convert PIMS Assay Manager objects into VALVARIA objects
    /// </summary>
    public class VALVARIAPimsHostWrapperUtility
    {
        #region Get/Save recut mapping from/to file
        
        /// <summary>
        /// This method reads ReCut mapping information from the specified XML file path
        /// </summary>
        /// <param name="filePath">XML file path which saved specific ReCut format informaiton</param>
        /// <returns>VALVARIARecutMapping object</returns>
        public static VALVARIARecutMapping GetRecutMappingFromFile(string filePath)
        {
            // A missing or empty path returns null without any message, so callers cannot tell a
            // missing file from a read failure, which also ends with null after a message box.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            FileStream recutFileInStream = null;
            XmlDictionaryReader xmlReader = null;
            VALVARIARecutMapping recutMapping = null;
            try
            {
                recutFileInStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Default XmlDictionaryReaderQuotas are used, so the reader's size and depth
                // limits are those defaults.
                xmlReader = XmlDictionaryReader.CreateTextReader(recutFileInStream, new XmlDictionaryReaderQuotas());

                DataContractSerializer ser = new DataContractSerializer(typeof(VALVARIARecutMapping));
                // Passing true makes ReadObject check that the root element name and namespace
                // match the VALVARIARecutMapping data contract; a mismatch throws and lands in the
                // catch below.
                recutMapping = (VALVARIARecutMapping)ser.ReadObject(xmlReader, true);
                // The file stores numbers in invariant form, and this rewrites them in the current
                // culture for display and editing. It must run after ReadObject because it works
                // on the deserialized mapping.
                UpdateDoubleValueStringByCurrentCulture(recutMapping);
            }
            catch (Exception ex)
            {
                // Every failure, including a malformed file or a contract mismatch, is reported to
                // the user in a modal error box instead of being thrown. If the exception comes
                // before the cast assignment, recutMapping stays null and null is returned.
                MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The reader is closed before the stream it wraps. The null checks cover the case
                // where FileStream or CreateTextReader threw before the variable was set.
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }

                if (recutFileInStream != null)
                {
                    recutFileInStream.Close();
                }
            }

            return recutMapping;
        }

        /// <summary>
        /// Update double value string by current culture
        /// </summary>
        /// <param name="recutMapping">VALVARIARecutMapping</param>
        private static void UpdateDoubleValueStringByCurrentCulture(VALVARIARecutMapping recutMapping)
        {
            // A mapping without Properties needs no conversion; Assays are never touched here.
            if (recutMapping.Properties == null)
            {
                return;
            }

            foreach (MappingProperty mappingProperty in recutMapping.Properties)
            {
                double doubleValue;
                if (double.TryParse(mappingProperty.PropertyInformation.ParameterValue, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                {
                    // ToString() without arguments formats with the current culture, which is the
                    // inverse of the invariant formatting applied in SaveRecutMapping.
                    mappingProperty.PropertyInformation.ParameterValue = doubleValue.ToString();
                }
            }
        }

        /// <summary>
        /// This method saves given ReCut mapping data into XML file with specific format
        /// </summary>
        /// <param name="filePath">XML file path to save ReCut Data with specific format</param>
        /// <param name="recutMapping">The ReCut mapping data</param>
        public static void SaveRecutMapping(string filePath, VALVARIARecutMapping recutMapping)
        {
            string directoryFilePath = Path.GetDirectoryName(filePath);
            // Returns silently when there is nothing to save or the target folder does not exist;
            // no file is created and no message is shown.
            if (string.IsNullOrEmpty(filePath) || recutMapping == null || !Directory.Exists(directoryFilePath))
            {
                return;
            }

            // A new mapping is built and filled with new MappingAssay and MappingProperty
            // instances via the Copy helpers. The number and AssaySource rewrites below are
            // applied through these copies before serialization.
            VALVARIARecutMapping reCutMapping = new VALVARIARecutMapping();
            reCutMapping.Assays = new VALVARIAMappingAssay<MappingAssay>();
            if (recutMapping.Assays != null)
            {
                foreach (MappingAssay mappingAssay in recutMapping.Assays)
                {
                    MappingAssay assayInfoCopy = new MappingAssay();
                    // The Assays collection is built as a VALVARIAMappingAssay and is added to
                    // through a List<MappingAssay> cast, so that type must derive from
                    // List<MappingAssay> or the cast throws.
                    MappingAssay.Copy(assayInfoCopy, mappingAssay);
                    ((List<MappingAssay>)reCutMapping.Assays).Add(assayInfoCopy);
                }
            }

            reCutMapping.Properties = new VALVARIAMappingProperty<MappingProperty>();
            if (recutMapping.Properties != null)
            {
                foreach (MappingProperty mappingProperty in recutMapping.Properties)
                {
                    MappingProperty propertyInfoCopy = new MappingProperty();
                    MappingProperty.Copy(propertyInfoCopy, mappingProperty);
                    double doubleValue;
                    // The in-memory value is current-culture text, so it is parsed with the
                    // current culture here. This is the reverse of
                    // UpdateDoubleValueStringByCurrentCulture.
                    if (double.TryParse(propertyInfoCopy.PropertyInformation.ParameterValue, out doubleValue))
                    {
                        // Written in invariant form so the file reads back the same way on any
                        // machine. Example: under a comma-decimal culture, "2,25" becomes 2.25 and
                        // is written as "2.25". Non-numeric values pass through unchanged.
                        propertyInfoCopy.PropertyInformation.ParameterValue = doubleValue.ToString(CultureInfo.InvariantCulture);
                    }

                    ((List<MappingProperty>)reCutMapping.Properties).Add(propertyInfoCopy);
                }
            }

            // Change TBP, TVT back to Display Text of AssaySource
            foreach (MappingAssay mappingAssay in reCutMapping.Assays)
            {
                // Both the single AssaySource and each entry in AssaySources go through
                // AssaySource.DisplayTextToAssaySource before writing. The file therefore holds
                // that method's output, not the text shown on screen.
                mappingAssay.AssaySource = AssaySource.DisplayTextToAssaySource(mappingAssay.AssaySource);
                for (int i = 0; i < mappingAssay.AssaySources.Count; i++)
                {
                    mappingAssay.AssaySources[i] = AssaySource.DisplayTextToAssaySource(mappingAssay.AssaySources[i]);
                }
            }

            // Auto Add Version for import/export
            AutoAddVersionInfo(reCutMapping);

            FileStream recutFileOutStream = null;
            try
            {
                // FileMode.Create truncates an existing file. If WriteObject fails after this
                // point, the file keeps whatever was written before the exception.
                recutFileOutStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                DataContractSerializer ser = new DataContractSerializer(typeof(VALVARIARecutMapping));
                ser.WriteObject(recutFileOutStream, reCutMapping);
            }
            catch (Exception ex)
            {
                // Save failures are reported as a warning box that includes the exception text;
                // nothing is thrown to the caller.
                MessageBox.Show(string.Format(VALVARIAShellResource.Message_SaveMessageDataFailed, ex.Message), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                if (recutFileOutStream != null)
                {
                    // Flush then Close runs in finally, so buffered bytes are pushed to disk even
                    // when WriteObject threw partway.
                    recutFileOutStream.Flush();
                    recutFileOutStream.Close();
                }
            }
        }

        /// <summary>
        /// Auto Add Version Info
        /// </summary>
        /// <param name="recutMapping">VALVARIARecutMapping</param>
        private static void AutoAddVersionInfo(VALVARIARecutMapping recutMapping)
        {
            // A null Version is replaced by a new one; an existing Version keeps any fields
            // already set.
            if (recutMapping.Version == null)
            {
                recutMapping.Version = new VALVARIARecutMappingVersion();
            }

            // Each field is filled only when null or empty, so a version already present is never
            // overwritten.
            if (string.IsNullOrEmpty(recutMapping.Version.AssemblyVersion))
            {
                recutMapping.Version.AssemblyVersion = "7.0.0.389";
            }

            if (string.IsNullOrEmpty(recutMapping.Version.AssemblyixreRioVersion))
            {
                recutMapping.Version.AssemblyixreRioVersion = "V12";
            }
        }
        #endregion

        #region Get/Set Structure from/to PSC Models

        /// <summary>
        /// Get valvaria structure from PSC Assay
        /// </summary>
        /// <param name="pscAssays">PSC Assay object</param>
        /// <returns>AFAMPIMSXmlStructure object</returns>
        public static AFAMPIMSXmlStructure GetValvariaStructureFromPscAssays(PSCAssayContract.Assays pscAssays)
        {
            // The input is enumerated directly, so pscAssays must not be null. Modes is always
            // assigned, even as an empty collection when pscAssays has no modes.
            AFAMPIMSXmlStructure structure = new AFAMPIMSXmlStructure();

            VALVARIAModes<VALVARIAMode> modes = new VALVARIAModes<VALVARIAMode>();
            // Each PSC mode becomes one VALVARIAMode in the same order. Nested parts go through
            // the Copy*FromPims helpers, which return null for null input, so a missing part on
            // the PSC side stays null rather than becoming an empty collection.
            foreach (var mode in pscAssays)
            {
                VALVARIAMode itemMode = new VALVARIAMode();
                // Atmospheric and Vacuum towers use the same helper; their Utilities are converted
                // as ordinary properties.
                itemMode.Atmospheric = CopyTowerFromPims(mode.Atmospheric);
                itemMode.Crudes = CopyCrudesFromPims(mode.Crudes);
                itemMode.Description = mode.Description;
                itemMode.Name = mode.Name;
                itemMode.References = CopyReferencesFromPims(mode.References);
                itemMode.Source = mode.Source;
                itemMode.Updated = mode.Updated;
                itemMode.Vacuum = CopyTowerFromPims(mode.Vacuum);

                modes.Add(itemMode);
            }

            structure.Modes = modes;

            return structure;
        }

        /// <summary>
        /// Copy properties from PSC Tower
        /// </summary>
        /// <param name="pimsTower">PSC Tower</param>
        /// <returns>VALVARIATower object</returns>
        private static VALVARIATower CopyTowerFromPims(PSCAssayContract.Tower pimsTower)
        {
            // A missing tower maps to null, which GetPscAssaysFromValvariaStructure later treats
            // as "no tower".
            if (pimsTower == null)
            {
                return null;
            }

            VALVARIATower tower = new VALVARIATower()
            {
                Name = pimsTower.Name,
                Description = pimsTower.Description,
                ModeValue = pimsTower.ModeValue,
                Utilities = CopyPropertiesFromPims(pimsTower.Utilities)
            };

            return tower;
        }

        /// <summary>
        /// Copy crude object from PSC Crude info
        /// </summary>
        /// <param name="pimsCrudes">PSC Crude objects</param>
        /// <returns>VALVARIACrude object</returns>
        private static VALVARIACrudes<VALVARIACrude> CopyCrudesFromPims(IEnumerable<PSCAssayContract.Crude> pimsCrudes)
        {
            // Null input maps to null; an empty sequence maps to an empty VALVARIACrudes, so the
            // two cases stay distinct.
            if (pimsCrudes == null)
            {
                return null;
            }

            VALVARIACrudes<VALVARIACrude> crudes = new VALVARIACrudes<VALVARIACrude>();
            foreach (var pimsCrude in pimsCrudes)
            {
                VALVARIACrude crude = new VALVARIACrude();
                // The enum name becomes the string, for example BasisType.Mass becomes "Mass".
                // That is the same text the reverse conversions compare against with
                // Equals("Volume") and Equals("Mass").
                crude.Basis = pimsCrude.Basis.ToString();
                crude.Cost = CopyCostFromPims(pimsCrude.Cost);
                crude.Cuts = CopyCutsFromPims(pimsCrude.Cuts);
                crude.Group = pimsCrude.Group;
                crude.Liquid = pimsCrude.Liquid;
                crude.Name = pimsCrude.Name;
                crude.Description = pimsCrude.Description;
                crude.Properties = CopyPropertiesFromPims(pimsCrude.Properties);

                crudes.Add(crude);
            }

            return crudes;
        }

        /// <summary>
        /// Copy data from cost object
        /// </summary>
        /// <param name="pimsCost">Pims database cost</param>
        /// <returns>VALVARIADataValue object</returns>
        private static DataValue CopyCostFromPims(PSCAssayContract.DataValue pimsCost)
        {
            // Copies the five cost fields one by one into a new DataValue, so the result does not
            // share the PSC object.
            if (pimsCost == null)
            {
                return null;
            }

            DataValue cost = new DataValue()
            {
                Fix = pimsCost.Fix,
                IPrice = pimsCost.IPrice,
                Max = pimsCost.Max,
                Min = pimsCost.Min,
                Value = pimsCost.Value
            };

            return cost;
        }

        /// <summary>
        /// This method copies cuts data from Pims structure database
        /// </summary>
        /// <param name="pimsCuts">Pims structure database cut</param>
        /// <returns>VALVARIA cut object</returns>
        private static VALVARIACuts<VALVARIACut> CopyCutsFromPims(IEnumerable<PSCAssayContract.Cut> pimsCuts)
        {
            // Each cut gets its composition and properties through the component and property
            // helpers, which follow the same null-in, null-out rule.
            if (pimsCuts == null)
            {
                return null;
            }

            VALVARIACuts<VALVARIACut> cuts = new VALVARIACuts<VALVARIACut>();
            foreach (var pimsRecord in pimsCuts)
            {
                VALVARIACut cut = new VALVARIACut();
                cut.Composition = CopyComponentFromPims(pimsRecord.Composition);
                cut.Description = pimsRecord.Description;
                cut.Name = pimsRecord.Name;
                cut.Properties = CopyPropertiesFromPims(pimsRecord.Properties);

                cuts.Add(cut);
            }

            return cuts;
        }

        /// <summary>
        /// Copy properties info from Pims structure database
        /// </summary>
        /// <param name="pimsProperties">Pims structure database property</param>
        /// <returns>VALVARIAProperty object</returns>
        private static VALVARIAProperties<VALVARIAProperty> CopyPropertiesFromPims(IEnumerable<PSCAssayContract.Property> pimsProperties)
        {
            // Shared by towers, crudes, cuts and components. Null gives null; otherwise every
            // property is kept, including ones with a null Name.
            if (pimsProperties == null)
            {
                return null;
            }

            VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
            foreach (var pimsProperty in pimsProperties)
            {
                VALVARIAProperty property = new VALVARIAProperty();
                property.Name = pimsProperty.Name;
                property.Description = pimsProperty.Description;
                property.StringValue = pimsProperty.StringValue;
                property.Value = pimsProperty.Value;
                // References are copied into a new list here, unlike
                // GetPscAssaysFromValvariaStructure, which assigns the references collection
                // itself.
                property.References = CopyReferencesFromPims(pimsProperty.References);

                properties.Add(property);
            }

            return properties;
        }

        /// <summary>
        /// Copy Composition value from Pims structure database
        /// </summary>
        /// <param name="pimsComponents">Pims structure database component</param>
        /// <returns>Valvaria component object</returns>
        private static VALVARIAComponents<VALVARIAComponentMapPIMS> CopyComponentFromPims(IEnumerable<PSCAssayContract.Component> pimsComponents)
        {
            if (pimsComponents == null)
            {
                return null;
            }

            VALVARIAComponents<VALVARIAComponentMapPIMS> components = new VALVARIAComponents<VALVARIAComponentMapPIMS>();
            foreach (var pimsComponent in pimsComponents)
            {
                VALVARIAComponentMapPIMS component = new VALVARIAComponentMapPIMS();
                component.Description = pimsComponent.Description;
                component.Name = pimsComponent.Name;
                component.Properties = CopyPropertiesFromPims(pimsComponent.Properties);

                components.Add(component);
            }

            return components;
        }

        /// <summary>
        /// Copy PSC model references to VALVARIA references list
        /// </summary>
        /// <param name="pimsReferences">PSC model references list</param>
        /// <returns>VALVARIA model references list</returns>
        private static IEnumerable<string> CopyReferencesFromPims(IEnumerable<string> pimsReferences)
        {
            // References are copied into a new list so the VALVARIA side does not share the contract's
            // collection.
            if (pimsReferences == null)
            {
                return null;
            }

            List<string> valvariaReferences = new List<string>();
            // Order and duplicates are kept, and any null entries are copied as they are.
            foreach (var reference in pimsReferences)
            {
                valvariaReferences.Add(reference);
            }

            return valvariaReferences;
        }

        /// <summary>
        /// Get PSC Assay from VALVARIA structure
        /// </summary>
        /// <param name="structure">VALVARIA structure</param>
        /// <returns>PSC Assays object</returns>
        public static PSCAssayContract.Assays GetPscAssaysFromValvariaStructure(AFAMPIMSXmlStructure structure)
        {
            // Unlike the pims-to-valvaria direction, structure itself must not be null; only Modes is
            // checked.
            PSCAssayContract.Assays pscAssays = new PSCAssayContract.Assays();
            // A null Modes gives an empty Assays, not null.
            if (structure.Modes != null)
            {
                foreach (var mode in structure.Modes)
                {
                    PSCAssayContract.Mode pscMode = new PSCAssayContract.Mode();
                    pscMode.Description = mode.Description;
                    pscMode.Name = mode.Name;
                    // Here, and for properties below, the References collection object is assigned
                    // directly, so the PSC and VALVARIA sides share it.
                    pscMode.References = mode.References;
                    pscMode.Source = mode.Source;

                    pscMode.Updated = mode.Updated;

                    if (mode.Atmospheric != null)
                    {
                        // A freshly created Mode is checked before a Tower is allocated, so a
                        // tower exists on the PSC side only when the VALVARIA mode has one.
                        if (pscMode.Atmospheric == null)
                        {
                            pscMode.Atmospheric = new PSCAssayContract.Tower();
                        }

                        pscMode.Atmospheric.Description = mode.Atmospheric.Description;
                        pscMode.Atmospheric.Name = mode.Atmospheric.Name;
                        pscMode.Atmospheric.ModeValue = mode.Atmospheric.ModeValue;
                        // A null Utilities list leaves the PSC tower's Utilities at its default; a
                        // non-null one, even an empty one, is replaced by a new list.
                        if (mode.Atmospheric.Utilities != null)
                        {
                            List<PSCAssayContract.Property> utilities = new List<PSCAssayContract.Property>();
                            foreach (var utility in mode.Atmospheric.Utilities)
                            {
                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                pscProperty.Name = utility.Name;
                                pscProperty.Description = utility.Description;
                                pscProperty.References = utility.References;
                                pscProperty.StringValue = utility.StringValue;
                                pscProperty.Value = utility.Value;

                                utilities.Add(pscProperty);
                            }

                            pscMode.Atmospheric.Utilities = utilities;
                        }
                    }

                    if (mode.Vacuum != null)
                    {
                        if (pscMode.Vacuum == null)
                        {
                            pscMode.Vacuum = new PSCAssayContract.Tower();
                        }

                        pscMode.Vacuum.Description = mode.Vacuum.Description;
                        pscMode.Vacuum.Name = mode.Vacuum.Name;
                        pscMode.Vacuum.ModeValue = mode.Vacuum.ModeValue;
                        if (mode.Vacuum.Utilities != null)
                        {
                            List<PSCAssayContract.Property> utilities = new List<PSCAssayContract.Property>();
                            foreach (var utility in mode.Vacuum.Utilities)
                            {
                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                pscProperty.Name = utility.Name;
                                pscProperty.Description = utility.Description;
                                pscProperty.References = utility.References;
                                pscProperty.StringValue = utility.StringValue;
                                pscProperty.Value = utility.Value;

                                utilities.Add(pscProperty);
                            }

                            pscMode.Vacuum.Utilities = utilities;
                        }
                    }

                    if (mode.Crudes == null || mode.Crudes.Count == 0)
                    {
                        continue;
                    }

                    List<PSCAssayContract.Crude> crudes = new List<PSCAssayContract.Crude>();
                    foreach (var crude in mode.Crudes)
                    {
                        PSCAssayContract.Crude pscCrude = new PSCAssayContract.Crude();
                        pscCrude.Description = crude.Description;
                        pscCrude.Name = crude.Name;

                        // A null Basis leaves the PSC default. The comparisons are exact and
                        // case-sensitive, so "volume" or "MASS" map to BasisType.Unknown.
                        if (crude.Basis != null)
                        {
                            if (crude.Basis.Equals("Volume"))
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Volume;
                            }
                            else if (crude.Basis.Equals("Mass"))
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Mass;
                            }
                            else
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Unknown;
                            }
                        }

                        // Cost is copied only when present; otherwise pscCrude.Cost keeps its
                        // default.
                        if (crude.Cost != null)
                        {
                            pscCrude.Cost = new PSCAssayContract.DataValue();
                            pscCrude.Cost.Fix = crude.Cost.Fix;
                            pscCrude.Cost.IPrice = crude.Cost.IPrice;
                            pscCrude.Cost.Min = crude.Cost.Min;
                            pscCrude.Cost.Max = crude.Cost.Max;
                            pscCrude.Cost.Value = crude.Cost.Value;
                        }

                        pscCrude.Group = crude.Group;
                        pscCrude.Liquid = crude.Liquid;
                        if (crude.Properties != null)
                        {
                            List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                            foreach (var property in crude.Properties)
                            {
                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                pscProperty.Description = property.Description;
                                pscProperty.Name = property.Name;
                                pscProperty.References = property.References;
                                pscProperty.StringValue = property.StringValue;
                                pscProperty.Value = property.Value;
                                pscProperties.Add(pscProperty);
                            }

                            pscCrude.Properties = pscProperties;
                        }

                        if (crude.Cuts != null)
                        {
                            List<PSCAssayContract.Cut> pscCuts = new List<PSCAssayContract.Cut>();
                            foreach (var cut in crude.Cuts)
                            {
                                PSCAssayContract.Cut pscCut = new PSCAssayContract.Cut();
                                pscCut.Description = cut.Description;
                                pscCut.Name = cut.Name;
                                if (cut.Properties != null)
                                {
                                    List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                    foreach (var property in cut.Properties)
                                    {
                                        PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                        pscProperty.Description = property.Description;
                                        pscProperty.Name = property.Name;
                                        pscProperty.StringValue = property.StringValue;
                                        pscProperty.References = property.References;
                                        pscProperty.Value = property.Value;

                                        pscProperties.Add(pscProperty);
                                    }

                                    pscCut.Properties = pscProperties;
                                }

                                if (cut.Composition != null)
                                {
                                    List<PSCAssayContract.Component> pscComponents = new List<PSCAssayContract.Component>();
                                    foreach (var component in cut.Composition)
                                    {
                                        PSCAssayContract.Component pscComponent = new PSCAssayContract.Component();
                                        pscComponent.Description = component.Description;
                                        pscComponent.Name = component.Name;
                                        if (component.Properties != null)
                                        {
                                            List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                            foreach (var property in component.Properties)
                                            {
                                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                                pscProperty.Description = property.Description;
                                                pscProperty.Name = property.Name;
                                                pscProperty.References = property.References;
                                                pscProperty.StringValue = property.StringValue;
                                                pscProperty.Value = property.Value;

                                                pscProperties.Add(pscProperty);
                                            }

                                            pscComponent.Properties = pscProperties;
                                        }

                                        pscComponents.Add(pscComponent);
                                    }

                                    pscCut.Composition = pscComponents;
                                }

                                pscCuts.Add(pscCut);
                            }

                            pscCrude.Cuts = pscCuts;
                        }

                        crudes.Add(pscCrude);
                    }

                    pscMode.Crudes = crudes;

                    // Only modes that reached this point, meaning those with at least one crude,
                    // are added.
                    pscAssays.Add(pscMode);
                }
            }

            return pscAssays;
        }

        /// <summary>
        /// Get valvaria structure from PSC Supplies
        /// </summary>
        /// <param name="pscSupplies">PSC Supplies object</param>
        /// <returns>VALVARIABuyXmlStructure object</returns>
        public static VALVARIABuyXmlStructure<VALVARIABuySupply> GetBuyStructureByPscSupplies(PSCAssayContract.Supplies pscSupplies)
        {
             // pscSupplies must not be null because it is enumerated directly. Each PSC supply
             // becomes one VALVARIABuySupply in the same order.
             VALVARIABuyXmlStructure<VALVARIABuySupply> buyStructure = new VALVARIABuyXmlStructure<VALVARIABuySupply>();

            foreach (var supply in pscSupplies)
            {
                VALVARIABuySupply buySupply = new VALVARIABuySupply();
                if (supply.Crudes != null)
                {
                    VALVARIACrudes<VALVARIACrude> buyCrudes = new VALVARIACrudes<VALVARIACrude>();
                    foreach (var crude in supply.Crudes)
                    {
                        VALVARIACrude newBuyCrude = GetSupplyCrudes(crude);
                        buyCrudes.Add(newBuyCrude);
                    }

                    // An empty crude list leaves buySupply.Crudes null, but the NONCrudes list
                    // below is assigned even when empty, so the two collections treat emptiness
                    // differently.
                    if (buyCrudes.Count > 0)
                    {
                        buySupply.Crudes = buyCrudes;
                    }
                }

                if (supply.NonCrudes != null)
                {
                    AFAMNONCrudes<AFAMNONCrude> buyNonCrudes = new AFAMNONCrudes<AFAMNONCrude>();
                    foreach (var NONCrude in supply.NonCrudes)
                    {
                        AFAMNONCrude newBuyNonCrude = GetSupplyCrudes(NONCrude);
                        buyNonCrudes.Add(newBuyNonCrude);
                    }

                    buySupply.NONCrudes = buyNonCrudes;
                }

                buyStructure.Add(buySupply);
            }

            return buyStructure;
        }

        /// <summary>
        /// Get Valvaria Crude from PSC Crude
        /// </summary>
        /// <param name="crude">PSC Crude object</param>
        /// <returns>Valvaria crude object</returns>
        private static VALVARIACrude GetSupplyCrudes(PSCAssayContract.Crude crude)
        {
            // Unlike CopyCrudesFromPims, this builds the crude inline, leaves out property
            // References, and leaves a collection null when it would be empty.
            VALVARIACrude buyCrude = new VALVARIACrude();

            buyCrude.Name = crude.Name;
            buyCrude.Description = crude.Description;

            // Volume and Mass map to their names; any other BasisType value becomes "Unknown",
            // which the reverse conversion maps back to BasisType.Unknown.
            if (crude.Basis == PSCAssayContract.BasisType.Volume)
            {
                buyCrude.Basis = "Volume";
            }
            else if (crude.Basis == PSCAssayContract.BasisType.Mass)
            {
                buyCrude.Basis = "Mass";
            }
            else
            {
                buyCrude.Basis = "Unknown";
            }

            // A new DataValue is filled field by field, so the buy structure does not share the
            // PSC cost object.
            if (crude.Cost != null)
            {
                buyCrude.Cost = new DataValue();
                buyCrude.Cost.Value = crude.Cost.Value;
                buyCrude.Cost.Fix = crude.Cost.Fix;
                buyCrude.Cost.Min = crude.Cost.Min;
                buyCrude.Cost.Max = crude.Cost.Max;
                buyCrude.Cost.IPrice = crude.Cost.IPrice;
            }

            buyCrude.Group = crude.Group;
            buyCrude.Liquid = crude.Liquid;

            // Cuts are built with composition first and then properties. Each nested list is
            // attached only if it ended up non-empty.
            if (crude.Cuts != null)
            {
                VALVARIACuts<VALVARIACut> buyCuts = new VALVARIACuts<VALVARIACut>();
                foreach (var cut in crude.Cuts)
                {
                    VALVARIACut buyCut = new VALVARIACut();
                    buyCut.Description = cut.Description;
                    buyCut.Name = cut.Name;
                    if (cut.Composition != null)
                    {
                        VALVARIAComponents<VALVARIAComponentMapPIMS> buyComponents = new VALVARIAComponents<VALVARIAComponentMapPIMS>();
                        foreach (var component in cut.Composition)
                        {
                            VALVARIAComponentMapPIMS buyComponent = new VALVARIAComponentMapPIMS();
                            buyComponent.Name = component.Name;
                            buyComponent.Description = component.Description;
                            if (component.Properties != null)
                            {
                                VALVARIAProperties<VALVARIAProperty> buyProperties = new VALVARIAProperties<VALVARIAProperty>();
                                foreach (var property in component.Properties)
                                {
                                    // Only Description, Name, StringValue and Value are carried;
                                    // References are not copied on this path.
                                    VALVARIAProperty buyProperty = new VALVARIAProperty();
                                    buyProperty.Description = property.Description;
                                    buyProperty.Name = property.Name;
                                    buyProperty.StringValue = property.StringValue;
                                    buyProperty.Value = property.Value;
                                    buyProperties.Add(buyProperty);
                                }

                                // A non-null but empty PSC property list leaves
                                // buyComponent.Properties null.
                                if (buyProperties.Count > 0)
                                {
                                    buyComponent.Properties = buyProperties;
                                }
                            }

                            buyComponents.Add(buyComponent);
                        }

                        if (buyComponents.Count > 0)
                        {
                            buyCut.Composition = buyComponents;
                        }
                    }

                    if (cut.Properties != null)
                    {
                        VALVARIAProperties<VALVARIAProperty> buyProperties = new VALVARIAProperties<VALVARIAProperty>();
                        foreach (var property in cut.Properties)
                        {
                            VALVARIAProperty buyProperty = new VALVARIAProperty();
                            buyProperty.Description = property.Description;
                            buyProperty.Name = property.Name;
                            buyProperty.StringValue = property.StringValue;
                            buyProperty.Value = property.Value;
                            buyProperties.Add(buyProperty);
                        }

                        if (buyProperties.Count > 0)
                        {
                            buyCut.Properties = buyProperties;
                        }
                    }

                    buyCuts.Add(buyCut);
                }

                // A crude whose PSC Cuts list is empty ends with null Cuts, which round-trips as
                // "no cuts" rather than an empty list.
                if (buyCuts.Count > 0)
                {
                    buyCrude.Cuts = buyCuts;
                }
            }

            if (crude.Properties != null)
            {
                VALVARIAProperties<VALVARIAProperty> buyProperties = new VALVARIAProperties<VALVARIAProperty>();
                foreach (var property in crude.Properties)
                {
                    VALVARIAProperty buyProperty = new VALVARIAProperty();
                    buyProperty.Description = property.Description;
                    buyProperty.Name = property.Name;
                    buyProperty.StringValue = property.StringValue;
                    buyProperty.Value = property.Value;
                    buyProperties.Add(buyProperty);
                }

                if (buyProperties.Count > 0)
                {
                    buyCrude.Properties = buyProperties;
                }
            }

            return buyCrude;
        }

        /// <summary>
        /// Get Valvaria Crude from PSC Crude
        /// </summary>
        /// <param name="NONCrude">PSC Crude object</param>
        /// <returns>Valvaria crude object</returns>
        private static AFAMNONCrude GetSupplyCrudes(PSCAssayContract.NonCrude NONCrude)
        {
            // Same mapping as the Crude overload minus cuts, which this conversion does not read
            // from a NonCrude.
            AFAMNONCrude buyNONCrude = new AFAMNONCrude();

            buyNONCrude.Name = NONCrude.Name;
            buyNONCrude.Description = NONCrude.Description;

            if (NONCrude.Basis == PSCAssayContract.BasisType.Volume)
            {
                buyNONCrude.Basis = "Volume";
            }
            else if (NONCrude.Basis == PSCAssayContract.BasisType.Mass)
            {
                buyNONCrude.Basis = "Mass";
            }
            else
            {
                buyNONCrude.Basis = "Unknown";
            }

            if (NONCrude.Cost != null)
            {
                buyNONCrude.Cost = new DataValue();
                buyNONCrude.Cost.Value = NONCrude.Cost.Value;
                buyNONCrude.Cost.Fix = NONCrude.Cost.Fix;
                buyNONCrude.Cost.Min = NONCrude.Cost.Min;
                buyNONCrude.Cost.Max = NONCrude.Cost.Max;
                buyNONCrude.Cost.IPrice = NONCrude.Cost.IPrice;
            }

            buyNONCrude.Group = NONCrude.Group;
            buyNONCrude.Liquid = NONCrude.Liquid;

            // Only crude-level properties are converted; an empty list leaves Properties null.
            if (NONCrude.Properties != null)
            {
                VALVARIAProperties<VALVARIAProperty> buyProperties = new VALVARIAProperties<VALVARIAProperty>();
                foreach (var property in NONCrude.Properties)
                {
                    VALVARIAProperty buyProperty = new VALVARIAProperty();
                    buyProperty.Description = property.Description;
                    buyProperty.Name = property.Name;
                    buyProperty.StringValue = property.StringValue;
                    buyProperty.Value = property.Value;
                    buyProperties.Add(buyProperty);
                }

                if (buyProperties.Count > 0)
                {
                    buyNONCrude.Properties = buyProperties;
                }
            }

            return buyNONCrude;
        }

        /// <summary>
        /// Get PSC Supplies from Valvaria Structure
        /// </summary>
        /// <param name="buyStructure">VALVARIA BUy structure</param>
        /// <returns>PSCAssayContract.Supplies</returns>
        public static PSCAssayContract.Supplies GetPscSuppliesFromValvariaBuyStructure(VALVARIABuyXmlStructure<VALVARIABuySupply> buyStructure)
        {
            // buyStructure must not be null. Each supply maps to one PSC Supply, and empty lists
            // are still assigned here because there is no Count check, unlike the PSC-to-VALVARIA
            // direction.
            PSCAssayContract.Supplies pscSupplies = new PSCAssayContract.Supplies();

            // Supplies keep their order, and a supply with neither crudes nor non-crudes is still
            // added as an empty PSC Supply.
            foreach (var supply in buyStructure)
            {
                PSCAssayContract.Supply pscSupply = new PSCAssayContract.Supply();
                if (supply.Crudes != null)
                {
                    List<PSCAssayContract.Crude> pscCrudes = new List<PSCAssayContract.Crude>();
                    foreach (var buyCrude in supply.Crudes)
                    {
                        PSCAssayContract.Crude pscCrude = new PSCAssayContract.Crude();
                        pscCrude.Description = buyCrude.Description;
                        pscCrude.Name = buyCrude.Name;
                        // The same exact, case-sensitive string-to-enum mapping as in
                        // GetPscAssaysFromValvariaStructure. A null Basis leaves the PSC default.
                        if (buyCrude.Basis != null)
                        {
                            if (buyCrude.Basis.Equals("Volume"))
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Volume;
                            }
                            else if (buyCrude.Basis.Equals("Mass"))
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Mass;
                            }
                            else
                            {
                                pscCrude.Basis = PSCAssayContract.BasisType.Unknown;
                            }
                        }

                        if (buyCrude.Cost != null)
                        {
                            pscCrude.Cost = new PSCAssayContract.DataValue();
                            pscCrude.Cost.Fix = buyCrude.Cost.Fix;
                            pscCrude.Cost.IPrice = buyCrude.Cost.IPrice;
                            pscCrude.Cost.Min = buyCrude.Cost.Min;
                            pscCrude.Cost.Max = buyCrude.Cost.Max;
                            pscCrude.Cost.Value = buyCrude.Cost.Value;
                        }

                        pscCrude.Group = buyCrude.Group;
                        pscCrude.Liquid = buyCrude.Liquid;

                        if (buyCrude.Properties != null)
                        {
                            List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                            foreach (var property in buyCrude.Properties)
                            {
                                // In the current interface of valvaria, if the property were kept, would never get a null property, at this moment, if the VALVARIA has provided a null property, just ignore it.
                                if (property.Name == null)
                                {
                                    continue;
                                }

                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                // Only crude-level properties get null Description and StringValue
                                // replaced by empty strings; cut, component and non-crude
                                // properties below are copied with their nulls as they are.
                                if (property.Description == null)
                                {
                                    pscProperty.Description = string.Empty;
                                }
                                else
                                {
                                    pscProperty.Description = property.Description;
                                }
                             
                                pscProperty.Name = property.Name;

                                // Example: a property with Name "X" and StringValue null reaches
                                // PSC with StringValue "" and its numeric Value unchanged.
                                if (property.StringValue == null)
                                {
                                    pscProperty.StringValue = string.Empty;
                                }
                                else
                                {
                                    pscProperty.StringValue = property.StringValue;
                                }

                                pscProperty.Value = property.Value;

                                pscProperties.Add(pscProperty);
                            }

                            pscCrude.Properties = pscProperties;
                        }

                        // Each cut converts its properties and then its composition. References
                        // are not set on any PSC property in this method.
                        if (buyCrude.Cuts != null)
                        {
                            List<PSCAssayContract.Cut> pscCuts = new List<PSCAssayContract.Cut>();
                            foreach (var cut in buyCrude.Cuts)
                            {
                                PSCAssayContract.Cut pscCut = new PSCAssayContract.Cut();
                                pscCut.Description = cut.Description;
                                pscCut.Name = cut.Name;
                                if (cut.Properties != null)
                                {
                                    List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                    foreach (var property in cut.Properties)
                                    {
                                        // No null-Name filter here, so a nameless cut property is
                                        // passed on to PSC as it is.
                                        PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                        pscProperty.Description = property.Description;
                                        pscProperty.Name = property.Name;
                                        pscProperty.StringValue = property.StringValue;
                                        pscProperty.Value = property.Value;

                                        pscProperties.Add(pscProperty);
                                    }

                                    pscCut.Properties = pscProperties;
                                }

                                if (cut.Composition != null)
                                {
                                    List<PSCAssayContract.Component> pscComponents = new List<PSCAssayContract.Component>();
                                    foreach (var component in cut.Composition)
                                    {
                                        PSCAssayContract.Component pscComponent = new PSCAssayContract.Component();
                                        pscComponent.Description = component.Description;
                                        pscComponent.Name = component.Name;
                                        if (component.Properties != null)
                                        {
                                            List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                            foreach (var property in component.Properties)
                                            {
                                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                                pscProperty.Description = property.Description;
                                                pscProperty.Name = property.Name;
                                                pscProperty.StringValue = property.StringValue;
                                                pscProperty.Value = property.Value;

                                                pscProperties.Add(pscProperty);
                                            }

                                            pscComponent.Properties = pscProperties;
                                        }

                                        pscComponents.Add(pscComponent);
                                    }

                                    pscCut.Composition = pscComponents;
                                }

                                pscCuts.Add(pscCut);
                            }

                            pscCrude.Cuts = pscCuts;
                        }

                        pscCrudes.Add(pscCrude);
                    }

                    pscSupply.Crudes = pscCrudes;
                }

                // Non-crudes follow the crude mapping without cuts and without the null-name
                // filter.
                if (supply.NONCrudes != null)
                {
                    List<PSCAssayContract.NonCrude> pscNonCrudes = new List<PSCAssayContract.NonCrude>();
                    foreach (var buyNONCrude in supply.NONCrudes)
                    {
                        PSCAssayContract.NonCrude pscNONCrude = new PSCAssayContract.NonCrude();
                        pscNONCrude.Description = buyNONCrude.Description;
                        pscNONCrude.Name = buyNONCrude.Name;
                        // Exact, case-sensitive comparison; any other non-null text becomes
                        // Unknown.
                        if (buyNONCrude.Basis != null)
                        {
                            if (buyNONCrude.Basis.Equals("Volume"))
                            {
                                pscNONCrude.Basis = PSCAssayContract.BasisType.Volume;
                            }
                            else if (buyNONCrude.Basis.Equals("Mass"))
                            {
                                pscNONCrude.Basis = PSCAssayContract.BasisType.Mass;
                            }
                            else
                            {
                                pscNONCrude.Basis = PSCAssayContract.BasisType.Unknown;
                            }
                        }

                        if (buyNONCrude.Cost != null)
                        {
                            pscNONCrude.Cost = new PSCAssayContract.DataValue();
                            pscNONCrude.Cost.Fix = buyNONCrude.Cost.Fix;
                            pscNONCrude.Cost.IPrice = buyNONCrude.Cost.IPrice;
                            pscNONCrude.Cost.Min = buyNONCrude.Cost.Min;
                            pscNONCrude.Cost.Max = buyNONCrude.Cost.Max;
                            pscNONCrude.Cost.Value = buyNONCrude.Cost.Value;
                        }

                        pscNONCrude.Group = buyNONCrude.Group;
                        pscNONCrude.Liquid = buyNONCrude.Liquid;

                        // A non-null Properties list, even an empty one, replaces the PSC list.
                        if (buyNONCrude.Properties != null)
                        {
                            List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                            foreach (var property in buyNONCrude.Properties)
                            {
                                PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                pscProperty.Description = property.Description;
                                pscProperty.Name = property.Name;
                                pscProperty.StringValue = property.StringValue;
                                pscProperty.Value = property.Value;

                                pscProperties.Add(pscProperty);
                            }

                            pscNONCrude.Properties = pscProperties;
                        }

                        pscNonCrudes.Add(pscNONCrude);
                    }

                    pscSupply.NonCrudes = pscNonCrudes;
                }

                pscSupplies.Add(pscSupply);
            }

            return pscSupplies;
        }

        /// <summary>
        /// Get VALVARIA distillation from Pims Structure distillation
        /// </summary>
        /// <param name="distillations">pims distillation</param>
        /// <returns>VALVARIA Distillation object</returns>
        public static VALVARIACrdDistlXmlStructure GetCrdDistlStructureFromPscDistillation(DistillationUnits distillations)
        {
            // Null input gives null, while an empty DistillationUnits gives a structure with an
            // empty Modes collection.
            if (distillations == null)
            {
                return null;
            }

            VALVARIACrdDistlXmlStructure crdDistlStructure = new VALVARIACrdDistlXmlStructure();
            VALVARIAModes<VALVARIAMode> modes = new VALVARIAModes<VALVARIAMode>();
            // Each distillation mode maps to one VALVARIAMode, with towers and crudes built
            // inline. Mode References are not copied on this path.
            foreach (var mode in distillations)
            {
                VALVARIAMode itemMode = new VALVARIAMode();
                itemMode.Description = mode.Description;
                itemMode.Name = mode.Name;
                itemMode.Source = mode.Source;

                itemMode.Updated = mode.Updated;

                // A tower is created only when the PSC mode has one. Its utility list is attached
                // only if non-empty.
                if (mode.Atmospheric != null)
                {
                    if (itemMode.Atmospheric == null)
                    {
                        itemMode.Atmospheric = new VALVARIATower();
                    }

                    itemMode.Atmospheric.Name = mode.Atmospheric.Name;
                    itemMode.Atmospheric.Description = mode.Atmospheric.Description;
                    itemMode.Atmospheric.ModeValue = mode.Atmospheric.ModeValue;
                    if (mode.Atmospheric.Utilities != null)
                    {
                        VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                        foreach (var utility in mode.Atmospheric.Utilities)
                        {
                            VALVARIAProperty prop = new VALVARIAProperty();
                            prop.Description = utility.Description;
                            prop.Name = utility.Name;
                            prop.StringValue = utility.StringValue;
                            prop.Value = utility.Value;
                            properties.Add(prop);
                        }

                        // An empty utilities list leaves the tower's Utilities null instead of an
                        // empty collection.
                        if (properties.Count > 0)
                        {
                            itemMode.Atmospheric.Utilities = properties;
                        }
                    }
                }

                if (mode.Vacuum != null)
                {
                    if (itemMode.Vacuum == null)
                    {
                        itemMode.Vacuum = new VALVARIATower();
                    }

                    itemMode.Vacuum.Name = mode.Vacuum.Name;
                    itemMode.Vacuum.Description = mode.Vacuum.Description;
                    itemMode.Vacuum.ModeValue = mode.Vacuum.ModeValue;
                    if (mode.Vacuum.Utilities != null)
                    {
                        VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                        foreach (var utility in mode.Vacuum.Utilities)
                        {
                            VALVARIAProperty prop = new VALVARIAProperty();
                            prop.Description = utility.Description;
                            prop.Name = utility.Name;
                            prop.StringValue = utility.StringValue;
                            prop.Value = utility.Value;
                            properties.Add(prop);
                        }

                        if (properties.Count > 0)
                        {
                            itemMode.Vacuum.Utilities = properties;
                        }
                    }
                }

                if (mode.Crudes != null)
                {
                    VALVARIACrudes<VALVARIACrude> crudes = new VALVARIACrudes<VALVARIACrude>();
                    foreach (var crude in mode.Crudes)
                    {
                        VALVARIACrude newCrude = new VALVARIACrude();
                        newCrude.Name = crude.Name;
                        newCrude.Description = crude.Description;

                        // Any BasisType other than Volume or Mass becomes "Unknown".
                        if (crude.Basis == PSCAssayContract.BasisType.Volume)
                        {
                            newCrude.Basis = "Volume";
                        }
                        else if (crude.Basis == PSCAssayContract.BasisType.Mass)
                        {
                            newCrude.Basis = "Mass";
                        }
                        else
                        {
                            newCrude.Basis = "Unknown";
                        }

                        if (crude.Cost != null)
                        {
                            newCrude.Cost = new DataValue();
                            newCrude.Cost.Value = crude.Cost.Value;
                            newCrude.Cost.Fix = crude.Cost.Fix;
                            newCrude.Cost.Min = crude.Cost.Min;
                            newCrude.Cost.Max = crude.Cost.Max;
                            newCrude.Cost.IPrice = crude.Cost.IPrice;
                        }

                        newCrude.Group = crude.Group;
                        newCrude.Liquid = crude.Liquid;

                        if (crude.Cuts != null)
                        {
                            VALVARIACuts<VALVARIACut> cuts = new VALVARIACuts<VALVARIACut>();
                            foreach (var cut in crude.Cuts)
                            {
                                VALVARIACut newCut = new VALVARIACut();
                                newCut.Description = cut.Description;
                                newCut.Name = cut.Name;
                                if (cut.Composition != null)
                                {
                                    VALVARIAComponents<VALVARIAComponentMapPIMS> comps = new VALVARIAComponents<VALVARIAComponentMapPIMS>();
                                    foreach (var comp in cut.Composition)
                                    {
                                        VALVARIAComponentMapPIMS newComp = new VALVARIAComponentMapPIMS();
                                        newComp.Name = comp.Name;
                                        newComp.Description = comp.Description;
                                        if (comp.Properties != null)
                                        {
                                            VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                                            foreach (var property in comp.Properties)
                                            {
                                                VALVARIAProperty prop = new VALVARIAProperty();
                                                prop.Description = property.Description;
                                                prop.Name = property.Name;
                                                prop.StringValue = property.StringValue;
                                                prop.Value = property.Value;
                                                properties.Add(prop);
                                            }

                                            if (properties.Count > 0)
                                            {
                                                newComp.Properties = properties;
                                            }
                                        }

                                        comps.Add(newComp);
                                    }
                                    
                                    if (comps.Count > 0)
                                    {
                                        newCut.Composition = comps;
                                    }
                                }

                                if (cut.Properties != null)
                                {
                                    VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                                    foreach (var property in cut.Properties)
                                    {
                                        VALVARIAProperty prop = new VALVARIAProperty();
                                        prop.Description = property.Description;
                                        prop.Name = property.Name;
                                        prop.StringValue = property.StringValue;
                                        prop.Value = property.Value;
                                        properties.Add(prop);
                                    }

                                    if (properties.Count > 0)
                                    {
                                        newCut.Properties = properties;
                                    }
                                }

                                cuts.Add(newCut);
                            }

                            if (cuts.Count > 0)
                            {
                                newCrude.Cuts = cuts;
                            }
                        }

                        if (crude.Properties != null)
                        {
                            VALVARIAProperties<VALVARIAProperty> properties = new VALVARIAProperties<VALVARIAProperty>();
                            foreach (var property in crude.Properties)
                            {
                                VALVARIAProperty prop = new VALVARIAProperty();
                                prop.Description = property.Description;
                                prop.Name = property.Name;
                                prop.StringValue = property.StringValue;
                                prop.Value = property.Value;
                                properties.Add(prop);
                            }

                            if (properties.Count > 0)
                            {
                                newCrude.Properties = properties;
                            }
                        }

                        crudes.Add(newCrude);
                    }

                    // A mode whose PSC crude list is empty keeps Crudes null, but the mode itself
                    // is still added below, unlike the reverse conversion.
                    if (crudes.Count > 0)
                    {
                        itemMode.Crudes = crudes;
                    }
                }

                modes.Add(itemMode);
            }

            // Modes is always set, even when empty.
            crdDistlStructure.Modes = modes;
            return crdDistlStructure;
        }

        /// <summary>
        /// Get Pims Structure distillation from distillation
        /// </summary>
        /// <param name="crdDistlStructure">VALVARIA crude distillation</param>
        /// <returns>PIMS Structure distillation object</returns>
        public static PSCAssayContract.DistillationUnits GetPscDistillationsFromValvariaCrdDistlStructure(VALVARIACrdDistlXmlStructure crdDistlStructure)
        {
            // Null gives null; crdDistlStructure.Modes itself is enumerated without a check.
            if (crdDistlStructure == null)
            {
                return null;
            }

            PSCAssayContract.DistillationUnits distUnits = new PSCAssayContract.DistillationUnits();
            // Each mode maps to a PSC Mode. Towers get null text fields turned into empty strings
            // and lose utilities that have a null Name.
            foreach (var mode in crdDistlStructure.Modes)
            {
                PSCAssayContract.Mode itemMode = new PSCAssayContract.Mode();
                itemMode.Description = mode.Description;
                itemMode.Name = mode.Name;
                itemMode.Source = mode.Source;

                itemMode.Updated = mode.Updated;

                if (mode.Atmospheric != null)
                {
                    if (itemMode.Atmospheric == null)
                    {
                        itemMode.Atmospheric = new PSCAssayContract.Tower();
                    }

                    itemMode.Atmospheric.Name = mode.Atmospheric.Name;

                    // A null tower Description becomes an empty string on the PSC side.
                    if (mode.Atmospheric.Description != null)
                    {
                        itemMode.Atmospheric.Description = mode.Atmospheric.Description;
                    }
                    else
                    {
                        itemMode.Atmospheric.Description = string.Empty;
                    }

                    itemMode.Atmospheric.ModeValue = mode.Atmospheric.ModeValue;
                    itemMode.Atmospheric.ModeValue = mode.Atmospheric.ModeValue;
                    if (mode.Atmospheric.Utilities != null)
                    {
                        List<PSCAssayContract.Property> properties = new List<PSCAssayContract.Property>();
                        foreach (var utility in mode.Atmospheric.Utilities)
                        {
                            // A utility without a Name is dropped, so the PSC list can be shorter
                            // than the VALVARIA one. Example: three utilities, one unnamed, give
                            // two PSC properties.
                            if (utility.Name == null)
                            {
                                continue;
                            }

                            PSCAssayContract.Property prop = new PSCAssayContract.Property();
                            prop.Name = utility.Name;
                            
                            // Description and StringValue nulls are normalized to empty strings
                            // for utilities only; crude, cut and component properties below keep
                            // their nulls.
                            if (utility.Description == null)
                            {
                                prop.Description = string.Empty;
                            }
                            else
                            {
                                prop.Description = utility.Description;
                            }

                            if (utility.StringValue == null)
                            {
                                prop.StringValue = string.Empty;
                            }
                            else
                            {
                                prop.StringValue = utility.StringValue;
                            }

                            prop.Value = utility.Value;
                            properties.Add(prop);
                        }

                        itemMode.Atmospheric.Utilities = properties;
                    }
                }

                if (mode.Vacuum != null)
                {
                    if (itemMode.Vacuum == null)
                    {
                        itemMode.Vacuum = new PSCAssayContract.Tower();
                    }

                    itemMode.Vacuum.Name = mode.Vacuum.Name;

                    if (mode.Vacuum.Description != null)
                    {
                        itemMode.Vacuum.Description = mode.Vacuum.Description;
                    }
                    else
                    {
                        itemMode.Vacuum.Description = string.Empty;
                    }

                    itemMode.Vacuum.ModeValue = mode.Vacuum.ModeValue;
                    if (mode.Vacuum.Utilities != null)
                    {
                        List<PSCAssayContract.Property> properties = new List<PSCAssayContract.Property>();
                        foreach (var utility in mode.Vacuum.Utilities)
                        {
                            if (utility.Name == null)
                            {
                                continue;
                            }

                            PSCAssayContract.Property prop = new PSCAssayContract.Property();
                            prop.Name = utility.Name;

                            if (utility.Description == null)
                            {
                                prop.Description = string.Empty;
                            }
                            else
                            {
                                prop.Description = utility.Description;
                            }

                            if (utility.StringValue == null)
                            {
                                prop.StringValue = string.Empty;
                            }
                            else
                            {
                                prop.StringValue = utility.StringValue;
                            }

                            prop.Value = utility.Value;
                            properties.Add(prop);
                        }

                        itemMode.Vacuum.Utilities = properties;
                    }
                }

                // As in the assay conversion, a mode with no crudes is not added, so any tower
                // data built above for it is discarded.
                if (mode.Crudes == null || mode.Crudes.Count == 0)
                {
                    continue;
                }

                List<PSCAssayContract.Crude> crudes = new List<PSCAssayContract.Crude>();
                foreach (var crude in mode.Crudes)
                {
                    PSCAssayContract.Crude newCrude = new PSCAssayContract.Crude();
                    newCrude.Description = crude.Description;
                    newCrude.Name = crude.Name;

                    // A null Basis keeps the PSC default; other text uses the exact
                    // Volume/Mass/Unknown mapping.
                    if (crude.Basis != null)
                    {
                        if (crude.Basis.Equals("Volume"))
                        {
                            newCrude.Basis = PSCAssayContract.BasisType.Volume;
                        }
                        else if (crude.Basis.Equals("Mass"))
                        {
                            newCrude.Basis = PSCAssayContract.BasisType.Mass;
                        }
                        else
                        {
                            newCrude.Basis = PSCAssayContract.BasisType.Unknown;
                        }
                    }

                    if (crude.Cost != null)
                    {
                        newCrude.Cost = new PSCAssayContract.DataValue();
                        newCrude.Cost.Fix = crude.Cost.Fix;
                        newCrude.Cost.IPrice = crude.Cost.IPrice;
                        newCrude.Cost.Min = crude.Cost.Min;
                        newCrude.Cost.Max = crude.Cost.Max;
                        newCrude.Cost.Value = crude.Cost.Value;
                    }

                    newCrude.Group = crude.Group;
                    newCrude.Liquid = crude.Liquid;
                    // Crude, cut and component properties are copied without References and
                    // without null normalization.
                    if (crude.Properties != null)
                    {
                        List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                        foreach (var property in crude.Properties)
                        {
                            PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                            pscProperty.Description = property.Description;
                            pscProperty.Name = property.Name;
                            pscProperty.StringValue = property.StringValue;
                            pscProperty.Value = property.Value;
                            pscProperties.Add(pscProperty);
                        }

                        newCrude.Properties = pscProperties;
                    }

                    if (crude.Cuts != null)
                    {
                        List<PSCAssayContract.Cut> pscCuts = new List<PSCAssayContract.Cut>();
                        foreach (var cut in crude.Cuts)
                        {
                            PSCAssayContract.Cut pscCut = new PSCAssayContract.Cut();
                            pscCut.Description = cut.Description;
                            pscCut.Name = cut.Name;
                            if (cut.Properties != null)
                            {
                                List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                foreach (var property in cut.Properties)
                                {
                                    PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                    pscProperty.Description = property.Description;
                                    pscProperty.Name = property.Name;
                                    pscProperty.StringValue = property.StringValue;
                                    pscProperty.Value = property.Value;

                                    pscProperties.Add(pscProperty);
                                }

                                pscCut.Properties = pscProperties;
                            }

                            if (cut.Composition != null)
                            {
                                List<PSCAssayContract.Component> pscComponents = new List<PSCAssayContract.Component>();
                                foreach (var component in cut.Composition)
                                {
                                    PSCAssayContract.Component pscComponent = new PSCAssayContract.Component();
                                    pscComponent.Description = component.Description;
                                    pscComponent.Name = component.Name;
                                    if (component.Properties != null)
                                    {
                                        List<PSCAssayContract.Property> pscProperties = new List<PSCAssayContract.Property>();
                                        foreach (var property in component.Properties)
                                        {
                                            PSCAssayContract.Property pscProperty = new PSCAssayContract.Property();
                                            pscProperty.Description = property.Description;
                                            pscProperty.Name = property.Name;
                                            pscProperty.StringValue = property.StringValue;
                                            pscProperty.Value = property.Value;

                                            pscProperties.Add(pscProperty);
                                        }

                                        pscComponent.Properties = pscProperties;
                                    }

                                    pscComponents.Add(pscComponent);
                                }

                                pscCut.Composition = pscComponents;
                            }

                            pscCuts.Add(pscCut);
                        }

                        newCrude.Cuts = pscCuts;
                    }

                    crudes.Add(newCrude);
                }

                // Crudes is assigned before the mode is added, so every mode in the result has a
                // non-empty crude list.
                itemMode.Crudes = crudes;

                distUnits.Add(itemMode);
            }

            return distUnits;
        }

        /// <summary>
        /// Transform pims double value, convert the pims empty value 1e+30 to NaN
        /// </summary>
        /// <param name="pimsDoubleValue">Get valvaria double value</param>
        /// <returns>The double value convert from pims value</returns>
        private static double GetValvariaDoubleValue(double pimsDoubleValue)
        {
            // Exact equality against VALVARIAPreDefineValue.PimsEmptyValue; any other value,
            // including NaN, is returned unchanged.
            if (pimsDoubleValue == VALVARIAPreDefineValue.PimsEmptyValue)
            {
                return double.NaN;
            }

            return pimsDoubleValue;
        }
        #endregion

        #region Pims Assay API Support

        /// <summary>
        /// This method is to transact the assay manager case data into PIMS cut and crude and set it to bulk assay
        /// </summary>
        /// <param name="assayTableInfo">The Pims data for VALVARIA use</param>
        /// <param name="valvariaCase">The assay manager case</param>
        /// <param name="valvariaUnitTable">Valvaria Unit Table</param>
        /// <param name="assayTable">Valvaria Assay Table</param>
        /// <param name="compList">Valvaria component list</param>
        public static void SetAssayGCTable(
            VALVARIAPropertiesForCutsTableInfo assayTableInfo,
            IValvariaCase valvariaCase,
            IValvariaUnitTable valvariaUnitTable,
            IValvariaPropertiesForCutsTable assayTable,
            IValvariaComponentList compList)
        {
            // Missing cut or property lists leave the table untouched; an empty list simply adds
            // nothing.
            if (assayTableInfo == null || assayTableInfo.CutInfos == null || assayTableInfo.PropertyInfos == null)
            {
                return;
            }

            // Cuts and property instances must be created first. SetPropertyValueToAssayTable
            // reads the ValvariaCutDesc and ValvariaPropIns stored by these two passes, and it skips any
            // pair that has none.
            foreach (var cutInfo in assayTableInfo.CutInfos)
            {
                AddCutDescriptionToAssayTable(valvariaUnitTable, cutInfo, assayTable);
            }

            foreach (var propInfo in assayTableInfo.PropertyInfos)
            {
                AddPropertyInstanceToAssayGCTable(propInfo, valvariaCase, valvariaUnitTable, assayTable, compList);
            }

            foreach (var cutInfo in assayTableInfo.CutInfos)
            {
                foreach (var propInfo in assayTableInfo.PropertyInfos)
                {
                    // The indexer gives a nullable value per cut/property pair. A missing value or
                    // NaN skips the cell, so that cell is never created in the table.
                    double? propValue = assayTableInfo[cutInfo, propInfo];
                    if (propValue.HasValue && !double.IsNaN(propValue.Value))
                    {
                        SetPropertyValueToAssayTable(assayTable, cutInfo, propInfo, propValue.Value, valvariaUnitTable);
                    }
                }
            }
        }

        /// <summary>
        /// This method is to add cut description to assay table
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="cutInfo">Valvaria cut info</param>
        /// <param name="assayTable">Valvaria assay tabel</param>
        private static void AddCutDescriptionToAssayTable(IValvariaUnitTable valvariaUnitTable, VALVARIACutDescInfo cutInfo, IValvariaPropertiesForCutsTable assayTable)
        {
            // A null entry in CutInfos is skipped, and its ValvariaCutDesc stays unset, so the
            // value pass skips it too.
            if (cutInfo == null)
            {
                return;
            }

            string cutName = cutInfo.CutName;
            // The cut is created on the table before its settings are applied, so it exists in
            // assayTable.Cuts even if a later step throws.
            IValvariaCutDescription cutDesc = assayTable.Cuts.CreateCut();
            cutDesc.Name = cutName;

            // Hypo cuts are defined by a temperature range. Otherwise a non-empty ComponentName
            // ties the cut to a component, and a cut with neither has only its name.
            if (cutInfo.IsHypo)
            {
                double lowerTemperature = cutInfo.LowerTemperature;
                double upperTemperature = cutInfo.UpperTemperature;
                string unit = cutInfo.Unit;

                // The unit is looked up by name in the "Temperature" dimension, and both bounds
                // below are interpreted in this single unit.
                IValvariaUnitValue lowTempUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, "Temperature", unit);

                cutDesc.LowerTemperature.SetValueInUnits(lowerTemperature, lowTempUnitValue);
                cutDesc.UpperTemperature.SetValueInUnits(upperTemperature, lowTempUnitValue);
             }
            else if (!string.IsNullOrEmpty(cutInfo.ComponentName))
            {
                cutDesc.ComponentName = cutInfo.ComponentName;
            }

            // The created cut is stored back on cutInfo; SetPropertyValueToAssayTable later reads
            // it from there to locate the table column or row.
            cutInfo.ValvariaCutDesc = cutDesc;
        }

        /// <summary>
        /// This method is to add property instance to assay gc table
        /// </summary>
        /// <param name="propInfo">Valvaria property</param>
        /// <param name="valvariaCase">Valvaria case</param>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="assayTable">Valvaria assay table</param>
        /// <param name="compList">Valvaria component list</param>
        private static void AddPropertyInstanceToAssayGCTable(VALVARIAPropInsInfo propInfo, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, IValvariaPropertiesForCutsTable assayTable, IValvariaComponentList compList)
        {
            // A null entry is skipped and its ValvariaPropIns stays unset, so no values are
            // written for it.
            if (propInfo == null)
            {
                return;
            }

            // Find valvaria component
            IValvariaComponent comp = VALVARIAComponentmapUtility.FindComponentByLabel(compList, propInfo.ParameterValue);
            // The component is found from ParameterValue used as a label. If none matches, no
            // property instance is added and the property's values are skipped later.
            if (comp == null)
            {
                return;
            }

            // Added the GC Property Instance to assay
            string propName = propInfo.PropertyName;
            // The instance is first built on the case, where units, method and parameter are
            // resolved, and then copied into a second instance created on the assay table.
            IValvariaPropertyInstance propIns = VALVARIAPimsHostWrapperUtility.GetGCPropertyInstance(valvariaCase, valvariaUnitTable, propInfo, comp);
            // This instance lives in the assay table. If the case-level build returned null,
            // CopyPropertyInstance does nothing, so this instance keeps its defaults but is still
            // stored and used.
            IValvariaPropertyInstance insInAssay = assayTable.Properties.CreatePropertyInstance(propName);
            CopyPropertyInstance(valvariaUnitTable, propIns, insInAssay);

            // Stored for SetPropertyValueToAssayTable, which checks that this exact instance is
            // still in the table before writing values.
            propInfo.ValvariaPropIns = insInAssay;
        }

        /// <summary>
        /// This method is to get GC property instance by given assay info
        /// </summary>
        /// <param name="valvariaCase">Valvaria case</param>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="propInsInfo">Valvaria property instance</param>
        /// <param name="comp">Property instance component</param>
        /// <returns>Property instance which keep the properety information</returns>
        public static IValvariaPropertyInstance GetGCPropertyInstance(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropInsInfo propInsInfo, IValvariaComponent comp)
        {
            // Null info or a failed CreatePropertyInstance gives null. Unit failures also give
            // null, although the PIMS tag may already have been written to the property by then.
            IValvariaPropertyInstance propIns = null;
            if (propInsInfo == null)
            {
                return propIns;
            }

            // The case creates the instance from the property name alone; every other setting
            // comes from propInsInfo in the steps below.
            propIns = valvariaCase.CreatePropertyInstance(propInsInfo.PropertyName);
            if (propIns == null)
            {
                return propIns;
            }

            // The tag is written to ins.Property, the property definition behind the instance, not
            // to the instance itself.
            SetPropertyInstancePropertyPIMSTag(propInsInfo, propIns);
            // Units must be resolved before the parameter is set, because the Double branch of
            // SetGCPropertyInstanceParameter reads ins.ParameterUnitValue.
            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, propIns, propInsInfo))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, propIns, propInsInfo))
            {
                return null;
            }

            SetPropertyInstanceMethod(propIns, propInsInfo);
            // The component is passed on because a StringLabel parameter takes the component's
            // Name rather than the raw ParameterValue text.
            SetGCPropertyInstanceParameter(propIns, propInsInfo, comp);
            return propIns;
        }

        /// <summary>
        /// This method is to set property instance property PIMS tag
        /// </summary>
        /// <param name="propInsInfo">Property info</param>
        /// <param name="ins">Property instance</param>
        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropInsInfo propInsInfo, IValvariaPropertyInstance ins)
        {
            // An empty tag leaves the property's existing tag unchanged.
            if (!string.IsNullOrEmpty(propInsInfo.PimsTag))
            {
                ins.Property.PIMSTag = propInsInfo.PimsTag;
            }
        }

        /// <summary>
        /// This method is to set property instance unit value
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="ins">Property instance</param>
        /// <param name="propInsInfo">Valvaria property info</param>
        /// <returns>Set property instance unit value sucess flag</returns>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            // Returns false only when the instance has a dimension other than "Unitless" and no
            // unit name was supplied; the instance is then rejected by GetGCPropertyInstance.
            if (ins.UnitDimension != null)
            {
                string dimensionName = ins.UnitDimensionName;
                // Exact, case-sensitive match on the dimension name; a unitless property needs no
                // unit value.
                if (string.Equals(dimensionName, "Unitless"))
                {
                    return true;
                }

                string unitValueString = propInsInfo.PropertyUnit;
                if (string.IsNullOrEmpty(unitValueString))
                {
                    return false;
                }

                // The unit value is looked up by dimension and unit name in the given unit table.
                ins.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, dimensionName, unitValueString);
            }

            return true;
        }

        /// <summary>
        /// This method is to set property instance parameter unit value
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="ins">Property instance</param>
        /// <param name="propInsInfo">Valvaria property info</param>
        /// <returns>Flag, if set parameter unit value is succesfully</returns>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            // Only properties that take a parameter, and whose parameter has a named dimension,
            // need a parameter unit. All other cases return true without changes.
            if (ins.Property.ParameterType != ValvariaValueType.None)
            {
                if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                {
                    string dimensionName = ins.Property.ParameterUnitDimensionName;
                    if (string.Equals(dimensionName, "Unitless"))
                    {
                        return true;
                    }

                    string unitValueString = propInsInfo.ParameterUnit;
                    // A dimensioned parameter without a supplied unit name makes
                    // GetGCPropertyInstance return null.
                    if (string.IsNullOrEmpty(unitValueString))
                    {
                        return false;
                    }

                    ins.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, dimensionName, unitValueString);
                }
            }

            return true;
        }

        /// <summary>
        /// This method is to set property instance method
        /// </summary>
        /// <param name="ins">Property instance</param>
        /// <param name="propInsInfo">Valvaria property info</param>
        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            // An empty method name keeps whatever method the new instance started with.
            if (!string.IsNullOrEmpty(propInsInfo.Method))
            {
                ins.Method = propInsInfo.Method;
            }
        }

        /// <summary>
        /// This method is to set GC property instance parameter
        /// </summary>
        /// <param name="ins">Property instance</param>
        /// <param name="propInsInfo">Valvaria property info</param>
        /// <param name="component">Valvaria component</param>
        private static void SetGCPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo, IValvariaComponent component)
        {
            // Parsing follows the property's declared parameter type. When parsing fails, the
            // parameter and its State are left as they were, so the parameter is not marked
            // RawValid.
            ValvariaValueType parameterType = ins.Property.ParameterType;
            switch (parameterType)
            {
                case ValvariaValueType.Integer:
                    int intValue;
                    // ParameterValue is parsed as an integer; text such as "3.0" fails and leaves
                    // the parameter unset.
                    if (int.TryParse(propInsInfo.ParameterValue, out intValue))
                    {
                        ins.Parameter.IntegerValue = intValue;
                        ins.Parameter.State = ValvariaValueState.RawValid;
                    }

                    break;

                case ValvariaValueType.Double:
                    double doubleValue = double.NaN;
                    // Parsed with the current culture, unlike the invariant parsing used for ReCut
                    // files.
                    if (double.TryParse(propInsInfo.ParameterValue, out doubleValue))
                    {
                        // The value is taken to be in the parameter unit when one was resolved,
                        // otherwise in SI. Example: 100 with a resolved temperature unit is
                        // converted from that unit; with no unit it is stored as 100 SI.
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(doubleValue, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = doubleValue;
                        }

                        ins.Parameter.State = ValvariaValueState.RawValid;
                    }

                    break;

                // No parsing is done here: the label is the matched component's Name, which is why
                // AddPropertyInstanceToAssayGCTable requires a component.
                case ValvariaValueType.StringLabel:
                    ins.Parameter.StringValue = component.Name;
                    ins.Parameter.State = ValvariaValueState.RawValid;
                    break;

                case ValvariaValueType.Boolean:
                    bool boolValue = false;
                    if (bool.TryParse(propInsInfo.ParameterValue, out boolValue))
                    {
                        ins.Parameter.BooleanValue = boolValue;
                        ins.Parameter.State = ValvariaValueState.RawValid;
                    }

                    break;

                case ValvariaValueType.DateTime:
                    // The DateTime.Now start value is always replaced, because TryParse writes its
                    // out value whether or not it succeeds; the State is only set on success.
                    DateTime dateTimeValue = DateTime.Now;
                    if (DateTime.TryParse(propInsInfo.ParameterValue, out dateTimeValue))
                    {
                        ins.Parameter.DateTimeValue = dateTimeValue;
                        ins.Parameter.State = ValvariaValueState.RawValid;
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// This method is to copy property instance, from source to destination
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // Either side missing makes the whole copy a no-op.
            if (insSource == null || insDestination == null)
            {
                return;
            }

            // Units are copied before the parameter because CopyPropertyInstanceParameter converts
            // the value using the destination's ParameterUnitValue.
            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceMethod(insSource, insDestination);
            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        /// <summary>
        /// This method is to copy property instance property PIMS tag
        /// </summary>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        private static void CopyPropertyInstancePropertyPIMSTag(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // Overwrites the destination tag unconditionally, even with a null or empty source
            // tag.
            insDestination.Property.PIMSTag = insSource.Property.PIMSTag;
        }

        /// <summary>
        /// This method is to copy property instance unit value
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        private static void CopyPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // The destination's unit is looked up again by dimension name and unit name in the
            // given unit table, rather than reusing the source's unit object.
            if (insSource.UnitDimension != null)
            {
                string dimensionName = insSource.UnitDimensionName;
                string unitValueString = insSource.UnitValue.Name;
                insDestination.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, dimensionName, unitValueString);
            }
        }

        /// <summary>
        /// This method is to copy property instance parameter unit value
        /// </summary>
        /// <param name="valvariaUnitTable">Valvaria unit table</param>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        private static void CopyPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // As in SetPropertyInstanceParameterUnitValue, only a typed parameter with a named
            // dimension carries a parameter unit. Here the source must have ParameterUnitValue
            // set, since its Name is read.
            if (insSource.Property.ParameterType != ValvariaValueType.None)
            {
                if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                {
                    string dimensionName = insSource.Property.ParameterUnitDimensionName;
                    string unitValueString = insSource.ParameterUnitValue.Name;
                    insDestination.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, dimensionName, unitValueString);
                }
            }
        }

        /// <summary>
        /// This method is to copy property instance method
        /// </summary>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        private static void CopyPropertyInstanceMethod(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // An empty source method keeps the destination's method.
            if (!string.IsNullOrEmpty(insSource.Method))
            {
                insDestination.Method = insSource.Method;
            }
        }

        /// <summary>
        /// This method is to copy property instance parameter
        /// </summary>
        /// <param name="insSource">Source property instance</param>
        /// <param name="insDestination">Destination property instance</param>
        private static void CopyPropertyInstanceParameter(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // Copies the parameter value for the source's parameter type and marks the destination
            // RawValid in every handled case, whatever state the source parameter was in.
            ValvariaValueType parameterType = insSource.Property.ParameterType;
            switch (parameterType)
            {
                case ValvariaValueType.Integer:
                    int intValue = insSource.Parameter.IntegerValue;
                    insDestination.Parameter.IntegerValue = intValue;
                    insDestination.Parameter.State = ValvariaValueState.RawValid;
                    break;

                case ValvariaValueType.Double:
                    double doubleValue = double.NaN;
                    // The value is read in the source's parameter unit when its dimension is
                    // named, otherwise in SI.
                    if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                    {
                        doubleValue = insSource.Parameter.GetValueInUnits(insSource.ParameterUnitValue);
                    }
                    else
                    {
                        doubleValue = insSource.Parameter.ValueSI;
                    }

                    // It is written back in the destination's parameter unit. Because that unit
                    // was looked up by the same name, the number is unchanged. Example: 50 in the
                    // source unit is stored as 50 in the same-named destination unit.
                    if (insDestination.Property.ParameterUnitDimensionName != null && insDestination.ParameterUnitValue != null)
                    {
                        insDestination.Parameter.SetValueInUnits(doubleValue, insDestination.ParameterUnitValue);
                    }
                    else
                    {
                        insDestination.Parameter.ValueSI = doubleValue;
                    }

                    insDestination.Parameter.State = ValvariaValueState.RawValid;
                    break;

                case ValvariaValueType.StringLabel:
                    insDestination.Parameter.StringValue = insSource.Parameter.StringValue;
                    insDestination.Parameter.State = ValvariaValueState.RawValid;
                    break;

                case ValvariaValueType.Boolean:
                    bool boolValue = insSource.Parameter.BooleanValue;
                    insDestination.Parameter.BooleanValue = boolValue;
                    insDestination.Parameter.State = ValvariaValueState.RawValid;
                    break;

                case ValvariaValueType.DateTime:
                    DateTime dateTimeValue = insSource.Parameter.DateTimeValue;
                    insDestination.Parameter.DateTimeValue = dateTimeValue;
                    insDestination.Parameter.State = ValvariaValueState.RawValid;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// This method is to set property value to assay table
        /// </summary>
        /// <param name="table">The assay table</param>
        /// <param name="cutInfo">The cut information</param>
        /// <param name="propInfo">The property information</param>
        /// <param name="value">The property value</param>
        /// <param name="unitTable">VALVARIA unit table</param>
        private static void SetPropertyValueToAssayTable(IValvariaPropertiesForCutsTable table, VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo, double value, IValvariaUnitTable unitTable)
        {
            // A null table, a null info object, or info whose cut or property instance was never
            // created makes the write a no-op.
            if (table == null)
            {
                return;
            }

            if (cutInfo == null || propInfo == null)
            {
                return;
            }

            IValvariaCutDescription cut = cutInfo.ValvariaCutDesc;
            IValvariaPropertyInstance prop = propInfo.ValvariaPropIns;

            if (cut == null || prop == null)
            {
                return;
            }

            // Both the cut and the property instance must still belong to this table; a cut or
            // property created on another table or removed since is ignored.
            if (table.Cuts.Cuts.Contains(cut) && table.Properties.PropertyInstances.Contains(prop))
            {
                // Creates the value cell at the cut/property intersection; the number is then
                // stored through it.
                IValvariaPropertyValue propValue = table.CreateAt(cut, prop);

                // With a unit dimension, the value is read as being in propInfo.PropertyUnit,
                // looked up by name in that dimension. Without one it is stored as SI.
                if (!string.IsNullOrEmpty(prop.Property.UnitDimensionName))
                {
                    IValvariaUnitValue unitValue = unitTable.FindDimension(prop.Property.UnitDimensionName).FindValue(propInfo.PropertyUnit);
                    propValue.SetValueInUnits(value, unitValue);
                }
                else
                {
                    propValue.ValueSI = value;
                }
            }
        }

        /// <summary>
        /// Get valvaria assay status
        /// </summary>
        /// <param name="assay">The Assay object</param>
        /// <returns>A string which indicate the valvaria assay status</returns>
        public static string GetAssayStatus(IValvariaAssay assay)
        {
            // Only the listed statuses produce text; any other status returns an empty string.
            string statusString = string.Empty;
            switch (assay.Description.Status)
            {
                case ValvariaAssayStatus.Ready:
                    // For a ready assay, MolecularCharacterization takes precedence over
                    // AdjustBulk. Example: both true gives "Molecular Methods"; only AdjustBulk
                    // gives "Whole Crude Properties".
                    if (assay.MolecularCharacterization)
                    {
                        statusString = "Molecular Methods";
                    }
                    else if (assay.AdjustBulk)
                    {
                        statusString = "Whole Crude Properties";
                    }
                    else
                    {
                        statusString = "Cut Properties";
                    }

                    break;

                case ValvariaAssayStatus.CharacterizationFailure:
                    statusString = "Characterization Failed";
                    break;

                case ValvariaAssayStatus.RechacterizationRecommended:
                    statusString = "Recharacterization recommended";
                    break;

                case ValvariaAssayStatus.NotCharacterized:
                    statusString = "Input Only";
                    break;

                case ValvariaAssayStatus.InputChange:
                    statusString = "Input Changed";
                    break;

                case ValvariaAssayStatus.FluidPackage:
                    statusString = "Invalid FluidPackage";
                    break;
            }

            return statusString;
        }

        /// <summary>
        /// This method is to get valvaria property instance by given information
        /// </summary>
        /// <param name="ins">The property instance object</param>
        /// <returns>VALVARIAPropertyInstance object</returns>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            // Delegates the whole conversion to ReCutUtilities.GetPropertyInstanceInformation.
            return ReCut.Utilities.ReCutUtilities.GetPropertyInstanceInformation(ins);
        }

        /// <summary>
        /// Get crude properties
        /// </summary>
        /// <param name="valvariaCrude">Given specific VALVARIA crude </param>
        /// <param name="bulkPropertyName">Property name</param>
        /// <returns>A list of VALVARIA properties</returns>
        public static List<VALVARIAProperty> GetCrudeProperties(VALVARIACrude valvariaCrude, string bulkPropertyName)
        {
            // A null crude or null property list returns null, while no match returns an empty
            // list, so callers must handle both.
            List<VALVARIAProperty> findProperties = new List<VALVARIAProperty>();
            if (valvariaCrude == null || valvariaCrude.Properties == null)
            {
                return null;
            }

            foreach (var property in valvariaCrude.Properties)
            {
                // Matches names case-insensitively under the current culture and keeps every match
                // in order. Example: "API" and "api" both match "Api".
                if (string.Equals(property.Name, bulkPropertyName, StringComparison.CurrentCultureIgnoreCase))
                {
                    findProperties.Add(property);
                }
            }

            return findProperties;
        }

        /// <summary>
        /// Get crude properties
        /// </summary>
        /// <param name="crude">Givent specific Pims crude</param>
        /// <param name="bulkPropertyName">Property name</param>
        /// <returns>A list of assay manager style properties</returns>
        public static List<PSCAssayContract.Property> GetCrudeProperties(PSCAssayContract.Crude crude, string bulkPropertyName)
        {
            // Same matching rules as the VALVARIA overload, applied to PSC properties.
            List<PSCAssayContract.Property> findProperties = new List<PSCAssayContract.Property>();
            if (crude == null || crude.Properties == null)
            {
                return null;
            }

            foreach (var property in crude.Properties)
            {
                if (string.Equals(property.Name, bulkPropertyName, StringComparison.CurrentCultureIgnoreCase))
                {
                    findProperties.Add(property);
                }
            }

            return findProperties;
        }

        /// <summary>
        /// Get the first available string value
        /// </summary>
        /// <param name="valvariaProperties">Given a couple of VALVARIA properties</param>
        /// <returns>The first available string value</returns>
        public static string GetFirstAvailableStringValue(List<VALVARIAProperty> valvariaProperties)
        {
            // Null input or a list with no non-empty StringValue gives string.Empty, never null.
            if (valvariaProperties == null)
            {
                return string.Empty;
            }

            foreach (var property in valvariaProperties)
            {
                string stringValue = property.StringValue;
                // The first non-empty value wins, so list order decides which match is used when
                // several properties share a name.
                if (!string.IsNullOrEmpty(stringValue))
                {
                    return stringValue;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the first available string value
        /// </summary>
        /// <param name="properties">Given a couple of assay properties</param>
        /// <returns>The first available string value</returns>
        public static string GetFirstAvailableStringValue(List<PSCAssayContract.Property> properties)
        {
            // Same rule as the VALVARIA overload, for PSC properties.
            if (properties == null)
            {
                return string.Empty;
            }

            foreach (var property in properties)
            {
                string stringValue = property.StringValue;
                if (!string.IsNullOrEmpty(stringValue))
                {
                    return stringValue;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This method is to get the first property double value
        /// </summary>
        /// <param name="properties">Property list</param>
        /// <returns>The first available double value</returns>
        public static double GetFirstAvailableValue(List<VALVARIAProperty> properties)
        {
            // Returns NaN when the list is null or holds only NaN or PimsEmptyValue values.
            if (properties == null)
            {
                return double.NaN;
            }

            foreach (var property in properties)
            {
                double doubleValue = property.Value;
                // Both NaN and the PIMS empty marker count as missing. Example: values [NaN,
                // PimsEmptyValue, 3.2] give 3.2.
                if (!double.IsNaN(doubleValue) && doubleValue != VALVARIAPreDefineValue.PimsEmptyValue)
                {
                    return property.Value;
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// This method is to get the first property double value
        /// </summary>
        /// <param name="properties">Property list</param>
        /// <returns>The first available double value</returns>
        public static double GetFirstAvailableValue(List<PSCAssayContract.Property> properties)
        {
            // Same rule for PSC properties: skips NaN and PimsEmptyValue and returns NaN if
            // nothing remains.
            if (properties == null)
            {
                return double.NaN;
            }

            foreach (var property in properties)
            {
                double doubleValue = property.Value;
                if (!double.IsNaN(doubleValue) && doubleValue != VALVARIAPreDefineValue.PimsEmptyValue)
                {
                    return property.Value;
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// This method is to copy cut crudes setup information
        /// </summary>
        /// <param name="sourceSetupInfo">IValvariaCutCrudesSetUp destination</param>
        /// <param name="destSetupInfo">IValvariaCutCrudesSetUp Source</param>
        public static void CopyCutCrudesSetupInfo(IValvariaCutCrudesSetUp sourceSetupInfo, IValvariaCutCrudesSetUp destSetupInfo)
        {
            // Values flow from sourceSetupInfo into destSetupInfo. Scalar fields are overwritten,
            // and both lists are rebuilt from scratch.
            if (sourceSetupInfo == null || destSetupInfo == null)
            {
                return;
            }

            destSetupInfo.PIMSCrudeName = sourceSetupInfo.PIMSCrudeName;
            destSetupInfo.IsUsedInPIMSTable = sourceSetupInfo.IsUsedInPIMSTable;
            destSetupInfo.Action = sourceSetupInfo.Action;
            destSetupInfo.Source = sourceSetupInfo.Source;
            // A new list replaces whatever the destination had, so no earlier sources survive the
            // copy.
            destSetupInfo.Sources = new List<int>();
            if (sourceSetupInfo.Sources != null && sourceSetupInfo.Sources.Count > 0)
            {
                // Duplicates are dropped and first-seen order is kept. Example: source Sources [3,
                // 1, 3] gives [3, 1].
                sourceSetupInfo.Sources.ToList().ForEach(source =>
                {
                    if (!destSetupInfo.Sources.Contains(source))
                    {
                        destSetupInfo.Sources.Add(source);
                    }
                });
            }

            destSetupInfo.AssayStatus = sourceSetupInfo.AssayStatus;
            // Branch library names follow the same rule: new list, duplicates removed, order kept.
            destSetupInfo.BranchLibNames = new List<string>();
            if (sourceSetupInfo.BranchLibNames != null && sourceSetupInfo.BranchLibNames.Count > 0)
            {
                sourceSetupInfo.BranchLibNames.ToList().ForEach(branchLibName =>
                {
                    if (!destSetupInfo.BranchLibNames.Contains(branchLibName))
                    {
                        destSetupInfo.BranchLibNames.Add(branchLibName);
                    }
                });
            }

            destSetupInfo.SelectedBranchLibName = sourceSetupInfo.SelectedBranchLibName;
            // AssayName is rebuilt as a single-item list holding the PIMS crude name just copied,
            // discarding any previous names.
            destSetupInfo.AssayName = new List<string> { destSetupInfo.PIMSCrudeName };
        }

        /// <summary>
        /// This method is to copy cut crudes property information
        /// </summary>
        /// <param name="sourcePropInfo">IValvariaCutCrudesPropertyInfo destination</param>
        /// <param name="destPropInfo">IValvariaCutCrudesPropertyInfo source</param>
        public static void CopyCutCrudesPropInfo(IValvariaCutCrudesPropertyInfo sourcePropInfo, IValvariaCutCrudesPropertyInfo destPropInfo)
        {
            // Values flow from sourcePropInfo into destPropInfo; everything except
            // ExcelFormulaUseType is copied directly.
            if (sourcePropInfo == null || destPropInfo == null)
            {
                return;
            }

            destPropInfo.PIMSPropertyDesc = sourcePropInfo.PIMSPropertyDesc;
            destPropInfo.AssayManagerPropName = sourcePropInfo.AssayManagerPropName;
            destPropInfo.AssayManagerPropInstance = sourcePropInfo.AssayManagerPropInstance;
            destPropInfo.FirstCutData = sourcePropInfo.FirstCutData;
            destPropInfo.IsFormulaUsedInPIMS = sourcePropInfo.IsFormulaUsedInPIMS;
            destPropInfo.IsFormulaPreserved = sourcePropInfo.IsFormulaPreserved;
            // ExcelFormulaUseType is derived from IsFormulaUsedInPIMS alone: true gives Update,
            // false gives PreserveExcelFormula. The copied IsFormulaPreserved flag does not affect
            // the choice.
            if (destPropInfo.IsFormulaUsedInPIMS)
            {
                destPropInfo.ExcelFormulaUseType = VALVARIACutCrudesPropertyExcelFormulaUseType.Update;
            }
            else
            {
                destPropInfo.ExcelFormulaUseType = VALVARIACutCrudesPropertyExcelFormulaUseType.PreserveExcelFormula;
            }

            destPropInfo.IsFromPIMS = sourcePropInfo.IsFromPIMS;
        }

        /// <summary>
        /// This method is to copy cut crude buy information
        /// </summary>
        /// <param name="sourceBuyInfo">IValvariaCutCrudesBuyTable destination</param>
        /// <param name="destBuyInfo">IValvariaCutCrudesBuyTable source</param>
        public static void CopyCutCrudesBuyInfo(IValvariaCutCrudesBuyTable sourceBuyInfo, IValvariaCutCrudesBuyTable destBuyInfo)
        {
            // Values flow from sourceBuyInfo into destBuyInfo. BuySpecify entries are merged, not
            // replaced.
            if (sourceBuyInfo == null || destBuyInfo == null)
            {
                return;
            }

            destBuyInfo.BuyTableText = sourceBuyInfo.BuyTableText;
            // A missing destination dictionary is created so the merge below has a target.
            if (destBuyInfo.BuySpecify == null)
            {
                destBuyInfo.BuySpecify = new Dictionary<string, double>();
            }

            if (sourceBuyInfo.BuySpecify != null && sourceBuyInfo.BuySpecify.Count > 0)
            {
                foreach (var keyValuePair in sourceBuyInfo.BuySpecify)
                {
                    // Keys already in the destination keep their values. Example: dest {Min: 1},
                    // source {Min: 2, Max: 5} gives {Min: 1, Max: 5}.
                    if (!destBuyInfo.BuySpecify.ContainsKey(keyValuePair.Key))
                    {
                        destBuyInfo.BuySpecify.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }
            }

            destBuyInfo.IsFromPIMS = sourceBuyInfo.IsFromPIMS;
        }

        /// <summary>
        /// This method is to copy cut crude estimated crude distillation information
        /// </summary>
        /// <param name="sourceCrdDistInfo">IValvariaCutCrudesCrdDistTable destination</param>
        /// <param name="destCrdDistInfo">IValvariaCutCrudesCrdDistTable source</param>
        public static void CopyCutCrudesCrdDistInfo(IValvariaCutCrudesCrdDistTable sourceCrdDistInfo, IValvariaCutCrudesCrdDistTable destCrdDistInfo)
        {
            // Values flow from sourceCrdDistInfo into destCrdDistInfo, using the same merge rule
            // as CopyCutCrudesBuyInfo.
            if (sourceCrdDistInfo == null || destCrdDistInfo == null)
            {
                return;
            }

            destCrdDistInfo.CrdDistText = sourceCrdDistInfo.CrdDistText;
            if (destCrdDistInfo.CrdDistConfig == null)
            {
                destCrdDistInfo.CrdDistConfig = new Dictionary<string, double>();
            }

            if (sourceCrdDistInfo.CrdDistConfig != null && sourceCrdDistInfo.CrdDistConfig.Count > 0)
            {
                foreach (var keyValuePair in sourceCrdDistInfo.CrdDistConfig)
                {
                    // Existing destination keys win, so only mode names missing from the
                    // destination are added.
                    if (!destCrdDistInfo.CrdDistConfig.ContainsKey(keyValuePair.Key))
                    {
                        destCrdDistInfo.CrdDistConfig.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }
            }

            destCrdDistInfo.IsFromPIMS = sourceCrdDistInfo.IsFromPIMS;
        }

        /// <summary>
        /// This method is to parse the cut boiling point
        /// </summary>
        /// <param name="bpString">Boiling Point</param>
        /// <returns>Boiling point double value</returns>
        public static double ParseCutBp(string bpString)
        {
            // Returns NaN for null, empty or unrecognized text; otherwise a named marker from
            // VALVARIAPreDefineValue or the parsed number.
            double value = double.NaN;
            double parseValue = double.NaN;
            if (!string.IsNullOrEmpty(bpString))
            {
                // "IBP" and "FBP" match in any letter case through ToUpperInvariant, but "IVT",
                // "FVT" and "PC" must match exactly. Example: "ibp" gives IBP, while "ivt" falls
                // through and, not being a number, gives NaN.
                if (bpString.ToUpperInvariant() == "IBP" || bpString == "IVT")
                {
                    value = VALVARIAPreDefineValue.IBP;
                }
                else if (bpString.ToUpperInvariant() == "FBP" || bpString == "FVT")
                {
                    value = VALVARIAPreDefineValue.FBP;
                }
                else if (bpString == "PC")
                {
                    value = VALVARIAPreDefineValue.PC;
                }
                else if (double.TryParse(bpString, out parseValue))
                {
                    // Numbers are parsed with the current culture, so "350.5" may fail under a
                    // comma-decimal culture and give NaN.
                    value = parseValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Get grid control binding path
        /// </summary>
        /// <param name="colIndex">Column index</param>
        /// <returns>binding path</returns>
        public static string GetGridCtrlBindingPath(int colIndex)
        {
            // Produces an indexer binding path. Example: column 3 gives "[3]", which binds to
            // element 3 of the row object.
            return string.Format("[{0}]", colIndex);
        }

        /// <summary>
        /// This method is to find pims property value for info
        /// </summary>
        /// <param name="crude">PSC crude</param>
        /// <param name="sCutTag">Cut name</param>
        /// <param name="pimsPropertyTag">Pims property tag</param>
        /// <returns>Pims property value</returns>
        public static double FindPimsPropertyValue(PSCAssayContract.Crude crude, string sCutTag, string pimsPropertyTag)
        {
            // Any missing input, cut or property gives NaN. A found property's Value is returned
            // as it is, even if it is the PIMS empty marker.
            if (crude == null || crude.Cuts == null)
            {
                return double.NaN;
            }

            if (string.IsNullOrEmpty(sCutTag) || string.IsNullOrEmpty(pimsPropertyTag))
            {
                return double.NaN;
            }

            // Cut and property names are matched exactly and case-sensitively, and only the first
            // match is used.
            var cut = crude.Cuts.FirstOrDefault(x => x.Name == sCutTag);
            if (cut == null || cut.Properties == null)
            {
                return double.NaN;
            }

            var property = cut.Properties.FirstOrDefault(x => x.Name == pimsPropertyTag);
            if (property == null)
            {
                return double.NaN;
            }

            return property.Value;
        }

        /// <summary>
        /// This method is to get pims property tag by valvaria property tag, the pims property tag is used to set in assay.
        /// while, VALVARIA property tag is used import assay info from pims interface.
        /// </summary>
        /// <param name="valvariaPropertyTag">Given specific Valvaria property tag</param>
        /// <returns>The corresponding pims property tag</returns>
        public static string GetPimsPropertyTag(string valvariaPropertyTag)
        {
            // Null in gives null out; every other input gets a non-null tag.
            if (valvariaPropertyTag == null)
            {
                return null;
            }

            string pimsPropertyTag = string.Empty;
            string pimsPropertyPrefix = "I";
            string specialValvariaProperty1 = "WBAL";
            string specialValvariaProperty2 = "VBAL";
            string specialValvariaProperty3 = "DBAL";

            // The three balance tags are passed through unchanged; every other tag gets the "I"
            // prefix. Example: "WBAL" stays "WBAL", while "DEN" becomes "IDEN".
            if (string.Equals(valvariaPropertyTag,specialValvariaProperty1) ||
                 string.Equals(valvariaPropertyTag, specialValvariaProperty2) ||
                  string.Equals(valvariaPropertyTag, specialValvariaProperty3))
            {
                pimsPropertyTag = valvariaPropertyTag;
            }
            else
            {
                // No check is made for an existing prefix, so "IDEN" would become "IIDEN".
                pimsPropertyTag = pimsPropertyPrefix + valvariaPropertyTag;
            }

            return pimsPropertyTag;
        }

        /// <summary>
        /// This method is to get valvaria property tag by given pims property tag
        /// </summary>
        /// <param name="pimsPropertyTag">Given specific pims tag</param>
        /// <returns>Corresponding valvaria property tag</returns>
        public static string GetValvariaPropertyTag(string pimsPropertyTag)
        {
            // Null in gives null out. This reverses GetPimsPropertyTag only for three-character
            // tags.
            if (pimsPropertyTag == null)
            {
                return null;
            }

            string valvariaPropertyTag = string.Empty;
            string pimsPropertyPrefix = "I";

            // WBAL VBAL DBAL
            if (pimsPropertyTag.Length == 4 && pimsPropertyTag.StartsWith(pimsPropertyPrefix))
            {
                // Only a four-character tag starting with "I" loses its first character. Example:
                // "IDEN" gives "DEN"; "WBAL" does not start with "I" and is kept.
                valvariaPropertyTag = pimsPropertyTag.Substring(1, 3);
            }
            else
            {
                // Longer or shorter tags pass through unchanged, so "ISULF", produced by
                // GetPimsPropertyTag from "SULF", comes back as "ISULF".
                valvariaPropertyTag = pimsPropertyTag;
            }

            return valvariaPropertyTag;
        }

        /// <summary>
        /// Get whole crude property
        /// </summary>
        /// <param name="assay">Given valvaria assay object</param>
        /// <param name="propName">Given property name</param>
        /// <param name="paramName">Given parameter name</param>
        /// <param name="valvariaUnitTable">Unit table</param>
        /// <param name="unitval">Given unit value</param>
        /// <returns>The property double value</returns>
        public static double GetWholeCrudeProperty(IValvariaAssay assay, string propName, string paramName, IValvariaUnitTable valvariaUnitTable, string unitval)
        {
            // Returns the assay's bulk value for propName, or NaN when the assay is not Ready or
            // has no usable value. The result always passes through
            // ReCutUtilities.BlockMinus32766.
            double blkpropval = double.NaN;
            IValvariaPropertyInstance propInstance = null;
            // Looks only in the MicroCuts property list of the assay.
            var instances = assay.MicroCuts.Properties.PropertyInstancesForProperty(propName);
            if (instances != null && instances.Count() > 0)
            {
                if (instances.Count() == 1)
                {
                    propInstance = instances.First();
                }
                else
                {
                    // With several instances, the one whose parameter StringValue equals paramName
                    // exactly is chosen. If none matches, propInstance stays null and a new
                    // instance is created below.
                    propInstance = instances.FirstOrDefault(x => x.Parameter != null && string.Equals(x.Parameter.StringValue, paramName));
                }
            }

            if (propInstance == null)
            {
                // Creating the instance adds it to the assay's MicroCuts properties, so this
                // lookup can change the assay.
                propInstance = assay.MicroCuts.Properties.CreatePropertyInstance(propName);

                // The parameter label is set only for StringLabel parameters and only when
                // paramName is non-empty; other parameter types keep their defaults.
                if (!string.IsNullOrEmpty(paramName) && propInstance.Property.ParameterType == ValvariaValueType.StringLabel)
                {
                    propInstance.Parameter.StringValue = paramName;
                }
            }

            // Only a Ready assay is asked for its bulk value. Any other status keeps NaN.
            if (assay.Description.Status == ValvariaAssayStatus.Ready)
            {
                IValvariaPropertyValue blendPropertyValue = assay.BulkProperty(propInstance);

                if (blendPropertyValue != null && blendPropertyValue.VType != ValvariaValueType.None)
                {
                    // A dimensionless instance returns SI. Otherwise the value is converted to the
                    // unit named by unitval within the instance's dimension.
                    if (propInstance.UnitDimension == null)
                    {
                        blkpropval = blendPropertyValue.ValueSI;
                    }
                    else
                    {
                        // unitval is looked up by name within the instance's own dimension.
                        IValvariaUnitValue unitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(valvariaUnitTable,  propInstance.UnitDimensionName,unitval);
                        blkpropval = blendPropertyValue.GetValueInUnits(unitValue);
                    }
                }
            }

            // Applied in every path, including the NaN ones, before the value is returned.
            blkpropval = ReCutUtilities.BlockMinus32766(blkpropval);
            return blkpropval;
        }

        /// <summary>
        /// This method is to parse string as double
        /// </summary>
        /// <param name="s">Given input string</param>
        /// <returns>The output value</returns>
        public static double ParseString(string s)
        {
            // Returns NaN when the text does not parse, including null or empty input.
            double val = double.NaN;
            double sParse = double.NaN;

            // Uses the current culture with the default number styles of double.TryParse.
            if (double.TryParse(s, out sParse))
            {
                val = sParse;
            }

            return val;
        }

        /// <summary>
        /// Get image source for gird control cell
        /// </summary>
        /// <param name="isValid">True or False</param>
        /// <returns>Image source</returns>
        public static ImageSource GetImageSource(bool isValid)
        {
            // False selects the incomplete-input image, true the complete one.
            if (!isValid)
            {
                return ImageResources.FormInputInComplete;
            }
            else
            {
                return ImageResources.FormInputComplete;
            }
        }

        /// <summary>
        /// Set Items for data cell
        /// </summary>
        /// <param name="cell">Data Cell</param>
        /// <param name="items">A couple of items</param>
        public static void SetItemsToDataCell(IDataCell cell, List<string> items)
        {
            // With zero or one item the cell stays a text box and ItemsSource is not set; only two
            // or more items make it a combo box.
            switch (items.Count)
            {
                case 0:
                    cell.UIType = CellUIType.TextBox;
                    break;
                case 1:
                    cell.UIType = CellUIType.TextBox;
                    break;
                default:
                    // ItemsSource is set before UIType switches to ComboBox, so the list is in
                    // place when the cell changes type.
                    cell.ItemsSource = items;
                    cell.UIType = CellUIType.ComboBox;
                    cell.IsReadOnly = false;    // When set ComboBox, sometimes the ReadOnly value is set as true and won't sync to cell model.
                    break;
            }
        }

        /// <summary>
        /// Copy properties from IValvariaCutDescription
        /// </summary>
        /// <param name="cut">Existing cut</param>
        /// <param name="property">Property to be added</param>
        public static void AddPropertyToCut(Cut cut, Property property)
        {
            // Null arguments do nothing. A cut with null Properties gets an empty list first, so
            // the cut is changed even if the property is then rejected.
            if (cut == null || property == null)
            {
                return;
            }

            if (cut.Properties == null)
            {
                cut.Properties = new List<Property>();
            }

            // A copy of the current list is made so the new property can be appended and the whole
            // list reassigned, since Properties is handled as an IEnumerable.
            List<Property> newPropList = cut.Properties.ToList();

            // if property already exist.
            if (!CanAddPropertyToCut(cut, property))
            {
                return;
            }

            newPropList.Add(property);
            // The cut's Properties is replaced with the new list, not extended in place.
            cut.Properties = newPropList;
        }

        /// <summary>
        /// Check whether can add property To cut.
        /// </summary>
        /// <param name="cut">PSC cut</param>
        /// <param name="property">PSC property</param>
        /// <returns>True or false</returns>
        private static bool CanAddPropertyToCut(Cut cut, Property property)
        {
            // Null arguments return false; a cut without properties accepts anything.
            if (cut == null || property == null)
            {
                return false;
            }

            bool canAddPro = false;

            if (cut.Properties == null)
            {
                return true;
            }

            // A property is accepted only if no existing one has the same Name (exact,
            // case-sensitive match).
            if (cut.Properties.FirstOrDefault(x => x.Name == property.Name) == null)
            {
                canAddPro = true;
            }

            return canAddPro;
        }

        /// <summary>
        /// Copy properties from PIMS Model.
        /// </summary>
        /// <param name="crude">PSC crude</param>
        /// <param name="property">PSC property</param>
        public static void AddPropertyToCrude(Crude crude, Property property)
        {
            // Unlike AddPropertyToCut, there is no null check and no duplicate-name check, so
            // calling twice with the same property adds it twice.
            List<Property> newPropList = null;

            if (crude.Properties != null)
            {
                newPropList = crude.Properties.ToList();
            }
            else
            {
                newPropList = new List<Property>();
            }

            // The property is appended to a copy and the copy is assigned back, as in
            // AddPropertyToCut.
            newPropList.Add(property);

            crude.Properties = newPropList;
        }

        /// <summary>
        /// This method is to get pure compoonent boiling point
        /// </summary>
        /// <param name="container">Unity container</param>
        /// <param name="componentDispName">Pure component display name</param>
        /// <param name="unit">Temperature unit value</param>
        /// <returns>Component boiling point</returns>
        public static double GetPureComponentBoilingPoint(IUnityContainer container, string componentDispName, string unit)
        {
            // Every failure path, including a missing container, component or unit, returns NaN.
            double boilingPoint = double.NaN;
            if (container == null)
            {
                return boilingPoint;
            }

            // The unit table comes from the Unity container, which must have IValvariaUnitTable
            // registered or Resolve fails.
            IValvariaUnitTable unitTable = container.Resolve<IValvariaUnitTable>();
            IValvariaComponent component = VALVARIAUtility.GetValvariaComponent(container, componentDispName);
            if (component == null)
            {
                return boilingPoint;
            }

            // The unit is looked up by name in the "Temperature" dimension; an unknown unit name
            // gives NaN.
            IValvariaUnitValue tempUnitValue = unitTable.FindDimension("Temperature").FindValue(unit);
            if (tempUnitValue == null)
            {
                return boilingPoint;
            }

            // The component's boiling point is converted from its stored form into the requested
            // unit.
            boilingPoint = component.BoilingPoint.GetValueInUnits(tempUnitValue);
            return boilingPoint;
        }

        /// <summary>
        /// This method is to get Pims crude properties
        /// </summary>
        /// <param name="pimsAssay">Pims Assay</param>
        /// <param name="pimsPropertyTag">Given property tag string</param>
        /// <returns>Collections of pims property</returns>
        public static IEnumerable<Property> GetPimsProperties(Assays pimsAssay, string pimsPropertyTag)
        {
            // A null assay gives an empty list rather than null, unlike GetCrudeProperties.
            if (pimsAssay == null)
            {
                return new List<Property>();
            }

            List<Property> pimsProperties = new List<Property>();
            foreach (var mode in pimsAssay)
            {
                if (mode.Crudes != null)
                {
                    foreach (var crude in mode.Crudes)
                    {
                        if (crude.Cuts != null)
                        {
                            foreach (var cut in crude.Cuts)
                            {
                                if (cut.Properties != null)
                                {
                                    // Only cut-level properties are searched, across every mode
                                    // and crude. Each cut contributes at most its first property
                                    // with an exact name match.
                                    Property itemProperty = cut.Properties.FirstOrDefault(x => x.Name == pimsPropertyTag);
                                    if (itemProperty != null)
                                    {
                                        pimsProperties.Add(itemProperty);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return pimsProperties;
        }

        /// <summary>
        /// Generate Unique PIMS Code.
        /// </summary>
        /// <param name="orignialCode">Orignial code</param>
        /// <param name="allCodes">All Pims Codes</param>
        /// <returns>Unique PIMS code</returns>
        public static string GenerateUniquePimsCode(string orignialCode, List<string> allCodes)
        {
            // Candidates are tried in order AAA, AAB, …, AAZ, ABA, … ZZZ, and the first one not in
            // allCodes is returned. Example: allCodes {"AAA", "AAB"} gives "AAC".
            string newCode = orignialCode;
            List<string> codeItemList = new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
            foreach (var codeItem1 in codeItemList)
            {
                foreach (var codeItem2 in codeItemList)
                {
                    foreach (var codeItem3 in codeItemList)
                    {
                        // Each candidate is three uppercase letters, giving 26 × 26 × 26 = 17,576
                        // possibilities; the check against allCodes is exact and case-sensitive.
                        newCode = string.Format("{0}{1}{2}",
                            codeItem1, codeItem2, codeItem3);
                        if (!allCodes.Contains(newCode))
                        {
                            return newCode;
                        }
                    }
                }
            }

            // Reached only when every candidate is taken, in which case newCode holds the last one
            // tried, "ZZZ".
            return newCode;
        }

        /// <summary>
        /// This method is to create Valvaria readonly data table for control to get the flags whether need to be read only.
        /// </summary>
        /// <param name="table">Valvaria grid control DataTable</param>
        /// <returns>System.Data.DataTable.</returns>
        public static System.Data.DataTable ViewReadonly(GridDataTable table)
        {
            // Builds a System.Data.DataTable with one row per grid row and one column per grid
            // column, holding each cell's read-only flag.
            if (table == null || table.Rows == null || table.Columns == null)
            {
                return null;
            }

            var readonlyDt = new System.Data.DataTable();

            // Set the name to the readonlyDt column to act as a index
            table.Columns.ToList().ForEach(col =>
            {
                // The running column count is put in front of the header so the names stay unique
                // even when headers repeat. Example: headers "Name", "Name" become "0-Name" and
                // "1-Name".
                readonlyDt.Columns.Add(string.Format("{0}-{1}", readonlyDt.Columns.Count, col.Header));
            });

            foreach (var row in table.Rows)
            {
                var newRow = readonlyDt.NewRow();
                foreach (var col in table.Columns)
                {
                    // IndexOf matches the column object's position, so the DataTable column and
                    // the grid column line up.
                    int colIndex = table.Columns.IndexOf(col);
                    if (colIndex == 0)
                    {
                        // The first column holds the cell's text followed by its flag. Example:
                        // value "Crude1" read-only gives "Crude1True". A non-string value counts
                        // as null, giving just "True" or "False".
                        newRow[colIndex] = (((row[colIndex].Value) as string) + row[col].IsReadOnly.ToString());
                    }
                    else
                    {
                        // Other columns hold only the flag. The columns were added with no type,
                        // so they are string columns and the flag is stored as "True" or "False".
                        newRow[colIndex] = row[col].IsReadOnly;
                    }
                }

                readonlyDt.Rows.Add(newRow);
            }

            return readonlyDt;
        }

        /// <summary>
        /// This method is to save buy table information to PIMSTable
        /// </summary>
        /// <param name="PimsTable">The PIMS table</param>
        public static void SaveBuyTable(IValvariaPIMSTables PimsTable)
        {
            // Fills the buy table only when it exists and is empty; a table that already has rows
            // is left as it is.
            if (PimsTable == null || PimsTable.BuyTable == null)
            {
                return;
            }

            if (PimsTable.BuyTable.Count != 0)
            {
                return;
            }

            PimsTable.BuyTable.Clear();

            // if not check the proxy, some test case will crash.
            if (AFAMPIMSServiceProxy.Proxy == null)
            {
                return;
            }

            // Only reached when a proxy exists; the supplies come from the PIMS service through
            // the static proxy.
            var supplies = AFAMPIMSServiceProxy.GetSupplies();

            // The count is read through a cast to List<Supply>, so the returned Supplies object
            // must be such a list.
            if (supplies == null || ((List<PSCAssayContract.Supply>)supplies).Count == 0)
            {
                return;
            }

            // Only the first supply's crudes are written; any other supplies are ignored.
            PSCAssayContract.Supply supply = supplies.First();
            if (supply.Crudes != null)
            {
                foreach (var crude in supply.Crudes)
                {
                    string crudeName = crude.Name;
                    string description = crude.Description;

                    // Get properties from crude.
                    // Default is NaN.
                    double minbuy = double.NaN, maxbuy = double.NaN, febuy = double.NaN,
                        costbuy = double.NaN, ipricebuy = double.NaN, wgtbuy = double.NaN,
                        groupbuy = double.NaN, liqbuy = double.NaN, apibuy = double.NaN, spgbuy = double.NaN;

                    if (crude.Cost != null)
                    {
                        minbuy = crude.Cost.Min;
                        maxbuy = crude.Cost.Max;
                        febuy = crude.Cost.Fix;
                        costbuy = crude.Cost.Value;
                        ipricebuy = crude.Cost.IPrice;
                    }

                    // A Group of -1 is stored as the PIMS empty marker instead of -1; every other
                    // group number is kept.
                    groupbuy = crude.Group != -1 ? crude.Group : VALVARIAPreDefineValue.PimsEmptyValue;

                    // The liquid flag is stored as 1 or 0 so it fits the double-valued dictionary.
                    liqbuy = crude.Liquid ? 1 : 0;

                    if (crude.Properties != null)
                    {
                        // Only sync Weighting,Apibuy and Spgbuy to the pims table Buy
                        var pro = (crude.Properties.FirstOrDefault(x => x.Name == VALVARIABasicScreensResource.ColumnHeaderBuyWGT));
                        // Properties are matched by the resource column-header text, so a crude
                        // property must be named exactly like the localized WGT, API or SPG header
                        // to be picked up.
                        if (pro != null)
                        {
                            wgtbuy = pro.Value;
                        }

                        var pro2 = (crude.Properties.FirstOrDefault(x => x.Name == VALVARIABasicScreensResource.ColumnHeaderBuyAPI));
                        if (pro2 != null)
                        {
                            apibuy = pro2.Value;
                        }

                        var pro3 = (crude.Properties.FirstOrDefault(x => x.Name == VALVARIABasicScreensResource.ColumnHeaderBuySPG));
                        if (pro3 != null)
                        {
                            spgbuy = pro3.Value;
                        }
                    }

                    // The table was empty at the start, so a match here can only be a row created
                    // earlier in this loop. A repeated crude name therefore reuses its row, and
                    // the later crude's values win.
                    IValvariaCutCrudesBuyTable buyItem = PimsTable.BuyTable.FirstOrDefault(p => p.PIMSAssayCode == crudeName);

                    if (buyItem == null)
                    {
                        buyItem = PimsTable.CreateBuyTable(crudeName);
                    }

                    buyItem.BuyTableText = description;
                    // A fresh dictionary always holds exactly the ten keys written below; any
                    // value not found stays NaN.
                    buyItem.BuySpecify = new Dictionary<string, double>();
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyMin, minbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyMax, maxbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyFix, febuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyCost, costbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyIPrice, ipricebuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyWGT, wgtbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyGroup, groupbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyLIQ, liqbuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuyAPI, apibuy);
                    UpdateBuySpecifyData(buyItem.BuySpecify, VALVARIABasicScreensResource.ColumnHeaderBuySPG, spgbuy);
                }
            }
        }

        /// <summary>
        /// This method is to update buy specify data
        /// </summary>
        /// <param name="buyData">Specify buy data</param>
        /// <param name="key">Buy data key</param>
        /// <param name="value">Buy data double value</param>
        private static void UpdateBuySpecifyData(Dictionary<string, double> buyData, string key, double value)
        {
            // Inserts or overwrites, so repeated keys keep the last value instead of throwing.
            if (buyData.ContainsKey(key))
            {
                buyData[key] = value;
            }
            else
            {
                buyData.Add(key, value);
            }
        }

        /// <summary>
        /// This method is to save crude distillation information into PimsTable
        /// </summary>
        /// <param name="PimsTable">Pims Table structure</param>
        public static void SaveCrdDistTable(IValvariaPIMSTables PimsTable)
        {
            // As with SaveBuyTable, the table is filled only when it exists and is still empty.
            if (PimsTable == null || PimsTable.CrdDistTable == null)
            {
                return;
            }

            if (PimsTable.CrdDistTable.Count != 0)
            {
                return;
            }

            PimsTable.CrdDistTable.Clear();

            // If not check the proxy, some test case will crash.
            if (AFAMPIMSServiceProxy.Proxy == null)
            {
                return;
            }

            // Distillation units come from the PIMS service proxy and are read through a cast to
            // List<Mode> for the count check.
            DistillationUnits distUnits = AFAMPIMSServiceProxy.GetDistillationUnits();
            List<string> crdDistPimsCodes = new List<string>();
            if (distUnits != null && ((List<PSCAssayContract.Mode>)distUnits).Count > 0)
            {
                // Read col -2 (Tower values) and set to Crude distillation for "All"
                CrdDistl towerForAtm = new CrdDistl();
                CrdDistl towerForVac = new CrdDistl();
                List<CrdDistl> estCrudes = new List<CrdDistl>();
                List<CrdDistl> atmProperties = new List<CrdDistl>();
                List<CrdDistl> vacProperties = new List<CrdDistl>();

                // Collects one tower record for each of atmospheric and vacuum, plus per-code
                // records for crudes and tower utilities. Each record has one value per mode name.
                GetCrdDistlData(distUnits, towerForAtm, towerForVac, estCrudes, atmProperties, vacProperties);

                List<string> usedModeNames = new List<string>();
                if (towerForAtm != null && towerForAtm.CDValue != null && usedModeNames.Count == 0)
                {
                    if (towerForAtm.CDValue.Keys.Count > 0)
                    {
                        usedModeNames = towerForAtm.CDValue.Keys.ToList();
                    }
                }

                // Records are written in this order: atmospheric tower, vacuum tower, estimated
                // crudes, atmospheric utilities, vacuum utilities. A later record with the same
                // PimsCode replaces an earlier one's text and values.
                AddRecordDataToCrdDistlTable(PimsTable, towerForAtm);
                AddRecordDataToCrdDistlTable(PimsTable, towerForVac);
                // Each estimated-crude record is written to the table, and its code is also
                // collected in crdDistPimsCodes.
                foreach (var item in estCrudes)
                {
                    AddRecordDataToCrdDistlTable(PimsTable, item);
                    if (!crdDistPimsCodes.Contains(item.PimsCode))
                    {
                        crdDistPimsCodes.Add(item.PimsCode);
                    }
                }

                foreach (var property in atmProperties)
                {
                    AddRecordDataToCrdDistlTable(PimsTable, property);
                    if (!crdDistPimsCodes.Contains(property.PimsCode))
                    {
                        crdDistPimsCodes.Add(property.PimsCode);
                    }
                }

                foreach (var property in vacProperties)
                {
                    AddRecordDataToCrdDistlTable(PimsTable, property);
                    if (!crdDistPimsCodes.Contains(property.PimsCode))
                    {
                        crdDistPimsCodes.Add(property.PimsCode);
                    }
                }
            }
        }

        /// <summary>
        /// Add record data to crd distl table
        /// </summary>
        /// <param name="PimsTable">The PIMS Table structure</param>
        /// <param name="crdDistlRecord">Crd distilation record</param>
        public static void AddRecordDataToCrdDistlTable(IValvariaPIMSTables PimsTable, CrdDistl crdDistlRecord)
        {
            // A null record, or one with an empty PimsCode such as a tower no mode supplied,
            // leaves the table unchanged.
            if (crdDistlRecord == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(crdDistlRecord.PimsCode))
            {
                // Rows are matched by CrdDistName equal to the record's PimsCode, so a code that
                // already exists updates that row instead of adding one.
                IValvariaCutCrudesCrdDistTable foundCrdDistlInfo = PimsTable.CrdDistTable.Find(x => x.CrdDistName == crdDistlRecord.PimsCode);
                if (foundCrdDistlInfo == null)
                {
                    // A missing row is created under the record's code, with false passed as
                    // CreateCrdDistTable's second argument.
                    foundCrdDistlInfo = PimsTable.CreateCrdDistTable(crdDistlRecord.PimsCode, false);
                }

                foundCrdDistlInfo.CrdDistText = crdDistlRecord.Description;
                // The whole config is replaced with a new dictionary copied from CDValue, so
                // values from an earlier write to the same row are dropped.
                foundCrdDistlInfo.CrdDistConfig = new Dictionary<string, double>();
                if (crdDistlRecord.CDValue != null)
                {
                    crdDistlRecord.CDValue.Keys.ToList().ForEach(x => foundCrdDistlInfo.CrdDistConfig.Add(x, crdDistlRecord.CDValue[x]));
                }
            }
        }

        /// <summary>
        /// This method is to get crude distilation data
        /// </summary>
        /// <param name="distUnits">The distilation unites instance</param>
        /// <param name="atmTower">CrdDistl for atmosphere</param>
        /// <param name="vacTower">CrdDistl for vacuum</param>
        /// <param name="estCrudes">CrdDistl for estimated crudes</param>
        /// <param name="atmProperties">CrdDistl for atmosphere properites</param>
        /// <param name="vacProperties">CrdDistl for vacuum properties</param>
        public static void GetCrdDistlData(
            DistillationUnits distUnits,
            CrdDistl atmTower,
            CrdDistl vacTower,
            List<CrdDistl> estCrudes,
            List<CrdDistl> atmProperties,
            List<CrdDistl> vacProperties)
        {
            // Utility codes get the ATM or VAC prefix from VALVARIAPimsCrdDistlSupprot, which
            // keeps atmospheric and vacuum utilities of the same name apart.
            string atmPrefix = VALVARIAPimsCrdDistlSupprot.ATM;
            string vacPrefix = VALVARIAPimsCrdDistlSupprot.VAC;
            // Every record is keyed by all mode names, so a mode that lacks a tower, utility or
            // crude still has its slot, holding NaN.
            IEnumerable<string> modeNames = distUnits.Select(x => x.Name);
            foreach (var distUnit in distUnits)
            {
                if (distUnit.Atmospheric != null)
                {
                    // The same atmTower object is updated once per mode, building one record whose
                    // values span all modes.
                    GetTowerData(modeNames, distUnit.Name, distUnit.Atmospheric, atmTower);
                    GetUtilitiesData(modeNames, distUnit.Name, distUnit.Atmospheric.Utilities, atmPrefix, atmProperties);
                }

                if (distUnit.Vacuum != null)
                {
                    GetTowerData(modeNames, distUnit.Name, distUnit.Vacuum, vacTower);
                    GetUtilitiesData(modeNames, distUnit.Name, distUnit.Vacuum.Utilities, vacPrefix, vacProperties);
                }

                if (distUnit.Crudes != null)
                {
                    GetCrudeData(modeNames, distUnit.Name, distUnit.Crudes, estCrudes);
                }
            }
        }

        /// <summary>
        /// This method is to get tower data
        /// </summary>
        /// <param name="modeNames">Collections of mode names</param>
        /// <param name="modeName">The mode name</param>
        /// <param name="pscTower">The manager tower</param>
        /// <param name="crdDistltower">The CrdDistTower</param>
        public static void GetTowerData(IEnumerable<string> modeNames, string modeName, PSCAssayContract.Tower pscTower, CrdDistl crdDistltower)
        {
            // Fills the shared tower record for one mode. Code and description are overwritten on
            // each call, so the last mode that has the tower sets them.
            if (crdDistltower != null && pscTower != null)
            {
                crdDistltower.PimsCode = pscTower.Name;
                crdDistltower.Description = pscTower.Description;
                // On first use the record gets a NaN slot for each mode name. Example: modes M1,
                // M2 with only M1 having ModeValue 5 end as {M1: 5, M2: NaN}.
                if (crdDistltower.CDValue == null)
                {
                    crdDistltower.CDValue = new Dictionary<string, double>();

                    modeNames.ToList().ForEach(x =>
                    {
                        if (!crdDistltower.CDValue.ContainsKey(x))
                        {
                            crdDistltower.CDValue.Add(x, double.NaN);
                        }
                    });
                }

                // Only a mode name present in the initial list is written, so an unknown modeName
                // is ignored.
                if (crdDistltower.CDValue.ContainsKey(modeName))
                {
                    crdDistltower.CDValue[modeName] = pscTower.ModeValue;
                }
            }
        }

        /// <summary>
        /// This method is to get single utilities data information
        /// </summary>
        /// <param name="modeNames">Collection of mode names</param>
        /// <param name="modeName">Single mode name</param>
        /// <param name="utilites">Pims utilies for property</param>
        /// <param name="towerPrefix">The property prefix</param>
        /// <param name="crdDistlProperties">The CrdDitalProperty</param>
        public static void GetUtilitiesData(IEnumerable<string> modeNames, string modeName, IEnumerable<Property> utilites, string towerPrefix, List<CrdDistl> crdDistlProperties)
        {
            // Each utility name, once prefixed, becomes one record shared by all modes. Its value
            // slots are filled mode by mode.
            if (crdDistlProperties != null && utilites != null)
            {
                foreach (var utility in utilites)
                {
                    // Example: prefix "ATM" (whatever the constant holds) and utility "T1" give
                    // code "ATMT1"; the same utility in the next mode finds this record again.
                    string code = towerPrefix + utility.Name;
                    CrdDistl foundCrdDistol = crdDistlProperties.Find(x => x.PimsCode == code);

                    if (foundCrdDistol == null)
                    {
                        // A new record starts with NaN for every mode, so a mode that lacks this
                        // utility keeps NaN.
                        foundCrdDistol = new CrdDistl()
                        {
                            PimsCode = code,
                            Description = utility.Description,
                            CDValue = new Dictionary<string, double>(),
                        };

                       modeNames.ToList().ForEach(x => foundCrdDistol.CDValue.Add(x, double.NaN));

                       crdDistlProperties.Add(foundCrdDistol);
                    }

                    // Only known mode names are updated; the utility's Value replaces the NaN for
                    // this mode.
                    if (foundCrdDistol.CDValue.ContainsKey(modeName))
                    {
                        foundCrdDistol.CDValue[modeName] = utility.Value;
                    }
                }
            }
        }

        /// <summary>
        /// This method is to get crude information for crd distilation
        /// </summary>
        /// <param name="modeNames">Collections of mode names</param>
        /// <param name="modeName">Single mode name</param>
        /// <param name="crudes">Crude properties</param>
        /// <param name="estCrudes">Crd distilation estimantion crudes</param>
        public static void GetCrudeData(IEnumerable<string> modeNames, string modeName, IEnumerable<Crude> crudes, List<CrdDistl> estCrudes)
        {
            // One record per code, where the code is the crude's first property name followed by
            // the crude name. Crudes without properties are skipped.
            if (crudes != null)
            {
                foreach (var crude in crudes)
                {
                    string code = crude.Name;
                    // A crude with null or no properties has no indicator and contributes nothing.
                    if (crude.Properties != null && crude.Properties.Count() > 0)
                    {
                        // Only the first property is used, both for the code and for the value.
                        Property propertyinfo = crude.Properties.First();
                        string propIndicator = propertyinfo.Name;
                        // Example: first property "X" on crude "C1" gives code "XC1", and that
                        // property's Value becomes this mode's entry.
                        code = propIndicator + code;
                        CrdDistl foundCrdDistl = estCrudes.Find(x => x.PimsCode == code);
                        if (foundCrdDistl == null)
                        {
                            foundCrdDistl = new CrdDistl()
                            {
                                PimsCode = code,
                                Description = crude.Description,
                                CDValue = new Dictionary<string, double>(),
                            };

                           modeNames.ToList().ForEach(x =>
                           {
                               if (!foundCrdDistl.CDValue.ContainsKey(x))
                               {
                                   foundCrdDistl.CDValue.Add(x, double.NaN);
                               }
                           });

                            estCrudes.Add(foundCrdDistl);
                        }

                        // Writes the value into this mode's slot; other modes keep NaN until they
                        // supply the same code.
                        if (foundCrdDistl.CDValue.ContainsKey(modeName))
                        {
                            foundCrdDistl.CDValue[modeName] = propertyinfo.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is to check reimport asssay required
        /// </summary>
        /// <param name="valvariaCase">Valvaria case</param>
        /// <param name="fromSetupWizard">Whether called from the setup wizard</param>
        public static void CheckReimportAssaysRequired(IValvariaCase valvariaCase, bool fromSetupWizard)
        {
            // Nothing is shown when the case has no assays.
            if (valvariaCase.Assays == null || valvariaCase.Assays.Count() == 0)
            {
                return;
            }

            // The prompt is needed only when some assay's FromSource equals the PIMS-table source
            // text.
            if (valvariaCase.Assays.FirstOrDefault(x => string.Equals(x.Description.FromSource, VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)) == null)
            {
                return;
            }

            string messageString = string.Empty;

            // Calls from the setup wizard return without a message, so the prompt appears only
            // outside the wizard.
            if (fromSetupWizard)
            {
                return;
            }
            else
            {
                messageString = VALVARIABasicScreensResource.Msg_ReimportAssayCutCrude;
            }

            MessageBox.Show(messageString, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// This method is to filter assay input property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="propList">IValvariaPropertyList</param>
        /// <returns>Assay property or not</returns>
        public static bool IsAssayInputProperty(string propertyName, IValvariaPropertyList propList)
        {
            // Returns true as soon as one test passes; a property that is not found returns false.
            bool ret = false;

            // input affect property
            if (!VALVARIAPropertyFilter.excludePropertyFromSource(propertyName, VALVARIAPropertyDisplaySource.Assay))
            {
                return true;
            }

            // some composition property can not judge by their property list flag.
            if (string.Equals(propertyName, "MassComposition") || string.Equals(propertyName, "VolumeComposition") ||
                string.Equals(propertyName, "MoleComposition"))
            {
                return true;
            }

            // Looks up the property by name in the supplied property list; null means the name is
            // unknown.
            var prp = propList.Find(propertyName);

            if (prp == null)
            {
                return false;
            }

            // A formula property counts as input; any other property found in the list does not.
            if (prp.IsFormula)
            {
                return true;
            }

            return ret;
        }

        /// <summary>
        /// Get independent property list
        /// </summary>
        /// <param name="independentProperties">Independent properties</param>
        /// <returns>Diction as realrelation as key and display name as value.</returns>
        public static Dictionary<string, string> GetIndependentPropertyList(Dictionary<string, IValvariaPropertyInstance> independentProperties)
        {
            // Null in gives null out. Keys are kept, and each value is a reformatted copy of its
            // key.
            if (independentProperties == null)
            {
                return null;
            }

            var formulaDepProperties = new Dictionary<string, string>();

            foreach (var kv in independentProperties)
            {
                var key = kv.Key;
                var instance = key;
                // Brackets are removed, "(" becomes ":" and ")" is removed. Example:
                // "[Name(Param)]" gives "Name:Param", and a key without brackets or parentheses is
                // kept as it is.
                instance = instance.Replace("[", string.Empty);
                instance = instance.Replace("]", string.Empty);
                instance = instance.Replace("(", ":");
                instance = instance.Replace(")", string.Empty);
                formulaDepProperties.Add(key, instance);
            }

            return formulaDepProperties;
        }

        /// <summary>
        /// Append parameter with string concation
        /// </summary>
        /// <param name="propInfo">Given property info</param>
        /// <param name="ins">IValvariaPropertyInstance</param>
        /// <returns>Paramter appended label</returns>
        private static string AppendParameterString(string propInfo, IValvariaPropertyInstance ins)
        {
            // A null instance or parameter returns propInfo unchanged.
            string retString = propInfo;
            if (ins == null || ins.Parameter == null)
            {
                return retString;
            }

            double value = double.NaN;
            string unitString = string.Empty;
            // With a parameter unit the value is given in that unit and the unit name is appended;
            // otherwise the SI value is used and the unit part stays empty.
            if (ins.ParameterUnitValue != null)
            {
                value = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue);
                unitString = ins.ParameterUnitValue.Name;
            }
            else
            {
                value = ins.Parameter.ValueSI;
            }

            // Example: "DEN" with value 15 in unit "C" gives "DEN15:C"; with no unit it gives
            // "DEN15:", ending in a colon. The number is formatted with the current culture.
            retString = string.Format("{0}{1}:{2}", propInfo, value, unitString);

            return retString;
        }

        /// <summary>
        /// Get whole crude property tag by its real property tag
        /// </summary>
        /// <param name="longPropertyName">Real property tag</param>
        /// <returns>Whole crude property tag</returns>
        public static string GetWholeCrudePropertyTag(string longPropertyName)
        {
            // Accepts only seven-character names that start with "*" and end with "CRD"; anything
            // else returns null.
            if (string.IsNullOrEmpty(longPropertyName))
            {
                return null;
            }

            // Length 7, e.g. *DENCRD
            if (longPropertyName.Length != 7)
            {
                return null;
            }

            string preFix = "*";
            string postFix = "CRD";
            if (!longPropertyName.StartsWith(preFix))
            {
                return null;
            }

            if (!longPropertyName.EndsWith(postFix))
            {
                return null;
            }

            // Replace removes every occurrence, not only the ends. Example: "*DENCRD" gives "DEN",
            // but "*CRDCRD" gives an empty string.
            return longPropertyName.Replace(preFix, string.Empty).Replace(postFix, string.Empty);
        }

        /// <summary>
        /// This method is to auto sync MicroCut
        /// </summary>
        /// <param name="pimstables">IValvariaPIMSTables table structure</param>
        /// <param name="assayBranchInfos">All untilized manager infos</param>
        public static void SyncMicroCutData(IValvariaPIMSTables pimstables, List<PIMSModelAssayBranchData> assayBranchInfos)
        {
            // Looks for a PIMS table assay named exactly "MicroCut".
            var microCutInfo = pimstables.PIMSTableAssays.FirstOrDefault(bi => string.Equals(bi.PIMSTableAssayName, "MicroCut"));
            if (microCutInfo != null)
            {
                // When that assay exists, a "MicroCut" branch is added to assayBranchInfos if
                // missing. Existing branches are never removed or changed.
                var branchInfo = assayBranchInfos.FirstOrDefault(bi => string.Equals(bi.BranchName, "MicroCut"));
                if (branchInfo == null)
                {
                    branchInfo = new PIMSModelAssayBranchData("MicroCut");
                    assayBranchInfos.Add(branchInfo);
                }
            }
        }
        #endregion
    }
}
