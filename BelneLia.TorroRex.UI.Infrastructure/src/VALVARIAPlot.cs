/*
 * Defines the data shapes the UI exchanges for assays, tables and plots, plus a helper that loads
 * a HYSYS fluid-transfer request from XML. TableModel holds Columns and Rows, where each row is a
 * list of raw values with an optional Tag of name/value pairs. TableModel can write itself to JSON
 * with DataContractJsonSerializer, and ToString returns that same JSON. HYSYSComoponentMap
 * deserialises the XmlRoot-annotated request types into HYSYSRequest, falling back to a fixed
 * default file when it is given no stream or no text. It also looks up components by name, display
 * name or alias, builds spreadsheet cell names and releases COM objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    #region Grid

    /// <summary>
    /// Summary of one assay for the grid: identity, sample and characterization fields as text,
    /// with Details and BlendInfo as nested tables.
    /// </summary>
    public class AssaySummary
    {
        public string Name { get; set; }
        public string AssayUniqueID { get; set; }

        public string PIMSTag { get; set; }
        public bool IsBlend { get; set; }
        public string AssayLabName { get; set; }
        public string SampleDate { get; set; }
        public string AssayDate { get; set; }
        public string SampleId { get; set; }
        public string SourceReference { get; set; }
        public string AssayCharacterizationPerson { get; set; }
        public string AssayCharacterizationDate { get; set; }
        public string AssayCharacterizationNotes { get; set; }
        public string AssayRegion { get; set; }
        public string AssayCountry { get; set; }
        public string AssayWell { get; set; }
        public TableModel Details { get; set; }
        public TableModel BlendInfo { get; set; }
    }

    /// <summary>
    /// Each value equals the name of the matching AssaySummary property. The class covers only the
    /// descriptive fields, not Name, AssayUniqueID, IsBlend, Details or BlendInfo.
    /// </summary>
    public class AssaySummaryPropertyNames
    {
        public const string PIMSTag = "PIMSTag";
        public const string AssayLabName = "AssayLabName";
        public const string SampleDate = "SampleDate";
        public const string AssayDate = "AssayDate";
        public const string SampleId = "SampleId";
        public const string SourceReference = "SourceReference";
        public const string AssayCharacterizationPerson = "AssayCharacterizationPerson";
        public const string AssayCharacterizationDate = "AssayCharacterizationDate";
        public const string AssayCharacterizationNotes = "AssayCharacterizationNotes";
        public const string AssayRegion = "AssayRegion";
        public const string AssayCountry = "AssayCountry";
        public const string AssayWell = "AssayWell";
    }

    #endregion Grid

    #region Flash
    /// <summary>
    /// Flash assay bundle: bulk-property and distillation tables, with curve type, basis and
    /// temperature unit as plain strings.
    /// </summary>
    public class FlashAssay
    {
        public TableModel BulkPropertyTable { get; set; }   //bulkProperties

        public TableModel DistillationTable { get; set; }

        public string CurveType { get; set; }

        public string Basis { get; set; }

        public string TemperatureUnit { get; set; }
    }
    #endregion

    /// <summary>
    /// Generic table: Type names it, Columns describe each field and Rows carry the values.
    /// </summary>
    public class TableModel
    {
        public string Type { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check; the setter can
        /// still replace it, including with null.
        /// </summary>
        private List<Column> _columns = new List<Column>();
        public List<Column> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        private List<Row> _rows = new List<Row>();
        public List<Row> Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }

        /// <summary>
        /// Serializes the whole table, with nested columns, rows and tags, into a memory stream and
        /// decodes the bytes as UTF-8. These classes carry no DataContract attribute, so the
        /// serializer takes their public read/write properties as the contract.
        /// </summary>
        public string ExportToJsonString()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TableModel));
                serializer.WriteObject(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// ToString returns the JSON, so showing a TableModel as text prints its full content and
        /// serializes it again on every call.
        /// </summary>
        public override string ToString()
        {
            return ExportToJsonString();
        }
    }

    /// <summary>
    /// IsKey, IsVisible and IsFrozen are nullable, so a column can leave them unset instead of
    /// false.
    /// </summary>
    public class Column
    {
        public string Header { get; set; }
        public string Type { get; set; }
        public bool? IsKey { get; set; }
        public bool? IsVisible { get; set; }
        public bool? IsFrozen { get; set; }
        public string Field { get; set; }
        public Tag Tag { get; set; }
        public string Format { get; set; }  //format for editor
    }

    public class Row
    {
        /// <summary>
        /// Cell values are stored untyped as object and start as an empty list.
        /// </summary>
        private List<object> _rawDatas = new List<object>();

        public List<object> RowData
        {
            get { return _rawDatas; }
            set { _rawDatas = value; }
        }

        public Tag RowTag { get; set; }
    }

    //property user defined info, like HYSYS bulk property and distillation
    public class Tag
    {
        public string Name { get; set; }

        /// <summary>
        /// Empty by default, like the other lists in this file.
        /// </summary>
        private List<TagData> _tagDatas = new List<TagData>();
        public List<TagData> TagDatas
        {
            get { return _tagDatas; }
            set { _tagDatas = value; }
        }
    }

    /// <summary>
    /// One name/value pair of a Tag, with the value kept as text.
    /// </summary>
    public class TagData
    {
        public string Name { get; set; }
        public string DataName { get; set; }
        public string DataValue { get; set; }
    }

    /// <summary>
    /// One plot: its type and the lines it contains.
    /// </summary>
    public class PlotData
    {
        public string PlotType { get; set; }

        private List<PlotLine> _pointseries = new List<PlotLine>();
        public List<PlotLine> PlotLineSeries
        {
            get { return _pointseries; }
            set { _pointseries = value; }
        }
    }

    /// <summary>
    /// X, Y and Z are typed object, so a point can carry any value, and value types are boxed.
    /// </summary>
    public class PlotPoint
    {
        public bool HideSymbol { get; set; }

        public string Label { get; set; }

        public bool NewSegment { get; set; }

        public Object X { get; set; }

        public Object Y { get; set; }

        public Object Z { get; set; }
    }

    /// <summary>
    /// HYSYSRequest stays null until a load succeeds.
    /// </summary>
    public class HYSYSComoponentMap
    {
        public HYSYSRequestInput HYSYSRequest { get; set; }

        public HYSYSComoponentMap()
        {
        }

        /// <summary>
        /// Reads the whole stream as text and hands it to the string overload. A null stream opens
        /// the fixed default file instead, and only that file is closed here; a stream from the
        /// caller stays open. Any exception, such as a missing file, ends the call silently and
        /// leaves HYSYSRequest as it was.
        /// </summary>
        public void InitializeFluidPackageComponent(System.IO.FileStream myFileStream)
        {
            bool useDefaultFile = false;
            try
            {
                if (myFileStream == null)
                {
                    myFileStream = new System.IO.FileStream("C:\\Workfolder\\PerforceFolder\\VALVARIA\\Refsys\\Input.xml", System.IO.FileMode.Open);

                    useDefaultFile = true;
                }

                System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myFileStream);
                string xmldata = myStreamReader.ReadToEnd();

                // The string overload catches its own errors, so the catch here mainly sees
                // failures to open or read.
                InitializeFluidPackageComponent(xmldata);
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                if (useDefaultFile)
                {
                    myFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Deserialises XML whose root element is HysysRequest into HYSYSRequest, and loads the
        /// default file when the text is null or empty. Failures are caught and the method returns
        /// quietly, so callers must check HYSYSRequest for null.
        /// </summary>
        public void InitializeFluidPackageComponent(string xmldata)
        {
            bool useDefaultFile = false;
            System.IO.FileStream myFileStream = null;
            try
            {
                if (string.IsNullOrEmpty(xmldata))
                {
                    myFileStream = new System.IO.FileStream("C:\\Workfolder\\PerforceFolder\\VALVARIA\\Refsys\\Input.xml", System.IO.FileMode.Open);
                    useDefaultFile = true;
                    System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myFileStream);
                    xmldata = myStreamReader.ReadToEnd();
                }

                System.Xml.Serialization.XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(HYSYSRequestInput));
                System.IO.StringReader myStringReader = new System.IO.StringReader(xmldata);
                System.Xml.XmlReader myXmlReader = System.Xml.XmlReader.Create(myStringReader);
                // Assigned only after a complete deserialisation, so a failed parse keeps the
                // previous request.
                this.HYSYSRequest = (HYSYSRequestInput)mySerializer.Deserialize(myXmlReader);
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // useDefaultFile is set only after the open succeeds, so a failed open leaves
                // nothing to close here.
                if (useDefaultFile)
                {
                    myFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Returns the first component in list order that matches the HYSYS name. For each
        /// component it tries the Name, then the DisplayName, then each alias, and returns null
        /// when nothing matches. The input is upper-cased and trimmed, and DisplayName and aliases
        /// are normalised the same way. Name is compared as stored, so it matches only an
        /// upper-case, trimmed Name, e.g. " methane " matches a Name of "METHANE".
        /// </summary>
        public IValvariaComponent GetVALVARIAComponent(string HYSYSCompName, IValvariaComponentList compList)
        {
            foreach (IValvariaComponent comp in compList.Components)
            {
                if (string.Equals(comp.Name, HYSYSCompName.ToUpperInvariant().Trim()))
                {
                    return comp;
                }

                if (string.Equals(comp.DisplayName.ToUpperInvariant().Trim(), HYSYSCompName.ToUpperInvariant().Trim()))
                {
                    return comp;
                }

                // An exception while reading aliases skips only this component's aliases; the
                // search goes on with the next component.
                try
                {
                    if (comp.Aliases != null && comp.Aliases.Count() > 0)
                    {
                        foreach (string compalias in comp.Aliases)
                        {
                            if (string.Equals(compalias.ToUpperInvariant().Trim(), HYSYSCompName.ToUpperInvariant().Trim()))
                            {
                                return comp;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a column number, counted with A as 1, and a row number into a spreadsheet cell
        /// reference, e.g. (2, 5) gives B5 and (28, 10) gives AB10. Only columns 2 to 71 are
        /// mapped, from B to BS. Column 1, zero, negative numbers and anything above 71 give an
        /// empty string. The row number is appended as given, without any range check.
        /// </summary>
        public string GetCellName(int colIndex, int rowIndex)
        {
            switch (colIndex)
            {
                case 2:
                    return "B" + rowIndex.ToString();
                case 3:
                    return "C" + rowIndex.ToString();
                case 4:
                    return "D" + rowIndex.ToString();
                case 5:
                    return "E" + rowIndex.ToString();
                case 6:
                    return "F" + rowIndex.ToString();
                case 7:
                    return "G" + rowIndex.ToString();
                case 8:
                    return "H" + rowIndex.ToString();
                case 9:
                    return "I" + rowIndex.ToString();
                case 10:
                    return "J" + rowIndex.ToString();
                case 11:
                    return "K" + rowIndex.ToString();
                case 12:
                    return "L" + rowIndex.ToString();
                case 13:
                    return "M" + rowIndex.ToString();
                case 14:
                    return "N" + rowIndex.ToString();
                case 15:
                    return "O" + rowIndex.ToString();
                case 16:
                    return "P" + rowIndex.ToString();
                case 17:
                    return "Q" + rowIndex.ToString();
                case 18:
                    return "R" + rowIndex.ToString();
                case 19:
                    return "S" + rowIndex.ToString();
                case 20:
                    return "T" + rowIndex.ToString();
                case 21:
                    return "U" + rowIndex.ToString();
                case 22:
                    return "V" + rowIndex.ToString();
                case 23:
                    return "W" + rowIndex.ToString();
                case 24:
                    return "X" + rowIndex.ToString();
                case 25:
                    return "Y" + rowIndex.ToString();
                case 26:
                    return "Z" + rowIndex.ToString();
                case 27:
                    return "AA" + rowIndex.ToString();
                case 28:
                    return "AB" + rowIndex.ToString();
                case 29:
                    return "AC" + rowIndex.ToString();
                case 30:
                    return "AD" + rowIndex.ToString();
                case 31:
                    return "AE" + rowIndex.ToString();
                case 32:
                    return "AF" + rowIndex.ToString();
                case 33:
                    return "AG" + rowIndex.ToString();
                case 34:
                    return "AH" + rowIndex.ToString();
                case 35:
                    return "AI" + rowIndex.ToString();
                case 36:
                    return "AJ" + rowIndex.ToString();
                case 37:
                    return "AK" + rowIndex.ToString();
                case 38:
                    return "AL" + rowIndex.ToString();
                case 39:
                    return "AM" + rowIndex.ToString();
                case 40:
                    return "AN" + rowIndex.ToString();
                case 41:
                    return "AO" + rowIndex.ToString();
                case 42:
                    return "AP" + rowIndex.ToString();
                case 43:
                    return "AQ" + rowIndex.ToString();
                case 44:
                    return "AR" + rowIndex.ToString();
                case 45:
                    return "AS" + rowIndex.ToString();
                case 46:
                    return "AT" + rowIndex.ToString();
                case 47:
                    return "AU" + rowIndex.ToString();
                case 48:
                    return "AV" + rowIndex.ToString();
                case 49:
                    return "AW" + rowIndex.ToString();
                case 50:
                    return "AX" + rowIndex.ToString();
                case 51:
                    return "AY" + rowIndex.ToString();
                case 52:
                    return "AZ" + rowIndex.ToString();
                case 53:
                    return "BA" + rowIndex.ToString();
                case 54:
                    return "BB" + rowIndex.ToString();
                case 55:
                    return "BC" + rowIndex.ToString();
                case 56:
                    return "BD" + rowIndex.ToString();
                case 57:
                    return "BE" + rowIndex.ToString();
                case 58:
                    return "BF" + rowIndex.ToString();
                case 59:
                    return "BG" + rowIndex.ToString();
                case 60:
                    return "BH" + rowIndex.ToString();
                case 61:
                    return "BI" + rowIndex.ToString();
                case 62:
                    return "BJ" + rowIndex.ToString();
                case 63:
                    return "BK" + rowIndex.ToString();
                case 64:
                    return "BL" + rowIndex.ToString();
                case 65:
                    return "BM" + rowIndex.ToString();
                case 66:
                    return "BN" + rowIndex.ToString();
                case 67:
                    return "BO" + rowIndex.ToString();
                case 68:
                    return "BP" + rowIndex.ToString();
                case 69:
                    return "BQ" + rowIndex.ToString();
                case 70:
                    return "BR" + rowIndex.ToString();
                case 71:
                    return "BS" + rowIndex.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Releases one reference to a COM object through Marshal.ReleaseComObject. Errors, such as
        /// passing an object that is not COM, are swallowed.
        /// </summary>
        public void ReleaseComObject(Object obj)
        {
            try
            {
                if (obj != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
            }
            finally
            {
                // Runs in every case, so each call forces a full garbage collection, even for null
                // or after a failed release.
                GC.Collect();
            }
        }
    }

    /// <summary>
    /// Root of the request XML: a HysysRequest element with one FluidTransfer child.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("HysysRequest")]
    public class HYSYSRequestInput
    {
        [System.Xml.Serialization.XmlElement("FluidTransfer")]
        public HYSYSFluidTransferInput FluidTransfer { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("FluidTransfer")]
    public class HYSYSFluidTransferInput
    {
        [System.Xml.Serialization.XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Components are read from a Components wrapper element that holds one Component element
        /// per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArray("Components"), System.Xml.Serialization.XmlArrayItem("Component")]
        public VALVARIAComponentFormat[] Components { get; set; }
    }
}
