/*
 * Static helpers on VALVARIAUtility that move assay and property data between the application
 * model and outside formats. Property parameter records become property instances: the instance is
 * created on a case or an instance list, then its unit, parameter unit, method and typed parameter
 * value are applied in that order, and a failed unit step discards the result. The JSON helpers
 * wrap DataContractJsonSerializer over UTF-8 memory streams. CSV export runs from a selection
 * dialog into CreateCSVFromPropertyTableForAssay, which relies on GetCSVPropertyNameList to fill a
 * map from column index to property description; that map sets both the header and the cells of
 * every component row. Smaller helpers check PIMS tag use, split assays across processes and
 * convert boxed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {
        #region methods
        /// <summary>
        /// Counts the properties whose PIMSTag equals propertyCode, using a culture-sensitive,
        /// case-sensitive comparison. count is how many matches are tolerated: passing 1 for a
        /// property that already carries the tag lets that one match through, while a second holder
        /// makes the result false.
        /// </summary>
        public static bool isPIMSPropertyCodeNotUsedByOtherProperty(IEnumerable<IValvariaProperty> Properties, string propertyCode, int count)
        {
            if (Properties.Count(p => string.Compare(p.PIMSTag, propertyCode) == 0) > count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deals assays round-robin into processcount buckets keyed 0 to processcount-1, where
        /// bucket i takes positions i, i+processcount, i+2*processcount and so on. With zero
        /// processes it returns at once and leaves indexarr untouched. Because indexarr.Add is
        /// used, indexarr must not already hold a key that gets filled, or Add throws.
        /// </summary>
        public static void AssignAssayToProcess(IEnumerable<IValvariaAssay> assays, int processcount, Dictionary<int, List<IValvariaAssay>> indexarr)
        {
            if (processcount == 0){ return;}

            // Batch is the base share for each process, and Remaid is how many processes are owed
            // one extra item.
            int Batch = assays.Count() / processcount;
            int Remaid = assays.Count() % processcount;

            for (int i = 0; i < processcount; i++)
            {
                List<IValvariaAssay> temp = new List<IValvariaAssay>();
                int cout = Batch;
                if (Remaid != 0)
                {
                    // The left side reduces to processcount*Batch + i + 1, so the test holds
                    // exactly when i < Remaid, and the first Remaid buckets take one extra item.
                    // Example: 7 assays over 3 processes gives Batch 2 and Remaid 1, so bucket 0
                    // takes positions 0, 3 and 6, bucket 1 takes 1 and 4, and bucket 2 takes 2 and
                    // 5.
                    if ((i+1)*(Batch+1)+(processcount-i-1)*Batch <= assays.Count())
                    {
                        cout = Batch + 1;
                    }
                    
                    for (int j = 0; j < cout; j++)
                    {
                        // The bounds check stops the stride from running past the last assay.
                        if (i + j * processcount < assays.Count())
                        {
                            temp.Add(assays.ElementAt(i + j * processcount));
                        }
                    }
                }
                else 
                {
                    // With no remainder every bucket takes exactly Batch items by the same stride;
                    // for example, 6 assays over 3 processes gives 0,3 then 1,4 then 2,5.
                    for (int j = 0; j < cout; j++)
                    {
                        if (i + j * processcount < assays.Count())
                        {
                            temp.Add(assays.ElementAt(i + j * processcount));
                        }
                    }
                }

                // When there are fewer assays than processes, Batch is 0 and only the first Remaid
                // buckets get one item each; the empty buckets are left out of indexarr rather
                // than added empty.
                if (temp.Count > 0)
                {
                    indexarr.Add(i, temp);
                }
            }
        }

        /// <summary>
        /// Strings pass through unchanged. Boxed double, int and float values are reformatted
        /// through ParseDoubleByGalvara. Any other type, and any number that parses to NaN, gives null.
        /// </summary>
        public static string GetStringFromObject(object o)
        {
            if (o == null)
            {
                return null;
            }

            if (o is string)
            {
                return o as string;
            }

            if (o is double || o is int || o is float)
            {
                // The number makes a round trip through its current-culture text and
                // ParseDoubleByGalvara, and the parsed double is formatted again with the current
                // culture.
                double v = o.ToString().ParseDoubleByGalvara();
                if (!double.IsNaN(v))
                {
                    return v.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetStringFromObject, other types are not rejected: long, decimal, strings and
        /// anything else go through their ToString text and ParseDoubleByGalvara, and only a NaN
        /// result gives null.
        /// </summary>
        public static double? GetDoubleFromObject(object o)
        {
            if (o == null)
            {
                return null;
            }

            if (o is double || o is int || o is float)
            {
                return Convert.ToDouble(o);
            }

            double v = o.ToString().ParseDoubleByGalvara();
            if (!double.IsNaN(v))
            {
                return v;
            }

            return null;
        }

        /// <summary>
        /// True only when the assay's MolChar has a MassFrac collection with fewer than 22000
        /// entries; a null MassFrac gives false. Both assay and assay.MolChar are dereferenced
        /// without a check, so both must be non-null.
        /// </summary>
        public static bool IsOldMCResult(IValvariaAssay assay)
        {

            if ( assay.MolChar.MassFrac != null && assay.MolChar.MassFrac.Count() < 22000)
            {
                return true;
            }
                
            return false;
        }

        //generator object by json
        public static object GenerateObjectByJsonFile(string filePath, Type objectType)
        {
            // Deserialization failures are reported in a message box and give null instead of
            // throwing. File.ReadAllText sits outside the try, so a missing or unreadable file
            // throws to the caller.
            object o = null;

            var serializer = new DataContractJsonSerializer(objectType);

            var text = File.ReadAllText(filePath);
            // An empty file only produces a warning and does not return. Execution still goes on
            // to the parse attempt below, and o stays null unless that attempt succeeds.
            if(string.IsNullOrEmpty(text))
            {
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.TextJsonFileIsEmpty, VALVARIAShellResource.Shell_ProductName);
            }
			
            try
            {
                using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
                {
                    o = serializer.ReadObject(ms);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format(VALVARIABasicScreensResource.TextJsonFileIsInvalid, e.Message), VALVARIAShellResource.Shell_ProductName);
            }

            return o;
        }

        //generator json
        public static string GetJsonByObject(object obj, Type objectType)
        {
            // The serializer is built for objectType, so obj must be serializable as that type.
            var serializer = new DataContractJsonSerializer(objectType);
            MemoryStream stream1 = new MemoryStream();
            serializer.WriteObject(stream1, obj);
            // Position must be rewound to 0 because WriteObject leaves it at the end. A single
            // Read is enough, since a MemoryStream hands back all the bytes it holds, and those
            // bytes are decoded as UTF-8.
            byte[] dataBytes = new byte[stream1.Length];
            stream1.Position = 0;
            stream1.Read(dataBytes, 0, (int)stream1.Length);
            stream1.Close();
            return Encoding.UTF8.GetString(dataBytes);
        }

        //from json to object T
        public static T DeserializeJsonStringToObject<T>(string jsonString)
        {
            // Unlike GenerateObjectByJsonFile, no exception is caught here. Malformed JSON or a
            // type mismatch throws to the caller, and a null jsonString fails in GetBytes.
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonString));
            StreamReader sr = new StreamReader(ms);

            var serializer = new DataContractJsonSerializer(typeof(T));
            return (T)serializer.ReadObject(ms);
        }


       
        /// <summary>
        /// Creates the instance through the case's CreatePropertyInstance and configures it from
        /// propParameter. Returns null when propParameter is null, when the case cannot create the
        /// named property, or when a required unit name is missing. The unit steps must run before
        /// SetGCPropertyInstanceParameter, because its Real branch uses ParameterUnitValue when
        /// that is set.
        /// </summary>
        public static IValvariaPropertyInstance GetPropertyInstanceFromPropertyParameter(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyParameter propParameter)
        {
            IValvariaPropertyInstance ins = null;
            if (propParameter == null)
            {
                return ins;
            }

            ins = valvariaCase.CreatePropertyInstance(propParameter.PropertyName);
            if (ins == null)
            {
                return ins;
            }

            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, ins, propParameter))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, ins, propParameter))
            {
                return null;
            }

            SetPropertyInstanceMethod(ins, propParameter);

            SetGCPropertyInstanceParameter(ins, propParameter);

            // When ParameterUnit is given, ParameterUnitValue is looked up again with
            // ParameterUnit as the dimension name and ParameterUnitValue as the unit name.
            // ParameterValue is then written in that unit, replacing whatever the typed step above
            // stored.
            if(!string.IsNullOrEmpty(propParameter.ParameterUnit))
            {
                ins.ParameterUnitValue = valvariaUnitTable.FindDimension(propParameter.ParameterUnit).FindValue(propParameter.ParameterUnitValue);
                ins.Parameter.SetValueInUnits(propParameter.ParameterValue.Value, ins.ParameterUnitValue);
            }
            return ins;
        }

        /// <summary>
        /// Follows the same sequence as GetPropertyInstanceFromPropertyParameter, but the instance
        /// is created on the given instance list instead of on a case. Both methods must be changed
        /// together to keep their results alike.
        /// </summary>
        public static IValvariaPropertyInstance CreatePropertyInstanceFromPropertyParameter(IValvariaPropertyInstanceList pis, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyParameter propParameter)
        {
            IValvariaPropertyInstance ins = null;
            if (propParameter == null)
            {
                return ins;
            }

            
            ins = pis.CreatePropertyInstance(propParameter.PropertyName);
            if (ins == null)
            {
                return ins;
            }

            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, ins, propParameter))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, ins, propParameter))
            {
                return null;
            }
            SetPropertyInstanceMethod(ins, propParameter);

            SetGCPropertyInstanceParameter(ins, propParameter);

            if (!string.IsNullOrEmpty(propParameter.ParameterUnit))
            {
                ins.ParameterUnitValue = valvariaUnitTable.FindDimension(propParameter.ParameterUnit).FindValue(propParameter.ParameterUnitValue);
                ins.Parameter.SetValueInUnits(propParameter.ParameterValue.Value, ins.ParameterUnitValue);
            }
            return ins;
        }


        /// <summary>
        /// Resolves the value unit from propParameter.UnitValue within the instance's own
        /// dimension. Returns true and sets nothing when the instance has no dimension or its
        /// dimension is named Unitless. Returns false only when a dimensioned, non-Unitless
        /// instance has no unit text, which makes both callers return null.
        /// </summary>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyParameter propParameter)
        {
            if (ins.UnitDimension != null)
            {
                string unitTypeName = ins.UnitDimensionName;
                if (string.Equals(unitTypeName, "Unitless"))
                {
                    return true;
                }
                string unit = propParameter.UnitValue;
                if (string.IsNullOrEmpty(unit))
                {
                    return false;
                }
                ins.UnitValue = GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitTypeName, unit);
            }

            return true;


        }

        /// <summary>
        /// Applies the same rule to the parameter's unit, but only when the parameter type is not
        /// Object and a parameter dimension name exists. The unit name comes from
        /// propParameter.ParameterUnit.
        /// </summary>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyParameter propParameter)
        {
            if (ins.Property.ParameterType != ValvariaValueType.Object && !string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
            {
                string unitTypeName = ins.Property.ParameterUnitDimensionName;
                if (string.Equals(unitTypeName, "Unitless"))
                {
                    return true;
                }
                string unit = propParameter.ParameterUnit;
                if (string.IsNullOrEmpty(unit))
                {
                    return false;
                }
                ins.ParameterUnitValue = GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitTypeName, unit);
            }

            return true;
        }

        /// <summary>
        /// A null or empty Method leaves whatever method the new instance already has.
        /// </summary>
        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropertyParameter propParameter)
        {
            if (!string.IsNullOrEmpty(propParameter.Method))
            {
                ins.Method = propParameter.Method;
            }
        }


        /// <summary>
        /// Writes propParameter's value into ins.Parameter according to the property's parameter
        /// type. The parameter is marked Defined only when the text parses; otherwise it keeps its
        /// earlier value and state. Types without a case here, such as Object, are left untouched.
        /// </summary>
        private static void SetGCPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropertyParameter propParameter)
        {
            ValvariaValueType paraType = ins.Property.ParameterType;
            switch (paraType)
            {
                case ValvariaValueType.Integer:
                    {
                        int intTemp = int.MinValue;
                        if (int.TryParse(propParameter.ParameterValue.ToString(), out intTemp))
                        {
                            ins.Parameter.IntegerValue = intTemp;
                            ins.Parameter.State = ValvariaValueState.Defined;
                        }
                        break;
                    }
                case ValvariaValueType.Real:
                    {
                        // ToString and double.TryParse both use the current culture. When there is
                        // both a parameter dimension name and a resolved ParameterUnitValue, the
                        // number is taken as being in that unit; otherwise it is stored as SI.
                        double doubleTemp = double.NaN;
                        if (double.TryParse(propParameter.ParameterValue.ToString(), out doubleTemp))
                        {
                            if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                            {
                                ins.Parameter.SetValueInUnits(doubleTemp, ins.ParameterUnitValue);
                            }
                            else
                            {
                                ins.Parameter.ValueSI = doubleTemp;
                            }
                            
                            ins.Parameter.State = ValvariaValueState.Defined;
                        }
                        break;
                    }
                case ValvariaValueType.String:
                    {
                        // String parameters read ParameterObjectValue rather than ParameterValue,
                        // and they are marked Defined without any parse check.
                        ins.Parameter.StringValue = propParameter.ParameterObjectValue.ToString();
                        ins.Parameter.State = ValvariaValueState.Defined;
                        break;
                    }

                case ValvariaValueType.Boolean:
                    {
                        bool bTemp = false;
                        if (bool.TryParse(propParameter.ParameterValue.ToString(), out bTemp))
                        {
                            ins.Parameter.BooleanValue = bTemp;
                            ins.Parameter.State = ValvariaValueState.Defined;
                        }
                        break;
                    }

                case ValvariaValueType.DateTime:
                    {
                        // TryParse overwrites the initial DateTime.Now in every case, and only a
                        // successful parse is stored on the parameter.
                        DateTime dTemp = DateTime.Now;
                        if (DateTime.TryParse(propParameter.ParameterValue.ToString(), out dTemp))
                        {
                            ins.Parameter.DateTimeValue = dTemp;
                            ins.Parameter.State = ValvariaValueState.Defined;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Resolves the PIMS CSV wizard view model by its registration name and passes the
        /// assay-name dictionary to it through the ShowWizard command. An empty dictionary only
        /// shows a warning and opens no wizard. A null view model also skips the wizard, with no
        /// message.
        /// </summary>
        public static void ExportAssaysToPIMSCSVFile(Dictionary<string, bool> nameCheckDic,IUnityContainer container)
        {
            var viewModel = container.Resolve<IValvariaViewModel>("VALVARIAGeneratePIMSCSVFileViewModel");
            if (nameCheckDic.Count == 0)
            {
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.MsgWarningOfExportAssaysToCSV, VALVARIAShellResource.Shell_ProductName);
            }
			
            if (viewModel != null && nameCheckDic.Count != 0)
            {
                viewModel.RunCommand("ShowWizard", nameCheckDic);
            }
        }

        /// <summary>
        /// Asks the user in a modal dialog which assays to export, writes one CSV per checked assay
        /// into the chosen folder as the assay name plus .csv, and reports the outcome once.
        /// Cancelling the dialog, leaving Export false or checking nothing returns without any
        /// message.
        /// </summary>
        public static void ExportAssaysToCSVFiles(Dictionary<string, bool> nameCheckDic, IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            var doc = unityContainer.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = doc.GetCurrentCase();

            VALVARIAAssaySelectionVM viewModel = new VALVARIAAssaySelectionVM(nameCheckDic, "{0}.csv");
            VALVARIAAssaySelectionDialog dlg = new VALVARIAAssaySelectionDialog(viewModel);

            dlg.ShowDialog();

            if (!viewModel.Export)
            {
                return;
            }

            List<string> checkedAssaysName = viewModel.GetCheckedAssayNames();
            if (checkedAssaysName.Count == 0)
            {
                return;
            }

            string fileLocation = viewModel.FileLocation;

            List<string> failedAssayNameList = new List<string>();

            foreach (string assayName in checkedAssaysName)
            {
                // Names not found in the current case are skipped and are not reported as
                // failures.
                IValvariaAssay assay = valvariaCase.FindAssay(assayName);
                if (assay == null)
                {
                    continue;
                }
                // The path is joined with a backslash, so FileLocation is used as a folder without
                // a trailing separator. The same {0}.csv pattern was given to the dialog view
                // model.
                if (!CreateCSVFromPropertyTableForAssay(assay, fileLocation + "\\" + string.Format("{0}.csv", assayName), unityContainer, eventAggregator))
                {
                    failedAssayNameList.Add(Path.GetFileName(assayName));
                }
            }

            if (failedAssayNameList.Count == 0)
            {
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.Text_ExportedSuccessfully, VALVARIAShellResource.Shell_ProductName);
            }
            else
            {
                // Each failed name is added with a leading space; for failures A and B the message
                // text is followed by " A B".
                string failedAssays = string.Empty;
                foreach (string assay in failedAssayNameList)
                {
                    failedAssays += " " + assay;
                }
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.Text_UpexportedAssays + failedAssays, VALVARIAShellResource.Shell_ProductName);
            }
        }

        /// <summary>
        /// Writes one assay's property table as CSV. Returns true when no exception occurred; any
        /// exception is shown in a message box and gives false, and the writer is closed in
        /// finally. The layout is a Name row, a Created row with the current local time, a header
        /// row of "Cpt" plus the column labels, then one row per component of the assay's fluid
        /// package. Every cell is written with its trailing comma, so rows end in a separator.
        /// </summary>
        public static bool CreateCSVFromPropertyTableForAssay(IValvariaAssay assay, string fileName, IUnityContainer container, IEventAggregator eventAggregator)
        {

            bool resultSuccessfully = false;
            // Boiling temperatures are written in kelvin, so the K unit is resolved once before
            // any rows are built.
            IValvariaUnitValue knownTemperatureUnit = container.Resolve<IValvariaUnitTable>().FindDimension("Temperature").FindValue("K");

            string csvSeparator = ",";
            StreamWriter csvWriter = null;
            try
            {
                // StreamWriter with append false truncates an existing file, so earlier content
                // does not survive.
                if (!File.Exists(fileName))
                {
                    File.Create(fileName).Dispose();
                }
                csvWriter = new StreamWriter(fileName, false, System.Text.Encoding.UTF8);

                string row = "Name" + "," + assay.Description.Name;
                csvWriter.WriteLine(row);
                row = "Created" + "," + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss");
                csvWriter.WriteLine(row);

                Dictionary<int, string> addedProperty = new Dictionary<int, string>();
                // addedProperty is filled with column index mapped to property description. Its
                // Values are walked below, one cell per entry, for every component row.
                row = "Cpt" + ","+ GetCSVPropertyNameList(assay, container, eventAggregator, ref addedProperty);
                
                csvWriter.WriteLine(row);
                IValvariaAssayRefsys fluidPkg = assay.RefsysFluidPkg;
                // Without a fluid package, or with an empty component list, only the three heading
                // rows are written and the export still counts as successful.
                if (fluidPkg != null && fluidPkg.Complist != null && fluidPkg.Complist.Count > 0)
                {
                    IValvariaPropertiesForCutsTable tableForCuts = assay.RefSYSPropertyTable;
                    HYSYSPropertyTableData hysysHelper = new HYSYSPropertyTableData(container, eventAggregator);
                    IValvariaComponentList valvariaCompList = container.Resolve<IValvariaComponentList>();
                    foreach (IRefsysComponent refsysComp in fluidPkg.Complist)
                    {
                        string strValue = string.Empty;
                        strValue += refsysComp.RefsysName + csvSeparator;
                        IValvariaCutDescription cutDes = null;
                        // A component with IsHypo set is matched to the cut whose upper
                        // temperature, read in the cut's own temperature unit, lies within TOL of
                        // the component's FBP.
                        if (refsysComp.IsHypo)
                        {
                            cutDes = tableForCuts.Cuts.Cuts.FirstOrDefault(p =>
                                {
                                    if (Math.Abs(refsysComp.FBP - p.UpperTemperature.GetValueInUnits(p.TemperatureUnit)) > VALVARIAPreDefineValue.TOL)
                                    {
                                        return false;
                                    }
                                    return true;
                                });
                            // If no cut matches and this is the package's last IsHypo component,
                            // the last cut is accepted when its lower temperature is within 0.001
                            // of the component's IBP; otherwise that component gets no row at all.
                            // Any other unmatched IsHypo component keeps cutDes null and gets a
                            // row of empty cells.
                            if ( cutDes == null && refsysComp == assay.RefsysFluidPkg.LastHypo()) 
                            {
                                IValvariaCutDescription tmpCutDes = tableForCuts.Cuts.Cuts.Last();
                                if (Math.Abs(refsysComp.IBP - tmpCutDes.LowerTemperature.GetValueInUnits(tmpCutDes.TemperatureUnit)) < 0.001) 
                                {
                                    cutDes = tmpCutDes;
                                }
                                else 
                                {
                                    continue;
                                }

                            }
                            
                        }

                        var tempUnitTable = container.Resolve<IValvariaUnitTable>();
                        var doc = container.Resolve<IValvariaDocument>();

                        var currentCase = doc.GetCurrentCase();
                        foreach (string propDesc in addedProperty.Values)
                        {
                            // This column is the one GetCSVPropertyNameList adds under the literal
                            // description, so its value is computed here rather than read from the
                            // property table.
                            if (String.Equals(propDesc, "Boiling Temperature"))
                            {
                                double bp = double.NaN;
                                if (refsysComp.IsHypo)
                                {
                                    if (cutDes == null)
                                    {
                                        strValue += csvSeparator;
                                        continue;
                                    }
                                    // When the cut's upper temperature in K is within TOL of
                                    // VALVARIAPreDefineValue.FBP, the assay's FinalBoilingPoint is
                                    // written instead of the cut bound.
                                    if (Math.Abs(cutDes.UpperTemperature.GetValueInUnits(knownTemperatureUnit) - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                                    {
                                        bp = assay.FinalBoilingPoint.GetValueInUnits(knownTemperatureUnit);
                                    }
                                    else
                                    {
                                        bp = cutDes.UpperTemperature.GetValueInUnits(knownTemperatureUnit);
                                    }
                                }
                                else
                                {
                                    // Components without IsHypo take the boiling point from the
                                    // component list by ValvariaName. If that lookup returns null,
                                    // the dereference throws and the catch below ends this assay's
                                    // export.
                                    bp = valvariaCompList.FindComponent(refsysComp.ValvariaName).BoilingPoint.GetValueInUnits(knownTemperatureUnit);
                                }
                                // Invariant culture keeps the decimal point as '.', so in locales
                                // that use a decimal comma a number is not split across cells by
                                // the comma separator.
                                strValue += bp.ToString(CultureInfo.InvariantCulture) + csvSeparator;
                            }
                            else
                            {
                                // The descriptions in addedProperty come from this same table, so
                                // the first instance with that description is found. If none were
                                // found, no cell would be appended for that column.
                                IValvariaPropertyInstance ins = assay.RefSYSPropertyTable.Properties.PropertyInstances.FirstOrDefault(p => p.Description == propDesc);
                                if (ins != null)
                                {
                                    if (refsysComp.IsHypo)
                                    {
                                        if (cutDes == null)
                                        {
                                            strValue += csvSeparator;
                                        }
                                        else
                                        {                            
                                            IValvariaPropertyValue propertyValue = tableForCuts[cutDes, ins];
                                            if (propertyValue != null && propertyValue.VType != ValvariaValueType.Object)
                                            {
                                                double tempValue = 0.0;
                                                if(string.IsNullOrEmpty(ins.Property.UnitDimensionName))
                                                {
                                                    tempValue = propertyValue.ValueSI;
                                                }
                                                else
                                                {
                                                    IValvariaUnitValue tempUnit = currentCase.CurrentUnits.GetUnitValueForDimension(ins.Property.UnitDimensionName);
                                                    // GetCSVPropertyUnit picks the export unit name from
                                                    // the dimension and property name; it is resolved in
                                                    // the unit table and the value is read in that unit.
                                                    string tempUnitName = GetCSVPropertyUnit(ins.Property.UnitDimensionName, ins.Property.Name);
                                                    tempUnit = tempUnitTable.FindDimension(ins.Property.UnitDimensionName).FindValue(tempUnitName);                                                    
                                                    tempValue = propertyValue.GetValueInUnits(tempUnit);
                                                    // CutYieldByMol is divided by 100 after unit
                                                    // conversion, so 12.5 becomes 0.125; a NaN value is
                                                    // left unchanged.
                                                    if (String.Equals(ins.Property.Name, "CutYieldByMol") && !Double.IsNaN(tempValue))
                                                    {
                                                     tempValue = tempValue/100.0;
                                                    }                                                    
                                                }
                                                
                                                // A value equal to the FEMPTY marker within TOL
                                                // becomes an empty cell. NaN does too, because
                                                // Math.Abs of a NaN difference never exceeds TOL.
                                                if (Math.Abs(tempValue - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                                                {
                                                    strValue += tempValue.ToString(CultureInfo.InvariantCulture) + csvSeparator;
                                                }
                                                else
                                                {
                                                    strValue += csvSeparator;
                                                }
                                            }
                                            else
                                            {
                                                strValue += csvSeparator;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a component without IsHypo, values come from
                                        // hysysHelper in the unit GetCSVPropertyUnit picks; a
                                        // component missing from the list gets an empty cell.
                                        IValvariaComponent cmp = valvariaCompList.FindComponent(refsysComp.ValvariaName);
                                        if (cmp == null)
                                        {
                                            strValue += csvSeparator;
                                        }
                                        else
                                        {
                                            double tempValue = double.NaN;
                                            string tpUnitFrom = GetCSVPropertyUnit(ins.Property.UnitDimensionName, ins.Property.Name);
                                            tempValue = hysysHelper.GetPureComponentPropertyValue(ins, cmp, container.Resolve<IValvariaUnitTable>(), tpUnitFrom);
                                            // For CutYieldByMol, the helper's property value is
                                            // replaced by the component's mole fraction from the
                                            // assay, divided by 100.
                                            if (String.Equals(ins.Property.Name, "CutYieldByMol"))
                                            {
                                                tempValue = hysysHelper.GetPureComponentMoleFractionValue(assay, refsysComp.ValvariaName)/100.0;
                                            }
                                            if (!Double.IsNaN(tempValue) && Math.Abs(tempValue - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                                            {
                                                strValue += tempValue.ToString(CultureInfo.InvariantCulture) + csvSeparator;
                                            }
                                            else
                                            {
                                                strValue += csvSeparator;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        csvWriter.WriteLine(strValue);
                    }
                }
                resultSuccessfully = true;
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName);
            }
            finally
            {
                if ( csvWriter != null)
                {
                    csvWriter.Close();
                }
            }
            return resultSuccessfully;
        }

        /// <summary>
        /// Builds the header labels that follow "Cpt" and records, for each label, the property
        /// description whose values fill that column, keyed by column index from 0. Every label
        /// ends in a comma. Keys are added with Dictionary.Add from 0 upward, so _AddedProperty
        /// must arrive without those keys, or the first clash throws.
        /// </summary>
        public static string GetCSVPropertyNameList(IValvariaAssay assay, IUnityContainer container, IEventAggregator eventAggregator, ref Dictionary<int, string> _AddedProperty)
        {
            string strValue = string.Empty;
            HYSYSPropertyTableData hysysHelper = new HYSYSPropertyTableData(container, eventAggregator);
            int i = 0;

            // When the table has a CutYieldByMol instance, the first two columns are Composition,
            // filled from that instance, and Boiling Temperature. That literal description tells
            // the CSV writer to compute boiling points itself.
            IValvariaPropertyInstance insCuts = assay.RefSYSPropertyTable.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "CutYieldByMol");
            if (insCuts != null)
            {
                strValue += "Composition" + ",";
                _AddedProperty.Add(i, insCuts.Description);
                ++i;
                strValue += "Boiling Temperature" + ",";
                _AddedProperty.Add(i, "Boiling Temperature");
                ++i;
            }
            foreach (IValvariaPropertyInstance ins in assay.RefSYSPropertyTable.Properties.PropertyInstances)
            {
                // The three cut-yield properties never get a column of their own; CutYieldByMol
                // appears only as Composition above.
                if (!String.Equals(ins.Property.Name, "CutYieldByMol") &&
                    !String.Equals("CutYieldByVol", ins.Property.Name) &&
                    !String.Equals("CutYieldByWt", ins.Property.Name))
                {
                    {
                        string propvalue = string.Empty;
                        string aspenName = string.Empty;
                        // Formula properties are labelled with their own name. Others get a label
                        // from FindHYSYSPropertyIDAndLabel through the ref propvalue, and an
                        // instance left with an empty label gets neither a column nor a dictionary
                        // entry.
                        if (ins!=null && ins.Property != null && ins.Property.IsFormula)
                        {
                            propvalue = ins.Property.Name;
                        }
                        else
                        {
                            hysysHelper.FindHYSYSPropertyIDAndLabel(ins, assay, ref aspenName, ref propvalue);
                        }

                        if (!string.IsNullOrEmpty(propvalue))
                        {
                            if (!string.IsNullOrEmpty(ins.Property.UnitDimensionName))
                            {
                                var doc = container.Resolve<IValvariaDocument>();
                                IValvariaUnitValue unitValue = doc.GetCurrentCase().CurrentUnits.GetUnitValueForDimension(ins.Property.UnitDimensionName);
                            }

                            // These properties are labelled with their property name, whatever
                            // label the lookup produced.
                            switch (ins.Property.Name)
                            {
                                case "BasicNitrogenByWt":
                                case "NickelByWt":
                                case "NitrogenByWt":
                                case "CopperByWt":
                                case "VanadiumByWt":
                                case "IronByWt":
                                    propvalue = ins.Property.Name;
                                    break;

                                case "SmokePt":
                                    propvalue = ins.Property.Name;
                                    break;
                            }

                            // If the label appears as a value in HysysPropAndAAMPropMapDic, it is
                            // replaced by the key of the first entry holding that value. When
                            // several keys share a value, the one met first in enumeration wins.
                            if (HysysPropAndAAMPropMap.HysysPropAndAAMPropMapDic.Values.ToList().Contains(propvalue))
                            {
                                foreach (var item in HysysPropAndAAMPropMap.HysysPropAndAAMPropMapDic)
                                {
                                    if (String.Equals(item.Value, propvalue))
                                    {
                                        propvalue = item.Key;
                                        break;
                                    }
                                }
                            }

                            // These four labels are rewritten with a double space after the carbon
                            // number; for example, "Pi C10 Wt Pct" becomes "Pi C10  Wt Pct".
                            switch (propvalue)
                            {
                                case "Pi C10 Wt Pct":
                                    propvalue = "Pi C10  Wt Pct";
                                    break;
                                case "Pi C11 Wt Pct":
                                    propvalue = "Pi C11  Wt Pct";
                                    break;
                                case "Pi C10 Vol Pct":
                                    propvalue = "Pi C10  Vol Pct";
                                    break;
                                case "Pi C11 Vol Pct":
                                    propvalue = "Pi C11  Vol Pct";
                                    break;
                            }

                            // The header label and the dictionary entry are added together, which
                            // keeps header column i paired with description i.
                            strValue += propvalue + ",";
                            _AddedProperty.Add(i, ins.Description);
                            ++i;
                        }
                    }
                }
            }
            return strValue;

        }

        #endregion
    }
}
