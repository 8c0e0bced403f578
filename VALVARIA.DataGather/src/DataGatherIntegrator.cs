/*
 * Adds a ribbon command that, when run, reads a fixed set of bulk properties for every assay in
 * each built-in library and writes one CSV file per library. Initialize must run before
 * GetUICommandList, because it creates the command that the ribbon button is bound to. On
 * execution, the Unity container supplies the library manager and the document. Values pass
 * through GeneratePropertyInstance and the utility validation into a nested dictionary. That
 * dictionary is then flattened into rows under a header shared by all libraries. GetInputTable is
 * a separate helper that gets or creates an assay's "Input" raw data table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

using Microsoft.Practices.Composite.Presentation.Commands;


namespace VALVARIA.DataGather
{
    public class DataGatherIntegrator : VALVARIABasicPlugIn
    {
       

        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Property names requested from each assay's detail properties; GeneratePropertyInstance
        /// turns these 14 names into 16 instances, because KinematicViscosity is expanded to three
        /// parameter values.
        /// </summary>
        private List<string> propnames = new List<string>() { "CutYieldByVol",
                                                            "SulfurByWt",
                                                            "StdLiquidDensity",
                                                            "NitrogenByWt",
                                                            "ParaffinsByWt",
                                                            "AromByWt",
                                                            "NaphthenesByWt",
                                                            "TotalAcidNumber",
                                                            "ConradsonCarbonByWt",
                                                            "VanadiumByWt",
                                                            "CopperByWt",
                                                            "NickelByWt",
                                                            "MagnesiumByWt",
                                                            "KinematicViscosity"};

        public DataGatherIntegrator(IUnityContainer container,
                                            IEventAggregator eventAggregator)
        {

            //Initalize Properties
            this.UnityContainer = container;
            this.EventAggregator = eventAggregator;


            //Initialize Messages Variables
            this.Error = false;
        }

        #region Public Properties

        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                _eventAggregator = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the command before the host asks for UI commands, and always reports success.
        /// </summary>
        public override bool Initialize(object args)
        {

            InitializeCommands();

            return true;
        }
        public override void Exit()
        {


        }
        /// <summary>
        /// Returns a single command that places a "GatherData" button in the "Data" group of the
        /// home tab.
        /// </summary>
        public override IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            string descriptions = "DataGather";


            List<IValvariaPlugInCommand> comand = new List<IValvariaPlugInCommand>();

            IValvariaPlugInCommand command = new ValvariaPlugInCommand();

            command.TabItemName = "VALVARIATabHome";
            command.GroupItemName = "Data";
            command.ControlItemName = "GatherData";
            // Binds the ribbon button to the gather routine. GatherDataCommand is null until
            // Initialize has run.
            command.ImplementCommand = GatherDataCommand;
            command.sToolTip = descriptions;
            comand.Add(command);

            return comand;

        }
        #endregion

        #region Private Methods

        public void InitializeCommands()
        {
           
            // Execution is never blocked, since CanExecuteGatherDataCommand returns true
            // unconditionally.
            this.GatherDataCommand = new DelegateCommand<object>(ExecuteGatherDataCommand, CanExecuteGatherDataCommand);
     
        }

        private ICommand GatherDataCommand { get; set; }

        /// <summary>
        /// Collects values for every built-in library, then writes one CSV per library; nothing is
        /// read or written when no library manager can be resolved.
        /// </summary>
        private void ExecuteGatherDataCommand(object args)
        {

            IValvariaAssayLibraryManager library_manager = _container.Resolve<IValvariaAssayLibraryManager>();

            if (library_manager == null)
            {
                return;
            }


            IValvariaDocument document = _container.Resolve<IValvariaDocument>();

            

            // build-in library
            IEnumerable<string> libraries = VALVARIALibraryConfiguration.GetBuildInLibraryNames();
            //< LibraryName, List<Dictionary<AssayName, Dictionary<PropName, propValue> > > >

            Dictionary<string, List<Dictionary<string, Dictionary<string, double> > > > librayToAssayPropertyDictionary = new Dictionary<string, List<Dictionary<string, Dictionary<string, double>>>>();


            // Each library contributes a list holding one single-entry dictionary per assay read,
            // keyed by assay name.
            foreach (string librarayName in libraries)
            {
                IValvariaAssayLibrary lib = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(library_manager, librarayName);
                int numOfAssays = lib.AssayCount;

                List<Dictionary<string, Dictionary<string, double>>> assayPropDictionary = new List<Dictionary<string, Dictionary<string, double>>>();
                List<string> assayNames = lib.AssayNames.ToList();
                int i = 0;

                foreach (string assayname in assayNames)
                {
                    // In a 32-bit process only assays at zero-based positions 402 through 800 of
                    // AssayNames are read, so a library of 1000 assays yields at most 399 entries;
                    // in a 64-bit process every assay is read.
                    if (Environment.Is64BitProcess == false)
                    {
                        if (i > 800 || i <= 401)
                        {
                            i++;
                            continue;
                        }
                    }
                    IValvariaAssayDescription des = lib.AssayDescription(assayname);
                    IValvariaCase document_case = document.GetCurrentCase();

                    Dictionary<string, Dictionary<string, double>> valuepairs = new Dictionary<string, Dictionary<string, double>>();
                    Dictionary<string, double> propvalue = new Dictionary<string, double>();


                    // Each property instance is evaluated as a bulk value and validated against
                    // the current case's units; null results are left out, so an assay's
                    // dictionary holds only the properties that produced a value.
                    try
                    {
                        foreach (IValvariaPropertyInstance props in GeneratePropertyInstance(des, propnames))
                        {
                            double? value = VALVARIAUtility.GetValidateValue(des.DetailBulkValue(props), props, document_case.CurrentUnits);
                            if (value != null)
                            {
                                propvalue.Add(props.Description, (double)value);
                            }

                        }
                        
                    }
                    catch (Exception exc)
                    {
                        // On any exception the position and message are shown and the rest of this
                        // library's assays are skipped; assays read before it are kept, and the
                        // library is still added below.
                        MessageBox.Show(i.ToString());
                        MessageBox.Show(exc.Message);
                        break;
                        
                    }

         


                    valuepairs.Add(assayname, propvalue);
                    // The assay is removed from the current case once its values have been copied.
                    document_case.RemoveAssay(assayname);
                    assayPropDictionary.Add(valuepairs);

                    i++;

                }

                librayToAssayPropertyDictionary.Add(librarayName, assayPropDictionary);
            }



            // Union of property descriptions across all libraries, in first-seen order; it fixes
            // the column order for every file.
            List<string > propNames = new List<string>();
            foreach (var libraryName in librayToAssayPropertyDictionary.Keys)
            {
                foreach (var assayValues in librayToAssayPropertyDictionary[libraryName])
                {
                    foreach (var propertyValues in assayValues.Values)
                    {
                        foreach (var x in propertyValues.Keys)
                        {
                            if (!propNames.Contains(x))
                            {
                                propNames.Add(x);
                            }
                        }
                        
                    }
                    
                }
                
            }


            // The header and every row end with a trailing comma, because each field is appended
            // followed by a comma.
            StringBuilder header = new StringBuilder();
            header.Append("AssayName,");
            foreach (var x in propNames)
            {
                header.Append(x + ",");
            }

            // Every library file gets the same header, so columns line up across files even where
            // a library lacks some properties.
            foreach(string libnames in librayToAssayPropertyDictionary.Keys)
            {
                List<string> fileRows = new List<string>();


                fileRows.Add(header.ToString());
                foreach (var assayValues in librayToAssayPropertyDictionary[libnames])
                {
                    foreach (var tempAssayName in assayValues.Keys)
                    {

                        // The assay name is written in double quotes; values then follow in
                        // propNames order.
                        StringBuilder sb = new StringBuilder("\"" + tempAssayName + "\"" + ",");


                        foreach (var names in propNames)
                        {
                            Dictionary<string, double> assayProps = assayValues[tempAssayName];


                            // A missing property leaves an empty cell: with columns [A, B] and
                            // only B = 0.85, the row is "X",,0.85, and invariant culture keeps the
                            // decimal point as a period regardless of the user's locale.
                            if (assayProps.ContainsKey(names))
                            {
                                double val = assayProps[names];
                                sb.Append(val.ToString(CultureInfo.InvariantCulture) + ",");

                            }
                            else
                            {
                                sb.Append(",");
                            }
                            

                           
                        }

                        fileRows.Add(sb.ToString());
                    }
                    
                }

                // The path is relative to the process's current directory, and an existing file of
                // the same name is overwritten.
                System.IO.File.WriteAllLines(libnames + ".csv", fileRows.ToArray());
            }
            

        }


        /// <summary>
        /// Builds one instance per name, except KinematicViscosity, which yields three instances
        /// with the parameter's ValueSI set to 20, 50 and 100; the instance created first for that
        /// name is not added.
        /// </summary>
        private List<IValvariaPropertyInstance> GeneratePropertyInstance(IValvariaAssayDescription assayDescription, List<string> propnames)
        {

            List<IValvariaPropertyInstance> props = new List<IValvariaPropertyInstance>();
            foreach (string name in propnames)
            {
                IValvariaPropertyInstance prop = assayDescription.DetailProperties.CreatePropertyInstance(name);

                if (String.Equals("KinematicViscosity", name))
                {
                    prop = assayDescription.DetailProperties.CreatePropertyInstance(name);
                    prop.Parameter.ValueSI = 20.0;
                    props.Add(prop);
                    prop = assayDescription.DetailProperties.CreatePropertyInstance(name);
                    prop.Parameter.ValueSI = 50.0;
                    props.Add(prop);
                    prop = assayDescription.DetailProperties.CreatePropertyInstance(name);
                    prop.Parameter.ValueSI = 100.0;
                    props.Add(prop);
                }
                else
                {
                    props.Add(prop);
                }

            }
            return props;

        }




        /// <summary>
        /// Returns the assay's existing "Input" raw data table, or creates it and fills it by
        /// merging in the assay's merged raw data; returns null when assay is null.
        /// </summary>
        public IValvariaPropertiesForCutsTable GetInputTable(IValvariaAssay assay)
        {
            IValvariaPropertiesForCutsTable inputTab = null;
            if (assay != null)
            {
                if (assay.namedRawDataCuts.ContainsKey("Input"))
                {
                    inputTab = assay.namedRawDataCuts["Input"];
                }
                else
                {
                    inputTab = assay.CreateRawDataTable("Input");
                    inputTab.MergeAndOverwrite(assay.MergedRawData);
                }
            }
            return inputTab;
        }

        private bool CanExecuteGatherDataCommand(object args)
        {
            return true;
        }

        #endregion





    }

}
