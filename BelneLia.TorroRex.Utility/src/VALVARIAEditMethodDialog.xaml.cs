/*
 * Lets the user browse, add, edit and delete user-defined methods, each either a formula string or
 * a non-formula method with a dictionary of independent property instances, and reports on closing
 * which methods were added, changed or removed. The constructor copies the incoming method list
 * into a working dictionary and a formula-only snapshot, and fills the combo box with the names.
 * One shared editor data object, the view model's CommonControlData, shows whichever method is
 * selected: the selection handler writes the outgoing method back from it and loads the incoming
 * one into it. OK checks the editor and may add its contents as a new method. It then compares the
 * working dictionary with the snapshot and fills the public added, modified and removed lists.
 */
namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Interaction logic for VALVARIAEditMethodDialog.xaml
    /// </summary>
    public partial class VALVARIAEditMethodDialog : Window
    {
        /// <summary>
        /// Working copy keyed by method name. Add, delete, selection changes and OK all write here,
        /// and OK compares it against the snapshot.
        /// </summary>
        private Dictionary<string, MethodData> _methodDatas = new Dictionary<string, MethodData>();

        /// <summary>
        /// Snapshot taken in the constructor. It holds only the formula flag and formula text, with
        /// no independent properties, so the comparison on OK can see formula changes, additions
        /// and removals and nothing else.
        /// </summary>
        private Dictionary<string, MethodData> _originalMethodDatas =
            new Dictionary<string, MethodData>();

        private VALVARIANewMethodDialogData _ViewModel;

        /// <summary>
        /// The oc defined methods name.
        /// </summary>
        public ObservableCollection<string> _methodsName = new ObservableCollection<string>();

        /// <summary>
        /// The routed command.
        /// </summary>
        private readonly RoutedCommand _OKCommand = new RoutedCommand("OK", typeof(VALVARIANewPropertyMethodCommonControl));

        /// <summary>
        /// Names whose formula text differs from the snapshot. Filled by CompareWithOriginalData
        /// when OK gets past its checks.
        /// </summary>
        public List<string> ModifiedMethod = new List<string>();

        /// <summary>
        /// Names in the working dictionary that are not in the snapshot, filled at the same point.
        /// </summary>
        public List<string> AddedMethod = new List<string>();

        /// <summary>
        /// Names in the snapshot that are no longer in the working dictionary, filled at the same
        /// point.
        /// </summary>
        public List<string> RemovedMethod = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAEditMethodDialog"/> class.
        /// </summary>
        public VALVARIAEditMethodDialog()
        {
            // Must run before InitializeOKCommand, which uses the btn_OK element that
            // InitializeComponent creates.
            this.InitializeComponent();
            this.InitializeOKCommand();
            this.Loaded += this.MethodDialog_Loaded;
        }

        /// <summary>
        /// The valvaria edit method dialog_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MethodDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the shared editor control into its method mode whenever the window raises
            // Loaded.
            this.NewMethodCommonCtrl.SetMode("Method");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAEditMethodDialog"/> class.
        /// </summary>
        /// <param name="vm">
        /// The VALVARIANewMethodDialogData.
        /// </param>
        public VALVARIAEditMethodDialog(VALVARIANewMethodDialogData vm)
            : this()
        {
            this.ViewModel = vm;
            this.DataContext = this.ViewModel;
            // Hands the editor control the container and the same CommonControlData object that
            // this dialog reads and writes, so both work on one instance.
            this.NewMethodCommonCtrl.Initialize(vm.CommonControlData.UnityContainer, vm.CommonControlData);

            // Must be set before the loop below, because AddIndependentPropertyInstance and
            // CurrentCase resolve their services from this container.
            this.UnityContainer = vm.CommonControlData.UnityContainer;

            //fill up added methods info
            foreach (VALVARIAUserDefinedMethod method in vm.PropertyData.UserMethodLst)
            {
                // Built for every listed method, even one whose name is already taken; in that
                // case the name check below discards it.
                var independentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();

                //fill up independent property list of a method
                foreach (VALVARIAFormulaIndependentProperty indeProp in method.MethodIndependentPropLst)
                {
                    // Turns each stored independent property back into a live property instance.
                    // The callee skips entries whose property name is unknown or whose key is
                    // already present.
                    this.AddIndependentPropertyInstance(
                                    indeProp.PropertyName,
                                    indeProp.PropertyUnit,
                                    indeProp.PropertyParameterValue,
                                    indeProp.PropertyParameterUnit,
                                    indeProp.PropertyMethod,
                                    indeProp.IBP,
                                    indeProp.FBP,
                                    indeProp.CutTemperatureUnit,
                                    independentPropertyDic);
                }

                //Combobox contents
                if (!this.MethodsName.Contains(method.MethodName))
                {
                    // Only the first method with a given name is kept; later methods with the same
                    // name add nothing to the list or to either dictionary.
                    this.MethodsName.Add(method.MethodName);
                    // The formula text is kept only for formula methods; a non-formula method
                    // stores an empty string even if the source has text.
                    this._methodDatas.Add(
                                    method.MethodName,
                                    new MethodData
                                    {
                                        IsFormular = method.IsFormular,
                                        Formular = method.IsFormular ? method.MethodFormula : string.Empty,
                                        IndependentPropertyDic = independentPropertyDic
                                    });
                    // The snapshot gets its own MethodData objects, so later edits to the working
                    // entries leave it unchanged.
                    this._originalMethodDatas.Add(
                                    method.MethodName,
                                    new MethodData
                                    {
                                        IsFormular = method.IsFormular,
                                        Formular = method.IsFormular ? method.MethodFormula : string.Empty,
                                    });
                }
            }

            // Because the collection is observable, names added or removed later show up in the
            // combo box.
            this.Methods.ItemsSource = this.MethodsName;
            // Opens the dialog on the first method in the list.
            this.Methods.SelectedIndex = 0;
        }

        /// <summary>
        /// Set from the view model in the constructor; it stays null when only the parameterless
        /// constructor is used.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Resolved from the container on each read rather than cached, so it follows the
        /// document's current case; null when no container is set.
        /// </summary>
        public IValvariaCase CurrentCase
        {
            get
            {
                if (this.UnityContainer != null)
                {
                    return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                }

                return null;
            }
        }

        /// <summary>
        /// Add Independent Property Instance
        /// </summary>
        /// <param name="sIndepPropName">
        /// Independent Prop Name
        /// </param>
        /// <param name="sIndepPropUnit">
        /// Independent Prop Unit
        /// </param>
        /// <param name="sIndepPropParamVal">
        /// Independent Prop Param Val
        /// </param>
        /// <param name="sIndepPropParamUnit">
        /// Independent Prop Param Unit
        /// </param>
        /// <param name="sIndepPropMethod">
        /// The sIndepPropMethod
        /// </param>
        /// <param name="sIndepIbp">
        /// The sIndepIbp
        /// </param>
        /// <param name="sIndepFbp">
        /// The sIndepFbp
        /// </param>
        /// <param name="sIndepCutTemperatureUnit">
        /// The sIndepCutTemperatureUnit
        /// </param>
        /// <param name="_IndependentPropertyDic">
        /// The IndependentPropertyDic
        /// </param>
        public void AddIndependentPropertyInstance(
                        string sIndepPropName,
                        string sIndepPropUnit,
                        string sIndepPropParamVal,
                        string sIndepPropParamUnit,
                        string sIndepPropMethod,
                        string sIndepIbp,
                        string sIndepFbp,
                        string sIndepCutTemperatureUnit,
                        Dictionary<string, IValvariaPropertyInstance> _IndependentPropertyDic)
        {
            IValvariaUnitTable unitTable = this.UnityContainer.Resolve<IValvariaUnitTable>();
            // The key is built from all eight inputs. For example, name P, unit u, value 10,
            // parameter unit t, method m, IBP a, FBP b and cut unit c give "[P(u:10:t:m:a:b:c)]".
            // Two calls that differ in any part produce separate entries.
            string propInstKey = "[" + sIndepPropName + "(" + sIndepPropUnit + ":" + sIndepPropParamVal + ":" + sIndepPropParamUnit + ":" + sIndepPropMethod + ":" + sIndepIbp + ":" + sIndepFbp + ":" + sIndepCutTemperatureUnit + ")]";
            // A property already added with exactly these settings is left as is, so a repeated
            // call adds nothing.
            if (_IndependentPropertyDic.ContainsKey(propInstKey))
            {
                return;
            }

            var propInstList = this.UnityContainer.Resolve<IValvariaPropertyInstanceList>();
            var groupList = this.UnityContainer.Resolve<IValvariaPropertyList>().GroupList;
            // Names not found in the property groups are dropped without a message, so the method
            // loses that property.
            if (VALVARIAUtility.GetPropertyByName(sIndepPropName, groupList.Groups) == null)
            {
                return;
            }

            //Create the property instance
            var propInst = propInstList.CreatePropertyInstance(this.CurrentCase, sIndepPropName);

            //set the indep prop unit
            if (!string.IsNullOrEmpty(propInst.UnitDimensionName) && !propInst.UnitValue.Name.Equals(sIndepPropUnit))
            {
                // Only properties with a unit dimension get a unit, and only when it differs from
                // the unit the instance was created with.
                propInst.UnitValue = unitTable.FindDimension(propInst.UnitDimensionName).FindValue(sIndepPropUnit);
            }

            //set the indep prop ref temp
            if (propInst.Parameter != null)
            {
                double paramValue;
                // This property takes an integer parameter. An integer string sets it; any other
                // text, such as OFF or 2.5, leaves the parameter at its created value.
                if (sIndepPropName.Equals("CuStripCorrosion"))
                {
                    int intParamVal;

                    //try setting to integer; fails if value is "OFF" or a double
                    if (int.TryParse(sIndepPropParamVal, out intParamVal))
                    {
                        propInst.Parameter.IntegerValue = intParamVal;
                    }
                }
                else if (double.TryParse(sIndepPropParamVal, out paramValue))
                {
                    // A value that parses as a number with the current culture's format is
                    // converted from its unit when one is given.
                    if (!string.IsNullOrEmpty(sIndepPropParamUnit))
                    {
                        //first assume the param unit is a temp unit
                        var unitValue = unitTable.FindDimension("Temperature").FindValue(sIndepPropParamUnit);

                        //if not a temp unit than assume param unit is a percent unit
                        if (unitValue == null)
                        {
                            // Fallback lookup: a unit name that is not known as a temperature is
                            // looked up as a percent.
                            unitValue = unitTable.FindDimension("Percent").FindValue(sIndepPropParamUnit);
                        }

                        // The number is read as being in that unit and stored through the
                        // parameter's own unit conversion.
                        propInst.Parameter.SetValueInUnits(paramValue, unitValue);
                    }
                    else
                    {
                        // With no unit, the number is taken to be already in SI units.
                        propInst.Parameter.ValueSI = paramValue;
                    }
                }
                else
                {
                    // Text that is not a number, for example OFF, is kept as the parameter's
                    // string value.
                    propInst.Parameter.StringValue = sIndepPropParamVal;
                }
            }

            //set independent prop method
            if (!string.IsNullOrEmpty(sIndepPropMethod))
            {
                // An empty method string leaves the method the new instance was created with.
                propInst.Method = sIndepPropMethod;
            }

            // Added only after all settings are applied, under the key built above.
            _IndependentPropertyDic.Add(propInstKey, propInst);
        }

        public VALVARIANewMethodDialogData ViewModel
        {
            get
            {
                return this._ViewModel;
            }

            set
            {
                this._ViewModel = value;
            }
        }

        public Dictionary<string, MethodData> MethodDatas
        {
            get
            {
                return this._methodDatas;
            }

            set
            {
                this._methodDatas = value;
            }
        }

        public Dictionary<string, MethodData> OriginalMethodDatas
        {
            get
            {
                return this._originalMethodDatas;
            }

            set
            {
                this._originalMethodDatas = value;
            }
        }

        public ObservableCollection<string> MethodsName
        {
            get
            {
                return this._methodsName;
            }

            set
            {
                this._methodsName = value;
            }
        }

        /// <summary>
        /// The button ok_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // OK takes one of four paths, chosen by the combo selection and the editor's name. It
            // saves the edited method in place, or offers to add the editor's name as a new
            // method, or rejects a formula that has no name, or closes with nothing to save. Each
            // path that gets through then runs the comparison below.
            string methodSelected = string.Empty;

            //Optional check because there could be null select value
            if (this.Methods.SelectedValue != null)
            {
                methodSelected = this.Methods.SelectedValue.ToString();
            }

            //update _methodName for method widget
            if (!string.IsNullOrEmpty(methodSelected) && this.MethodDatas.ContainsKey(methodSelected))
            {
                //update if method selected is current user control Methods name or user control Methods name is empty string
                if (methodSelected.Equals(this.ViewModel.CommonControlData.MethodName) || string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName))
                {
                    //method name is empty or formulae string is empty, do not close dialog
                    if (this.ViewModel.CommonControlData.IsFormula && string.IsNullOrEmpty(this.ViewModel.CommonControlData.FormulaString))
                    {
                        // Formula mode with no formula text keeps the dialog open.
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_EmptyFormulaExpression, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    //Check balance of brackets before closing dialog
                    if (this.ViewModel.CommonControlData.IsFormula && !this.NewMethodCommonCtrl.ViewModel.IsValidformula())
                    {
                        // IsValidformula alone decides here; this handler shows no message of its
                        // own for an invalid formula.
                        return;
                    }

                    // Reached when a method is selected but the editor's name is empty. The edit
                    // cannot be stored without a key, so the dialog stays open.
                    if (string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName))
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageMethodBlankName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    //set user control value to viewmodel
                    this.MethodDatas[this.ViewModel.CommonControlData.MethodName].IsFormular = this.ViewModel.CommonControlData.IsFormula;
                    // Writes the editor back to the entry under its name. A non-formula method
                    // gets empty formula text, and the editor's property dictionary object itself,
                    // not a copy, is stored.
                    if (this.ViewModel.CommonControlData.IsFormula)
                    {
                        this.MethodDatas[this.ViewModel.CommonControlData.MethodName].Formular = this.ViewModel.CommonControlData.FormulaString;
                    }
                    else
                    {
                        this.MethodDatas[this.ViewModel.CommonControlData.MethodName].Formular = string.Empty;
                    }

                    this.MethodDatas[this.ViewModel.CommonControlData.MethodName].IndependentPropertyDic = this.ViewModel.CommonControlData.IndependentPropertyDic;
                }
                else
                {
                    // The editor holds a name different from the selected method, so its contents
                    // are offered as a new method rather than overwriting the selected one.
                    if (!string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName))
                    {
                        string messageAddMethod = string.Format(VALVARIABasicScreensResource.MessageAddMethod, this.ViewModel.CommonControlData.MethodName);
                        MessageBoxResult dlgres = MessageBoxResult.Yes;
                        // When IsFromRecut is set, no question is asked and the answer counts as
                        // Yes.
                        if (!this.ViewModel.IsFromRecut)
                        {
                            dlgres = MessageBox.Show(messageAddMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                        }

                        // Answering No skips the add but still closes the dialog through the code
                        // below, so the editor's contents are not stored.
                        if (dlgres == MessageBoxResult.Yes)
                        {
                            // A failed add keeps the dialog open: duplicate or blank name, empty
                            // formula text, or an invalid formula. AddMethod has already shown any
                            // message it gives.
                            if (!(this.AddMethod()))
                            {
                                return;
                            }
                        }

                    }
                }
            }
            else if (!string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName))
            {
                //propname wasn't on the list yet, a message appears for the user to confirm adding the method
                string messageAddMethod = string.Format(VALVARIABasicScreensResource.MessageAddMethod, this.ViewModel.CommonControlData.MethodName);
                // Runs when the selection does not name a stored method but the editor has a name,
                // for example after every method was deleted. The flow matches the add path above,
                // including IsFromRecut counting as Yes.
                MessageBoxResult dlgres = MessageBoxResult.Yes;
                if (!this.ViewModel.IsFromRecut)
                {
                    dlgres = MessageBox.Show(messageAddMethod, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                if (dlgres == MessageBoxResult.Yes)
                {
                    if (!(this.AddMethod()))
                    {
                        return;
                    }
                }
            }
            else if (string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName) && this.ViewModel.CommonControlData.IsFormula && !string.IsNullOrEmpty(this.ViewModel.CommonControlData.FormulaString))
            {
                // A formula typed without a name cannot be stored, so the dialog stays open. With
                // no name and no formula, OK just goes on to close.
                MessageBox.Show(VALVARIABasicScreensResource.MessageMethodBlankName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Runs once per OK that passes the checks, since the dialog closes right after.
            this.CompareWithOriginalData();

            // Additions alone produce no notice; only removals and modifications are reported.
            if (this.RemovedMethod.Count > 0 || this.ModifiedMethod.Count > 0)
            {
                string msg = string.Empty;
                string removedMsg = string.Empty;
                string modifiedMsg = string.Empty;

                foreach (var e1 in this.RemovedMethod)
                {
                    if (string.IsNullOrEmpty(removedMsg))
                    {
                        removedMsg = VALVARIABasicScreensResource.Msg_RemoveMsg;
                    }
                    // Each name is followed by a comma, and the header text is placed only before
                    // the first one.
                    removedMsg += e1 + ",";
                }

                foreach (var e2 in this.ModifiedMethod)
                {
                    if (string.IsNullOrEmpty(modifiedMsg))
                    {
                        // The modified part starts with a different header when a removed part
                        // comes before it.
                        modifiedMsg = string.IsNullOrEmpty(removedMsg) ? VALVARIABasicScreensResource.Msg_ModifyMsg1 : VALVARIABasicScreensResource.Msg_ModifyMsg2;
                    }
                    modifiedMsg += e2 + ",";
                }

                // Example: removed X and Y and modified Z give Msg_RemoveMsg + "X,Y,)" followed by
                // Msg_ModifyMsg2 + "Z,)", which is then placed into Msg_EditMethodDeclare.
                if (!string.IsNullOrEmpty(removedMsg))
                {
                    removedMsg += ")";
                    msg = removedMsg;
                }
                if (!string.IsNullOrEmpty(modifiedMsg))
                {
                    modifiedMsg += ")";
                    msg += modifiedMsg;
                }

                MessageBox.Show(string.Format(VALVARIABasicScreensResource.Msg_EditMethodDeclare, msg), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
            }

            // A DialogResult of true makes ShowDialog return true.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Puts each name into at most one list. A kept name whose formula text changed goes into
        /// ModifiedMethod, a new name into AddedMethod and a deleted name into RemovedMethod. A
        /// kept name with equal text goes into none. The lists are appended to, never cleared.
        /// </summary>
        private void CompareWithOriginalData()
        {
            foreach (KeyValuePair<string, MethodData> item in this.MethodDatas)
            {
                if (this.OriginalMethodDatas.ContainsKey(item.Key))
                {
                    // Compares formula text only, ordinally. A change of the formula flag or of
                    // the independent properties that leaves the text the same is not counted.
                    if(!string.Equals(this.OriginalMethodDatas[item.Key].Formular, item.Value.Formular))
                    {
                        this.ModifiedMethod.Add(item.Key);
                    }
                }
                else
                {
                    this.AddedMethod.Add(item.Key);
                }
            }

            // The second pass, over the snapshot, finds names that were removed from the working
            // dictionary.
            foreach (KeyValuePair<string, MethodData> oitem in this.OriginalMethodDatas)
            {
                if (!this.MethodDatas.ContainsKey(oitem.Key))
                {
                    this.RemovedMethod.Add(oitem.Key);
                }
            }
        }

        /// <summary>
        /// The button cancel_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false; the working dictionary is not rolled back and keeps any
            // edits already made.
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored here. On failure AddMethod has already shown any message, and
            // the dialog stays open either way.
            this.AddMethod();
        }

        /// <summary>
        /// Adds the editor's contents as a new method under the editor's name, or returns false
        /// with nothing changed when a check fails. The checks run in this order: name already
        /// used, blank name, formula mode with empty text, invalid formula.
        /// </summary>
        private bool AddMethod()
        {
            //Newly added methods can't use existing method's name
            if (this.MethodDatas.ContainsKey(this.ViewModel.CommonControlData.MethodName))
            {
                MessageBox.Show(VALVARIABasicScreensResource.MessageMethodNameExisted, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            if (string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName))
            {
                MessageBox.Show(VALVARIABasicScreensResource.MessageMethodBlankName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            if (this.ViewModel.CommonControlData.IsFormula && string.IsNullOrEmpty(this.ViewModel.CommonControlData.FormulaString))
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_EmptyFormulaExpression, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            // IsValidformula on the editor control's own view model decides whether the formula is
            // valid.
            if (this.ViewModel.CommonControlData.IsFormula && !this.NewMethodCommonCtrl.ViewModel.IsValidformula())
            {
                return false;
            }

            if (this.MethodDatas.ContainsKey(this.ViewModel.CommonControlData.MethodName))
            {
                this.MethodDatas[this.ViewModel.CommonControlData.MethodName].IsFormular = this.ViewModel.CommonControlData.IsFormula;
                if (this.MethodDatas[this.ViewModel.CommonControlData.MethodName].IsFormular)
                {
                    this.MethodDatas[this.ViewModel.CommonControlData.MethodName].Formular = this.ViewModel.CommonControlData.FormulaString;
                }

                this.MethodDatas[this.ViewModel.CommonControlData.MethodName].IndependentPropertyDic = this.ViewModel.CommonControlData.IndependentPropertyDic;
            }
            else
            {
                // The new entry shares the editor's property dictionary object; the formula text
                // is stored only in formula mode.
                this.MethodDatas.Add(this.ViewModel.CommonControlData.MethodName, new MethodData
                {
                    IsFormular = this.ViewModel.CommonControlData.IsFormula,
                    Formular = this.ViewModel.CommonControlData.IsFormula ? this.ViewModel.CommonControlData.FormulaString : string.Empty,
                    IndependentPropertyDic = this.ViewModel.CommonControlData.IndependentPropertyDic
                });

                // Adding to the bound collection puts the name into the combo box. Selecting it
                // makes the new method the current one, so the editor's name now matches the
                // selection.
                this.MethodsName.Add(this.ViewModel.CommonControlData.MethodName);
                this.Methods.SelectedValue = this.ViewModel.CommonControlData.MethodName;
            }

            return true;
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no name is selected.
            if (this.Methods.SelectedValue != null && !string.IsNullOrEmpty(this.Methods.SelectedValue.ToString()))
            {
                string methodSelected = this.Methods.SelectedValue.ToString();

                // Removed from the dictionary before the list, so a selection change raised by
                // removing the item finds no entry and does not write the editor back into it.
                this.MethodDatas.Remove(methodSelected);
                this.MethodsName.Remove(methodSelected);

                // Moves to the first remaining method. On OK, the deleted name is reported in
                // RemovedMethod if it was in the snapshot.
                this.Methods.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Keeps the shared editor in step with the combo box. First it saves the method being left
        /// from the editor, then it loads the method being entered into the editor.
        /// </summary>
        private void Methods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // a item is removed
            if (e.RemovedItems.Count > 0)
            {
                string oldmethod = e.RemovedItems[0].ToString();
                if (this.MethodDatas.ContainsKey(oldmethod))
                {//Just when the current Methods in Methods combobox which means Methods filled in user control if from this combobox, oldmethod==user control Methods
                    // The editor is written back only when it still holds the outgoing method's
                    // name. If the user typed another name, the editor's contents belong to that
                    // name and the outgoing entry stays as it was.
                    if (oldmethod.Equals(this.ViewModel.CommonControlData.MethodName))
                    {
                        // Saved before validation, so even an empty or invalid formula is stored
                        // in the entry.
                        this.MethodDatas[oldmethod].IndependentPropertyDic = this.ViewModel.CommonControlData.IndependentPropertyDic;
                        this.MethodDatas[oldmethod].IsFormular = this.ViewModel.CommonControlData.IsFormula;
                        if (this.ViewModel.CommonControlData.IsFormula)
                        {
                            this.MethodDatas[oldmethod].Formular = this.ViewModel.CommonControlData.FormulaString;
                            if (string.IsNullOrEmpty(this.ViewModel.CommonControlData.FormulaString))
                            {
                                MessageBox.Show(
                                    VALVARIABasicScreensResource.Msg_EmptyFormulaExpression,
                                    VALVARIAShellResource.Shell_ProductName,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                                // The selection is set back to the outgoing method through the
                                // dispatcher, after this handler finishes, so the user returns to
                                // the method with the empty formula. By then the incoming method
                                // has already been loaded below.
                                this.Dispatcher.BeginInvoke(
                                    new Action(
                                        () =>
                                        {
                                            this.Methods.SelectedValue = oldmethod;
                                        }));
                            }
                            else if (!this.NewMethodCommonCtrl.ViewModel.IsValidformula())
                            {
                                // An invalid formula also sends the selection back, without a
                                // message from this handler.
                                this.Dispatcher.BeginInvoke(
                                    new Action(
                                        () =>
                                        {
                                            this.Methods.SelectedValue = oldmethod;
                                        }));
                            }
                        }
                        else
                        {
                            // Non-formula methods keep no formula text.
                            this.MethodDatas[oldmethod].IsFormular = false;
                            this.MethodDatas[oldmethod].Formular = string.Empty;
                        }
                    }
                }
            }

            if (e.AddedItems.Count > 0)
            {
                string method = e.AddedItems[0].ToString();
                // The editor's name always follows the newly selected item.
                this.ViewModel.CommonControlData.MethodName = method;

                // A known name loads its formula flag, formula text and property dictionary; the
                // dictionary object is shared, not copied.
                if (this.MethodDatas.ContainsKey(method))
                {
                    this.ViewModel.CommonControlData.IndependentPropertyDic = this.MethodDatas[method].IndependentPropertyDic;
                    this.ViewModel.CommonControlData.FormulaString = this.MethodDatas[method].Formular;
                    this.ViewModel.CommonControlData.IsFormula = this.MethodDatas[method].IsFormular;
                }
                else
                {
                    // For an unknown name the formula text and properties are cleared, but the
                    // formula flag is left unchanged.
                    this.ViewModel.CommonControlData.FormulaString = string.Empty;
                    this.ViewModel.CommonControlData.IndependentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();
                }
            }
            else
            {
                // With no new selection, the editor is reset to an empty name, empty formula text
                // and empty properties.
                this.ViewModel.CommonControlData.MethodName = string.Empty;
                this.ViewModel.CommonControlData.FormulaString = string.Empty;
                this.ViewModel.CommonControlData.IndependentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();
            }
        }

        /// <summary>
        /// Initializes the "OK" command
        /// </summary>
        private void InitializeOKCommand()
        {
            // Point the ok button to its command.
            this.btn_OK.Command = this._OKCommand;
            // Alt+O is registered as an input gesture of this command.
            this._OKCommand.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Alt));
            // Targeting the window routes the command's queries through this window's
            // CommandBindings, added below.
            this.btn_OK.CommandTarget = this;

            // Add the CommandBinding that will implement the command into the CommandBindings collection.
            var b = new CommandBinding();
            b.Command = this._OKCommand;
            // Because the button's Command is this command, the CanExecute result enables or
            // disables btn_OK.
            b.CanExecute += this.OkCommandBinding_CanExecute;
            b.Executed += this.OkCommandBinding_Executed;
            this.CommandBindings.Add(b);
        }

        /// <summary>
        /// Handles the "OK" command query
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event parameters</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "It is generated by VS")]
        private void OkCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string methodName = this.ViewModel.CommonControlData.MethodName;
            bool formula = this.ViewModel.CommonControlData.IsFormula;
            // isFormulaOK is an int, and only 0 counts as acceptable.
            int formulaok = this.ViewModel.CommonControlData.isFormulaOK;

            // OK is disabled only when all three hold: a name is set, formula mode is on and
            // isFormulaOK is nonzero. For example, a named formula method with isFormulaOK 1
            // disables OK, while the same method in non-formula mode leaves it enabled.
            if (string.IsNullOrEmpty(methodName) || !formula || formulaok == 0)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }

            // Marked handled so the query goes no further along its route.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the "OK" command execution
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event parameters</param>
        private void OkCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
    }
}
