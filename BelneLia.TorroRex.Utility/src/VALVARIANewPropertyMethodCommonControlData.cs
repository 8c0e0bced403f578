/*
 * Holds the editable state behind a form that defines a new property by formula: its name, PIMS
 * tag, group, formula text and the independent property instances the formula refers to. The
 * constructors resolve the unit table from the Unity container and fill the group list. Callers
 * may then lock the name, tag or group with InitializeNameAndTagAndGroup. Each change to
 * FormulaString drops independent instances the text no longer mentions, then runs
 * CheckFormulaCommand, which validates through VALVARIAFormulaPropertySupport and sets isFormulaOK
 * and FormulaWarningMsg. Name and tag checks report through status and tooltip properties, and
 * every state change raises PropertyChanged for binding.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Most setters raise PropertyChanged only when the value differs. CreateNewPropertySuccessful,
    /// GroupDisplayName, the flag properties without a guard, isFormulaOK, FormulaWarningMsg and
    /// the status and tip properties raise it on every assignment.
    /// </summary>
    public class VALVARIANewPropertyMethodCommonControlData: INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in each constructor and later used by AddIndependentPropertyInstance to
        /// turn unit names into unit values.
        /// </summary>
        private IValvariaUnitTable _UnitTable;
        /// <summary>
        /// UnityContainer must be set before InitializeComboBoxItemSource, because building the
        /// group list resolves the property list through it. Name is still empty here, so excluding
        /// the current property removes no named property.
        /// </summary>
        public VALVARIANewPropertyMethodCommonControlData(IUnityContainer container)
        {
            UnityContainer = container;
            _UnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            InitializeComboBoxItemSource();
            // The command is created last, so FormulaString must not be assigned before this
            // point: its setter executes CheckFormulaCommand.
            CheckFormulaCommand = new DelegateCommand<object>(ExecuteCheckFormulaCommand, CanExecuteCheckFormulaCommand);
        }
        /// <summary>
        /// Name is set before the group list is built, so GetAvailableProperties leaves out a
        /// property with this name. For example, a group whose only property is propname is not
        /// offered in GroupList.
        /// </summary>
        public VALVARIANewPropertyMethodCommonControlData(IUnityContainer container, string propname)
        {
            UnityContainer = container;
            _UnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            Name = propname;
            InitializeComboBoxItemSource();
            CheckFormulaCommand = new DelegateCommand<object>(ExecuteCheckFormulaCommand, CanExecuteCheckFormulaCommand);
        }
        /// <summary>
        /// Each non-empty argument is stored and its field locked. A group is applied only if
        /// GroupList already contains it; otherwise Group keeps its default and stays editable.
        /// Locking the name also locks the formula type while IsPropertyMode is true.
        /// </summary>
        public void InitializeNameAndTagAndGroup(string sName, string sPimsTag, string sGroup)
        {
            if (!string.IsNullOrEmpty(sName))
            {
                Name = sName;
                IsNameEditable = false;
            }
            if (!string.IsNullOrEmpty(sPimsTag))
            {
                PIMSTag = sPimsTag;
                IsPIMSTagEditable = false;
            }
            if (!string.IsNullOrEmpty(sGroup) && GroupList.Contains(sGroup))
            {
                Group = sGroup;
                IsGroupEditable = false;
            }
        }
        /// <summary>
        /// Every service in this class is resolved through this container at the time of use, so it
        /// must be set before any lookup.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }//property unity
        private bool _CreateNewPropertySuccessful = false;
        public bool CreateNewPropertySuccessful
        {
            get { return _CreateNewPropertySuccessful; }
            set
            {
                _CreateNewPropertySuccessful = value;
                OnPropertyChanged("CreateNewPropertySuccessful");
            }
        }

        /// <summary>
        /// Resolves the document and asks it for its case on each read; nothing is cached.
        /// </summary>
        public IValvariaCase CurrentCase
        {
            get
            {
                IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
                return document.GetCurrentCase();
            }
        }
        public IValvariaComponentList GetComponentList()
        {
            return UnityContainer.Resolve<IValvariaComponentList>();
        }
        public VALVARIADataTag Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        /// <summary>
        /// Starts with a PropertyParameter already attached, so Tag.PropertyParameter is non-null
        /// unless Tag is replaced.
        /// </summary>
        private VALVARIADataTag _tag = new VALVARIADataTag() { PropertyParameter = new VALVARIAPropertyParameter() };
        private string _Name = string.Empty;
        /// <summary>
        /// Property Name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _PIMSTag = string.Empty;
        /// <summary>
        /// Property PIMSTag
        /// </summary>
        public string PIMSTag
        {
            get { return _PIMSTag; }
            set
            {
                if (value != _PIMSTag)
                {
                    _PIMSTag = value;
                    OnPropertyChanged("PIMSTag");
                }
            }
        }
        private string _Group = string.Empty;
        /// <summary>
        /// Property Group
        /// </summary>
        public string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                if (value != _Group)
                {
                    _Group = value;
                    OnPropertyChanged("Group");
                }
            }
        }
        /// <summary>
        /// GroupList and DepPropertyList compare by reference, so assigning the same list instance,
        /// or changing items inside it, raises no notification.
        /// </summary>
        private List<string> _GroupList = new List<string>();
        public List<string> GroupList
        {
            get
            {
                return _GroupList;
            }
            set
            {
                if (value != _GroupList)
                {
                    _GroupList = value;
                    OnPropertyChanged("GroupList");
                }
            }
        }
        private string _GroupDisplayName = string.Empty;
        public string GroupDisplayName
        {
            get
            {
                return _GroupDisplayName;
            }
            set
            {
                _GroupDisplayName = value;
                OnPropertyChanged("GroupDisplayName");
            }
        }
        private string _DepPropertyStr = string.Empty;
        /// <summary>
        /// Property DepPropertyStr
        /// </summary>
        public string DepPropertyStr
        {
            get
            {
                return _DepPropertyStr;
            }
            set
            {
                if (value != _DepPropertyStr)
                {
                    _DepPropertyStr = value;
                    OnPropertyChanged("DepPropertyStr");
                }
            }
        }
        private List<string> _DepPropertyList = new List<string>();
        public List<string> DepPropertyList
        {
            get
            {
                return _DepPropertyList;
            }
            set
            {
                if (value != _DepPropertyList)
                {
                    _DepPropertyList = value;
                    OnPropertyChanged("DepPropertyList");
                }
            }
        }
        private bool _IsEnableDepPropertyUpdate = false;
        public bool IsEnableDepPropertyUpdate
        {
            get
            {
                return _IsEnableDepPropertyUpdate;
            }
            set
            {
                _IsEnableDepPropertyUpdate = value;
                OnPropertyChanged("IsEnableDepPropertyUpdate");
            }
        }
        private bool _allowConstantValueAsFormular = false;
        public bool AllowConstantValueAsFormular
        {
            get
            {
                return _allowConstantValueAsFormular;
            }
            set
            {
                _allowConstantValueAsFormular = value;
                OnPropertyChanged("AllowConstantValueAsFormular");
            }
        }
        /// <summary>
        /// Setting this drives the whole formula check, so code that only wants to store text
        /// should be aware that it also prunes independent instances and re-validates.
        /// </summary>
        private string _FormulaString = string.Empty;
        /// <summary>
        /// Property FormulaString
        /// </summary>
        public string FormulaString
        {
            get
            {
                return _FormulaString;
            }
            set
            {
                if (value != _FormulaString)
                {
                    _FormulaString = value;
                    OnPropertyChanged("FormulaString");
                    // The curve-fit text switches the form out of formula mode. The backing field
                    // is then cleared, so every step below sees an empty formula. Tracing
                    // "1*CurveFitData": IsFormula becomes false, all independent instances are
                    // removed, and the check sets isFormulaOK to -1 with the empty-expression
                    // message.
                    if(string.Equals(value, "1*CurveFitData"))
                    {
                        IsFormula = false;
                        _FormulaString = string.Empty;
                    }
                    // The warning is cleared first, so the check that follows either leaves it
                    // null or sets a message of its own.
                    FormulaWarningMsg = null;
                    // Pruning runs before the check, so validation sees only instances whose keys
                    // still appear in the text.
                    UpdateIndependentPropertyInstance();
                    CheckFormulaCommand.Execute(null);
                    // Lets bound controls re-query CanExecute, which depends on whether
                    // FormulaString is empty.
                    UpdateCheckFormulaCommandStatus();
                }
            }
        }
        private string _MethodName = string.Empty;
        /// <summary>
        /// Property MethodName
        /// </summary>
        public string MethodName
        {
            get
            {
                return _MethodName;
            }
            set
            {
                if (value != _MethodName)
                {
                    _MethodName = value;
                    OnPropertyChanged("MethodName");
                }
            }
        }
        private bool _IsNameEditable = true;
        /// <summary>
        // To indicate user with name can be edited or not
        /// </summary>
        public bool IsNameEditable
        {
            // The formula type is locked only when the name is locked in property mode. Unlocking
            // the name, or locking it outside property mode, makes the type editable again.
            get { return _IsNameEditable; }
            set
            {
                if(value != _IsNameEditable)
                {
                    _IsNameEditable = value;
                    // IsPropertyMode is read only at this moment, so it must be set before
                    // IsNameEditable changes for the rule to apply.
                    if (!_IsNameEditable && IsPropertyMode)
                    {
                        IsFormulaTypeEditable = false;
                    }
                    else
                    {
                        IsFormulaTypeEditable = true;
                    }
                    OnPropertyChanged("IsNameEditable");
                }
            }
        }
        private bool _IsFormulaTypeEditable = true;
        public bool IsFormulaTypeEditable
        {
            get
            {
                return _IsFormulaTypeEditable;
            }
            set
            {
                if(value != _IsFormulaTypeEditable)
                {
                    _IsFormulaTypeEditable = value;
                    OnPropertyChanged("IsFormulaTypeEditable");
                }
            }
        }
        private bool _IsPropertyMode = true;
        /// <summary>
        /// Property IsPropertyMode
        /// </summary>
        public bool IsPropertyMode
        {
            get
            {
                return _IsPropertyMode;
            }
            set
            {
                // This setter raises no PropertyChanged, so bindings do not see changes to this
                // value.
                _IsPropertyMode = value;
            }
        }

        private bool _IsPIMSTagEditable = true;
        public bool IsPIMSTagEditable
        {
            get { return _IsPIMSTagEditable; }
            set
            {
                if (value != _IsPIMSTagEditable)
                {
                    _IsPIMSTagEditable = value;
                    OnPropertyChanged("IsPIMSTagEditable");
                }
            }
        }

        private bool _IsGroupEditable = true;
        public bool IsGroupEditable
        {
            get { return _IsGroupEditable; }
            set
            {
                if (value != _IsGroupEditable)
                {
                    _IsGroupEditable = value;
                    OnPropertyChanged("IsGroupEditable");
                }
            }
        }
        private bool _IsFormula = true;
        public bool IsFormula
        {
            get
            {
                return _IsFormula;
            }
            set
            {
                if(value != _IsFormula)
                {
                    _IsFormula = value;
                    OnPropertyChanged("IsFormula");
                }
            }
        }

        /// <summary>
        /// Collects the bracketed references in FormulaString as choices for DepPropertyList. For
        /// example, "[Density(kg/m3:15:C:)]*2+[Sulfur(wt%::)]" yields "Density(kg/m3:15:C:)" and
        /// "Sulfur(wt%::)". A missing bracket, or no valid reference, hides the picker.
        /// </summary>
        private void UpdateDepPropertyList()
        {
            string strFormulaString = FormulaString;
            List<string> ResultDepList = new List<string>();
            if (string.IsNullOrEmpty(strFormulaString) || !strFormulaString.Contains("["))
            {
                HideDep();
                return;
            }

            string delimStr = "[";
            char[] delimiter = delimStr.ToArray();

            // RemoveEmptyEntries drops the empty piece produced when the formula starts with '['.
            string[] arrtmp = strFormulaString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            if (arrtmp == null || arrtmp.Count() == 0)
            {
                HideDep();
                return;
            }
            arrtmp.ToList().ForEach(s =>
            {
                // Only pieces containing ']' count, which skips text before the first '['. The
                // text before the first ']' is trimmed and kept once, even if it appears more than
                // once.
                if (!string.IsNullOrEmpty(s) && s.Contains("]"))
                {
                    string strProp = s.Substring(0, s.IndexOf("]")).Trim();
                    if (!ResultDepList.Contains(strProp))
                    {
                        ResultDepList.Add(strProp);
                    }
                }
            });
            //PIMS-40748
            ResultDepList = FilterInvilidProps(ResultDepList);

            if (ResultDepList.Count == 0)
            {
                HideDep();
                return;
            }

            // Both branches enable the picker and sort the choices. The current selection is kept
            // if it is still among them; otherwise the first sorted entry is selected.
            if (!string.IsNullOrEmpty(DepPropertyStr) && ResultDepList.Contains(DepPropertyStr))
            {
                IsEnableDepPropertyUpdate = true;
                ResultDepList.Sort();
                DepPropertyStr = DepPropertyStr;
                DepPropertyList = ResultDepList;
            }
            else
            {
                IsEnableDepPropertyUpdate = true;
                ResultDepList.Sort();
                DepPropertyStr = ResultDepList.First();
                DepPropertyList = ResultDepList;
            }
        }
        
        /// <summary>
        /// Keeps only references whose text before '(' exactly matches (case-sensitive) an
        /// available property name. Entries with no '(' or a leading '(' are dropped. For example,
        /// "Density(kg/m3::)" survives only if a property named "Density" exists other than the
        /// current one and CurveFitData.
        /// </summary>
        private List<string> FilterInvilidProps(List<string> list)
        {
            List<string> retList = new List<string>();

            List<string> allProps = new List<string>();
            foreach(IList<IValvariaProperty> v in GetAvailableProperties(true).Values)
            {
                foreach(IValvariaProperty prop in v)
                {
                    allProps.Add(prop.Name);
                }
            }
            foreach (string item in list)
            {
                if (!string.IsNullOrEmpty(item) && item.IndexOf("(") > 0)
                {
                    string cleanedItem = item.Substring(0, item.IndexOf("("));
                    if (allProps.Contains(cleanedItem))
                    {
                        retList.Add(item);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Resets the picker to no selection, an empty list and disabled. A new list instance is
        /// assigned so the change is notified.
        /// </summary>
        private void HideDep()
        {
            DepPropertyStr = null;
            DepPropertyList = new List<string>();
            IsEnableDepPropertyUpdate = false;
        }

        /// <summary>
        /// Groups properties by their group object. CurveFitData is always left out, and so is the
        /// property whose name equals Name (case-sensitive) when the flag is true. A group is added
        /// only with its first kept property, so groups with nothing left are absent, not empty.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties(bool IsExcludeCurrentProperty = true)
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> allPropsDic = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            IValvariaPropertyGroupList group = UnityContainer.Resolve<IValvariaPropertyList>().GroupList;
            foreach (IValvariaPropertyGroup igroup in group.Groups)
            {
                foreach (IValvariaProperty p in igroup.Properties)
                {
                    if (!string.Equals(p.Name, "CurveFitData") && !(p.Name.Equals(Name) && IsExcludeCurrentProperty))
                    {
                        if (allPropsDic.ContainsKey(igroup))
                        {
                            allPropsDic[igroup].Add(p);
                        }
                        else
                        {
                            List<IValvariaProperty> props = new List<IValvariaProperty>();
                            props.Add(p);
                            allPropsDic.Add(igroup, props);
                        }
                    }
                }
            }
            return allPropsDic;
        }
        private void InitializeComboBoxItemSource()
        {
            InitializeGroups();
        }
        /// <summary>
        /// Lists the group names that still have available properties, skipping a fixed set of
        /// built-in names and duplicates. "User Defined" is then put first, so the list is never
        /// empty and Group defaults to it.
        /// </summary>
        private void InitializeGroups()
        {
            List<string> gList = new List<string>();
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> allProps = GetAvailableProperties();
            if (allProps != null)
            {
                foreach (KeyValuePair<IValvariaPropertyGroup, IList<IValvariaProperty>> pair in allProps)
                {
                    string name = pair.Key.Name;
                    if (!name.Equals("Distillation") && !name.Equals("Physical") && !name.Equals("GC Properties") && !name.Equals("Required") && !name.Equals("Yields") && !name.Equals("User Defined") && !gList.Contains(name))
                    {
                        gList.Add(name);
                    }
                }
            }
            gList.Insert(0, "User Defined");
            GroupList = gList;
            Group = gList.First();
        }
        /// <summary>
        /// Checks run in order and stop at the first failure. When the name is locked for a
        /// curve-fit formula, only a non-empty name is needed and no status is set. Otherwise the
        /// name must pass VALVARIAPropertyNameChecker and, if editable, must not match any existing
        /// property name, ignoring case. For example, "density" fails when "Density" exists.
        /// </summary>
        public bool IsPropertyNameQualified()
        {
            bool isValid = true;
            if(string.Equals(FormulaString, "1*CurveFitData") && !IsNameEditable)
            {
                return !string.IsNullOrEmpty(Name);
            }
            if (!VALVARIAPropertyNameChecker.IsPropertyNameValid(Name))
            {
                isValid = false;
                SetPropertyNameStatus(PresentionStatus.Error);
                return isValid;
            }
            // false keeps the property named Name in the set; excluding it would hide exactly the
            // duplicate this check looks for.
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> Alldic = GetAvailableProperties(false);
            List<IValvariaProperty> Allprops = new List<IValvariaProperty>();
            foreach (KeyValuePair<IValvariaPropertyGroup, IList<IValvariaProperty>> pair in Alldic)
            {
                if (pair.Value != null && pair.Value.Count > 0)
                {
                    foreach (IValvariaProperty prop in pair.Value)
                    {
                        Allprops.Add(prop);
                    }
                }
            }

            if (IsNameEditable && Allprops.Count(p => string.Compare(p.Name, Name, true) == 0) > 0)
            {
                isValid = false;
                SetPropertyNameStatus(PresentionStatus.Error,true);
            }

            // A passing name clears any earlier error status and its tooltip.
            if (isValid)
            {
                SetPropertyNameStatus(PresentionStatus.None, false);
            }
            return isValid;
        }

        /// <summary>
        /// A locked tag always passes and leaves the status untouched. Otherwise the tag must pass
        /// the format check, with bShowMessage passed through, and must not be used by another
        /// property. Each outcome sets the tag status and tooltip.
        /// </summary>
        public bool IsPropertyPIMSTagQualified(bool bShowMessage)
        {
            if (!IsPIMSTagEditable)
                return true;

            if (!VALVARIAUtility.isValidPropertyPIMSCode(PIMSTag, bShowMessage))
            {
                SetPropertyTagStatus(PresentionStatus.Error);
                return false;
            }

            bool isValid = VALVARIAUtility.isPIMSPropertyCodeNotUsedByOtherProperty(UnityContainer.Resolve<IValvariaPropertyList>().Properties, PIMSTag, 0);
            if (!isValid)
            {
                SetPropertyTagStatus(PresentionStatus.Error, true);
            }
            if (isValid)
            {
                SetPropertyTagStatus(PresentionStatus.None, false);
            }
            return isValid;
        }

        /// <summary>
        /// Only 0 counts as valid. The initial value and the empty-formula case are -1, and
        /// IsValidformula sets 1 or 2 for failures.
        /// </summary>
        public bool IsFormulaStringQualified()
        {
            return isFormulaOK == 0;
        }

        public ICommand CheckFormulaCommand { get; private set; }
        /// <summary>
        /// An empty formula is handled here, not in IsValidformula, so the empty-expression message
        /// is set. On other failures the message set by IsValidformula is left in place.
        /// </summary>
        private void ExecuteCheckFormulaCommand(object args)
        {
            if (string.IsNullOrEmpty(FormulaString))
            {
                isFormulaOK = -1;
                FormulaWarningMsg = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_EmptyFormulaExpression;
                return;
            }
            if (!IsValidformula())
            {
                return;
            }
            FormulaWarningMsg = null;
        }
        /// <summary>
        /// Starts at -1 so the formula counts as unqualified until a check succeeds.
        /// </summary>
        private int _isFormulaOK = -1;
        public int isFormulaOK
        {
            get
            {
                return _isFormulaOK;
            }
            set
            {
                _isFormulaOK = value;
                OnPropertyChanged("isFormulaOK");
            }
        }
        /// <summary>
        /// Starts with the empty-formula message, matching the empty initial FormulaString.
        /// </summary>
        private string _FormulaWarningMsg = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_EmptyFormulaExpression;
        public string FormulaWarningMsg
        {
            get { return _FormulaWarningMsg; }
            set
            {
                _FormulaWarningMsg = value;
                OnPropertyChanged("FormulaWarningMsg");
            }
        }

        /// <summary>
        /// Validates FormulaString against all properties and the current independent instances;
        /// the used property names come back through usedProperties. Code 1 and code 2 each produce
        /// a formatted message with the formula text. On other codes, every used property must
        /// already have an instance, or the result becomes 1 with no new message.
        /// </summary>
        public bool IsValidformula()
        {
            IValvariaPropertyFormula profml = UnityContainer.Resolve<IValvariaPropertyFormula>();
            List<double> LowRange = new List<double>(), HighRange = new List<double>();
            Array usedProperties = null;

            double TStart = 0, TEnd = 0;
            IValvariaPropertyList allProperties = UnityContainer.Resolve<IValvariaPropertyList>();

            isFormulaOK = VALVARIAFormulaPropertySupport.IsValidFormulaExpression(allProperties, profml, Name, FormulaString, _IndependentPropertyDic, LowRange, HighRange, ref usedProperties, ref TStart, ref TEnd);
           
            double dResult;
            // With constants allowed, text that parses as a double, such as "3.5", overrides any
            // failure code with 0 and skips the independent-instance update.
            if (isFormulaOK != 0 && AllowConstantValueAsFormular && double.TryParse(FormulaString, out dResult))
            {
                //It is constant formula
                isFormulaOK = 0;
                return true;
            }
            if (isFormulaOK == 1)
            {
                string strTitle = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_FormulaInvalidExpression, FormulaString);
                FormulaWarningMsg = strTitle;
                return false;
            }
            else if (isFormulaOK == 2)
            {
                string strTitle = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_FormulaCrossReference, FormulaString);
                FormulaWarningMsg = strTitle;
                return false;
            }
            else if (!UpdateIndependentProperty(usedProperties))
            {
                isFormulaOK = 1;
                return false;
            }
            return true;
        }

        private void UpdateCheckFormulaCommandStatus()
        {
            DelegateCommand<object> commandToCast = CheckFormulaCommand as DelegateCommand<object>;
            if (commandToCast != null)
            {
                commandToCast.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Expects a two-dimensional array holding one row of names: n runs up to data.Length and
        /// each name is read from row 0. If any name has no instance, it returns false and leaves
        /// the dictionary unchanged. Otherwise it keeps only the used entries.
        /// </summary>
        private bool UpdateIndependentProperty(Array data)
        {
            Dictionary<string, IValvariaPropertyInstance> tempIndependentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();
            string nonExistsProps = string.Empty;
            for (int n = 0; n < data.Length; n++)
            {
                string str = data.GetValue(0, n).ToString(); ;
                if (!_IndependentPropertyDic.ContainsKey(str))
                {
                    nonExistsProps += "\n" + str;
                    continue;
                }
                tempIndependentPropertyDic.Add(str, _IndependentPropertyDic[str]);
            }
            if (!string.IsNullOrEmpty(nonExistsProps))
            {
                return false;
            }
            // The existing dictionary is cleared and refilled rather than replaced, so the
            // instance returned by IndependentPropertyDic stays the same. No PropertyChanged is
            // raised.
            _IndependentPropertyDic.Clear();
            foreach (string key in tempIndependentPropertyDic.Keys)
            {
                _IndependentPropertyDic.Add(key, tempIndependentPropertyDic[key]);
            }
            return true;
        }

        /// <summary>
        /// Appends each instance's property lower and upper limits, in dictionary order, to the
        /// given lists without clearing them first.
        /// </summary>
        private void GetIndependentPropertyRanges(ref List<double> startRange, ref List<double> endRange)
        {
            foreach (IValvariaPropertyInstance propertyInstance in _IndependentPropertyDic.Values)
            {
                startRange.Add(propertyInstance.Property.LowerLimit);
                endRange.Add(propertyInstance.Property.UpperLimit);
            }
        }

        private bool CanExecuteCheckFormulaCommand(object args)
        {
            return CanExecuteCheckFormula();
        }

        /// <summary>
        /// The check command is enabled whenever FormulaString is non-empty.
        /// </summary>
        private bool CanExecuteCheckFormula()
        {
            if(string.IsNullOrEmpty(FormulaString))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Keys are the bracketed reference text, in the form AddIndependentPropertyInstance
        /// builds, such as "[Density(kg/m3:15:C:)]". Pruning and formula validation match against
        /// these keys.
        /// </summary>
        private Dictionary<string, IValvariaPropertyInstance> _IndependentPropertyDic = new Dictionary<string, IValvariaPropertyInstance>();
        public Dictionary<string, IValvariaPropertyInstance> IndependentPropertyDic
        {
            get
            {
                return _IndependentPropertyDic;
            }
            set
            {
                _IndependentPropertyDic = value;
                OnPropertyChanged("IndependentPropertyDic");
            }
        }

        /// <summary>
        /// A key survives only if it appears as a substring of FormulaString; an empty formula
        /// removes every key.
        /// </summary>
        public void UpdateIndependentPropertyInstance()
        {
           
            //We created a temp list, move all keys should be removed to there
            List<string> keysShouldBeRemoved = new List<string>();
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating its Keys throws InvalidOperationException.
            foreach (string key in IndependentPropertyDic.Keys)
            {
                if (string.IsNullOrEmpty(FormulaString) || !FormulaString.Contains(key))
                {
                    keysShouldBeRemoved.Add(key);
                }
            }
            //Remove them all
            foreach (string key in keysShouldBeRemoved)
            {
                IndependentPropertyDic.Remove(key);
            }
        }

        /// <summary>
        /// Without propkey, the key is built from the parts. For example, "Density", "kg/m3", "15",
        /// "C" and "" give "[Density(kg/m3:15:C:)]". An existing key, or a property name not found
        /// in any group, adds nothing. Otherwise a new instance for the current case gets the unit,
        /// parameter and method applied before it is stored.
        /// </summary>
        public void AddIndependentPropertyInstance(string sIndepPropName, string sIndepPropUnit, string sIndepPropParamVal, string sIndepPropParamUnit, string sIndepPropMethod, string propkey = null)
        {
            string sIndepPropKey = string.IsNullOrEmpty(propkey) ? "[" + sIndepPropName + "(" + sIndepPropUnit + ":" + sIndepPropParamVal + ":" + sIndepPropParamUnit + ":" + sIndepPropMethod + ")]" : propkey;
            if (_IndependentPropertyDic.ContainsKey(sIndepPropKey))
            {
                return;
            }

            IValvariaPropertyInstanceList propertyInstanceList = UnityContainer.Resolve<IValvariaPropertyInstanceList>();
            IValvariaPropertyGroupList PropList = UnityContainer.Resolve<IValvariaPropertyList>().GroupList;
            IValvariaProperty existedProperty = VALVARIAUtility.GetPropertyByName(sIndepPropName, PropList.Groups);
            if (existedProperty == null)
            {
                return;
            }
            IValvariaPropertyInstance propertyInstance = propertyInstanceList.CreatePropertyInstance(CurrentCase, sIndepPropName);
            // The unit is changed only for instances with a unit dimension whose current unit name
            // differs from the one given, and only when a non-empty unit and its dimension are
            // found.
            if (!string.IsNullOrEmpty(propertyInstance.UnitDimensionName))
            {
                if (!propertyInstance.UnitValue.Name.Equals(sIndepPropUnit))
                {
                    IValvariaUnitDimension unitDim = _UnitTable.FindDimension(propertyInstance.UnitDimensionName);
                    if (unitDim != null && !string.IsNullOrEmpty(sIndepPropUnit))
                    {
                        propertyInstance.UnitValue = unitDim.FindValue(sIndepPropUnit);
                    }
                }
            }
            if (propertyInstance.Parameter != null)
            {
                double dVal = 0.0;
                // CuStripCorrosion takes an integer parameter; text that does not parse as int
                // leaves the parameter unchanged.
                if (sIndepPropName.Equals("CuStripCorrosion"))
                {
                    int iVal = 0;
                    if (int.TryParse(sIndepPropParamVal, out iVal))
                    {
                        propertyInstance.Parameter.IntegerValue = iVal;
                    }
                }
                else if (double.TryParse(sIndepPropParamVal, out dVal))
                {
                    if (!string.IsNullOrEmpty(sIndepPropParamUnit))
                    {
                        // A parameter unit is looked up in the Temperature dimension first, then
                        // in Percent if Temperature has no such unit.
                        IValvariaUnitValue paravalueUnit = this._UnitTable.FindDimension("Temperature").FindValue(sIndepPropParamUnit);
                        if (paravalueUnit == null)
                        {
                            paravalueUnit = this._UnitTable.FindDimension("Percent").FindValue(sIndepPropParamUnit);
                        }
                        propertyInstance.Parameter.SetValueInUnits(dVal, paravalueUnit);
                        propertyInstance.ParameterUnitValue = paravalueUnit;
                    }
                    else
                    {
                        // A number without a unit is stored directly as the SI value. Text that is
                        // not a number is stored as a string value instead.
                        propertyInstance.Parameter.ValueSI = dVal;
                    }
                }
                else
                {
                    propertyInstance.Parameter.StringValue = sIndepPropParamVal;
                }
            }
            if (!string.IsNullOrEmpty(sIndepPropMethod))
            {
                propertyInstance.Method = sIndepPropMethod;
            }
            _IndependentPropertyDic.Add(sIndepPropKey, propertyInstance);
        }
        
        /// <summary>
        /// Returns the live instance held in the dictionary, so edits to it change what the formula
        /// check uses. An unknown key returns null.
        /// </summary>
        public IValvariaPropertyInstance GetPropertyInstanceToBeUpdated(string propInsKey)
        {
            if (_IndependentPropertyDic.ContainsKey(propInsKey))
            {
                return _IndependentPropertyDic[propInsKey];
            }
            return null;
        }

        private PresentionStatus _PropertyNameStatus = PresentionStatus.None;
        public PresentionStatus PropertyNameStatus
        {
            get
            {
                return _PropertyNameStatus;
            }
            set
            {
                _PropertyNameStatus = value;
                OnPropertyChanged("PropertyNameStatus");
            }
        }
        private string _PropertyNameTips;
        public string PropertyNameTips
        {
            get
            {
                return _PropertyNameTips;
            }
            set
            {
                _PropertyNameTips = value;
                OnPropertyChanged("PropertyNameTips");
            }
        }

        private PresentionStatus _PropertyTagStatus = PresentionStatus.None;
        public PresentionStatus PropertyTagStatus
        {
            get
            {
                return _PropertyTagStatus;
            }
            set
            {
                _PropertyTagStatus = value;
                OnPropertyChanged("PropertyTagStatus");
            }
        }
        private string _PropertyTagTips;
        public string PropertyTagTips
        {
            get
            {
                return _PropertyTagTips;
            }
            set
            {
                _PropertyTagTips = value;
                OnPropertyChanged("PropertyTagTips");
            }
        }
        /// <summary>
        /// Tips are cleared first, so only Error leaves a tooltip. The Error message tells a
        /// duplicate name from an illegal one, formatted with the current Name.
        /// </summary>
        private void SetPropertyNameStatus(PresentionStatus Status, bool IsDuplicated = false)
        {
            PropertyNameTips = null;

            PropertyNameStatus = Status;
            switch (Status)
            {
                case PresentionStatus.Error:
                    if (IsDuplicated)
                    {
                        PropertyNameTips = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.ToolTipNewPropertyNameAlreadyExist, Name);
                    }
                    else
                    {
                        PropertyNameTips = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.ToolTipNewPropertyNameIllegal, Name);
                    }
                    break;
                case PresentionStatus.Required:
                    break;
                case PresentionStatus.Warning:
                    break;
                case PresentionStatus.Complete:
                    break;
                case PresentionStatus.None:
                    break;
            }
            PropertyNameStatus = Status;
        }
        /// <summary>
        /// Same pattern as the name status: tips are cleared, and only Error sets a duplicate or
        /// illegal message, formatted with PIMSTag.
        /// </summary>
        private void SetPropertyTagStatus(PresentionStatus Status, bool isDuplicated = false)
        {
            PropertyTagTips = null;
            PropertyTagStatus = Status;
            switch (Status)
            {
                case PresentionStatus.Error:
                    if (isDuplicated)
                    {
                        PropertyTagTips = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.ToolTipNewPropertyTagAlreadyExist, PIMSTag);
                    }
                    else
                    {
                        PropertyTagTips = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.ToolTipNewPropertyTagIllegal, PIMSTag);
                    }
                    break;
                case PresentionStatus.Required:
                    break;
                case PresentionStatus.Warning:
                    break;
                case PresentionStatus.Complete:
                    break;
                case PresentionStatus.None:
                    break;
            }
            PropertyTagStatus = Status;
        }

        /// <summary>
        /// Runs the same tag rules as IsPropertyPIMSTagQualified, but always asks the format check
        /// to show its message. It reports a duplicate with a message box and leaves the tag status
        /// and tooltip untouched.
        /// </summary>
        public bool IsValidPimsCode()
        {
            if (!IsPIMSTagEditable)
                return true;

            if (!VALVARIAUtility.isValidPropertyPIMSCode(PIMSTag, true))
                return false;

            if (!VALVARIAUtility.isPIMSPropertyCodeNotUsedByOtherProperty(UnityContainer.Resolve<IValvariaPropertyList>().Properties, PIMSTag, 0))
            {
                System.Windows.MessageBox.Show(string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_PropertyTagAlreadyExists, PIMSTag), BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The field: target applies NonSerialized to the compiler-generated delegate field, so
        /// subscribers are left out if the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies nothing before invoking, so the null check and the call read the event field
        /// twice.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
