using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System.ComponentModel;
using BelneLia.TorroRex.Localization;
using System.Windows;
using System.Reflection;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The data for the dialog used to add or edit a property.
    /// </summary>
    public class VALVARIANewPropertyDialogData : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIANewPropertyDialogData"/> class.
        /// </summary>
        public VALVARIANewPropertyDialogData(IUnityContainer container, IEventAggregator aggregator)
        {
            UnityContainer = container;
            EventAggregator = aggregator;
            // The unit table is resolved once and reused by OnChangeUnitType,
            // ConvertDefaultSIValueToSpecificUnit and the list building, so it has to be in place
            // before InitializeComboBoxItemSource runs at the end of the constructor.
            _UnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            // OKCommand is created before the list setup because the temperature display setters
            // reached during that setup call UpdateOKCommandStatus; the command asks
            // CanExecuteOKCommand again whenever CanExecuteChanged is raised.
            OKCommand = new DelegateCommand<object>(ExecuteOKCommand, CanExecuteOKCommand);
            // CanExecuteOKCommand and the Name, Group and FormulaString proxies all read through
            // this object, so it is created before the list setup that can reach them.
            CommonControlData = new VALVARIANewPropertyMethodCommonControlData(container);
            // After this call UnitType is "Unitless", the apply-to spec is the first option with
            // the TextIBP and TextFBP display texts, and the output format is TextGeneral. Because
            // either branch of OnChangeUnitType assigns PropertyUnit, whose setter runs the
            // default-limit switch, MinValue ends as 0 and MaxValue as 1.0e20.
            InitializeComboBoxItemSource();
        }
        /// <summary>
        /// Updates the text for property name and PIMS tag.
        /// </summary>
        /// <param name="sName">The s name.</param>
        /// <param name="sPimsTag">The s pims tag.</param>
        public void InitializeNameAndTagAndGroup(string sName, string sPimsTag,string Group)
        {
            // Hands the three values to CommonControlData and then shows the update items and the
            // reset button. In this class these two visibilities become Visible only here, and
            // CreateCurveFitDataProperty uses UpdateItemsVisbility to choose between an added
            // event and an updated event.
            CommonControlData.InitializeNameAndTagAndGroup(sName, sPimsTag, Group);
            this.UpdateItemsVisbility = System.Windows.Visibility.Visible;
            this.ResetButtonVisbility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        /// <value>The unity container.</value>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Gets the current case.
        /// </summary>
        /// <value>The current case.</value>
        public IValvariaCase CurrentCase
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // Resolved from the container on every read, so it follows whichever case the
                // document currently reports instead of caching one; OnChangeUnitType and
                // UpdatePropertyDetailInformation read the case's current units through it.
                return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            }
        }

        /// <summary>
        /// Gets the component list.
        /// </summary>
        /// <returns>IValvariaComponentList.</returns>
        public IValvariaComponentList GetComponentList()
        {
            // Resolved from the container on each call; this class keeps no reference to the
            // component list.
            return this.UnityContainer.Resolve<IValvariaComponentList>();
        }

        /// <summary>
        /// Gets or sets the common control data.
        /// </summary>
        /// <value>The common control data.</value>
        public VALVARIANewPropertyMethodCommonControlData CommonControlData
        {
            get
            {
                return _CommonControlData;
            }
            set
            {
                _CommonControlData = value;
                // The setter always notifies, even when the same instance is assigned again; the
                // Name, PIMSTag, Group and FormulaString proxies read whichever instance is
                // current.
                OnPropertyChanged("CommonControlData");
            }
        }



        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Name, PIMSTag, Group and FormulaString only forward to CommonControlData.
                // Without it the getters return null and the setters drop the value, and this
                // class raises no PropertyChanged for any of the four.
                if (CommonControlData != null)
                {
                    return CommonControlData.Name;
                }
                return null;
            }
            set
            {
                if (CommonControlData != null)
                {
                    CommonControlData.Name = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the PIMS tag.
        /// </summary>
        /// <value>The PIMS tag.</value>
        public string PIMSTag
        {
            get
            {
                
                if (CommonControlData != null)
                {
                    return CommonControlData.PIMSTag;
                }
                return null;
            }
            set
            {
                if (CommonControlData != null)
                {
                    CommonControlData.PIMSTag = value;

                }
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <value>The group.</value>
        public string Group
        {
            get
            {
                // Group has no setter here; in this class it changes only through
                // InitializeNameAndTagAndGroup or directly on CommonControlData.
                if (CommonControlData != null)
                {
                    return CommonControlData.Group;
                }
                return null;
            }
        }

        #region formula
        /// <summary>
        /// Gets or sets the formula string.
        /// </summary>
        /// <value>The formula string.</value>
        public string FormulaString
        {
            get
            {
                // ExecuteOKCommand reads this to reject an empty formula before
                // CreateFormulaProperty passes it on to the support helper.
                if (CommonControlData != null)
                {
                    return CommonControlData.FormulaString;
                }
                return null;
            }
            set
            {
                if (CommonControlData != null)
                {
                    CommonControlData.FormulaString = value;

                }
            }
        }
        #endregion

        #region UpdateItemsVisbility
        /// <summary>
        /// Gets or sets the update items visbility.
        /// </summary>
        /// <value>The update items visbility.</value>
        public Visibility UpdateItemsVisbility
        {
            get
            {
                return this._UpdateItemsVisbility;
            }
            set
            {
                // The value is compared before it is assigned, so bindings are notified only on a
                // real change; the initial value is Collapsed, from the field initializer.
                if (value != this._UpdateItemsVisbility)
                {
                    this._UpdateItemsVisbility = value;
                    this.OnPropertyChanged("UpdateItemsVisbility");
                }
            }
        }
        /// <summary>
        /// Stays Collapsed until InitializeNameAndTagAndGroup sets it to Visible; while it is
        /// Collapsed, CreateCurveFitDataProperty publishes PropertyAdded instead of PropertyUpdate.
        /// </summary>
        private Visibility _UpdateItemsVisbility = Visibility.Collapsed;

        #endregion



        #region resetButtonVisbility
        /// <summary>
        /// Gets or sets the reset button visbility.
        /// </summary>
        /// <value>The reset button visbility.</value>
        public Visibility ResetButtonVisbility
        {
            get
            {
                return this._resetButtonVisbility;
            }
            set
            {
                if (value != this._resetButtonVisbility)
                {
                    this._resetButtonVisbility = value;
                    this.OnPropertyChanged("ResetButtonVisbility");
                }
            }
        }

        /// <summary>
        /// Collapsed until InitializeNameAndTagAndGroup runs; nothing in this class sets it back
        /// afterwards.
        /// </summary>
        private Visibility _resetButtonVisbility = Visibility.Collapsed;
        #endregion

        #region ccGroup

        /// <summary>
        /// Gets a value indicating whether [blending enabled].
        /// </summary>
        /// <value><c>true</c> if [blending enabled]; otherwise, <c>false</c>.</value>
        public bool BlendingEnabled
        {
            get
            {
                // The options are resolved on every read, and blending is enabled in every run
                // mode except VALVARIARunMode.View. No notification is raised when the run mode
                // changes, so bindings see a new value only when they read the property again.
                IValvariaOptions options = this.UnityContainer.Resolve<IValvariaOptions>();
                return !(options.RunMode == VALVARIARunMode.View);
            }
        }
        #endregion


        #region Property UnitType
        /// <summary>
        /// Gets or sets the type of the unit.
        /// </summary>
        /// <value>The type of the unit.</value>
        public string UnitType
        {
            get
            {
                return this._UnitType;
            }
            set
            {
                if (value != this._UnitType)
                {
                    this._UnitType = value;
                    this.OnPropertyChanged("UnitType");
                    // OnChangeUnitType runs after the UnitType notification, so bindings see the
                    // new type before the unit list, selected unit and default limits that it
                    // cascades into.
                    this.OnChangeUnitType();
                }
            }
        }

        /// <summary>
        /// Called when [change unit type].
        /// </summary>
        private void OnChangeUnitType()
        {
            // A null or empty UnitType leaves the unit list, the units and the limits untouched.
            if (string.IsNullOrEmpty(this.UnitType) == false)
            {
                // The resource's dimensionless text hides and disables the unit picker and empties
                // every unit. It returns before the closing SetDefaultMinMaxValueOnUnitTypeChanged
                // call, so the only limit reset on this path is the one that the PropertyUnit
                // setter triggers.
                if (this.UnitType == VALVARIABasicScreensResource.TextDimensionless)
                {
                    this.PropUnitsList = new List<string>();
                    this.PropertyUnit = string.Empty;
                    this.MinValueUnit = string.Empty;
                    this.MaxValueUnit = string.Empty;
                    this.PropertyUnitVisibility = Visibility.Collapsed;
                    this.PropertyUnitEnable = false;
                    return;
                }
                else
                {
                    // The list is replaced with an empty one first, so the Count check below is
                    // always true and the unit names are rebuilt from the unit table on every type
                    // change.
                    this.PropUnitsList = new List<string>();
                    if (this.PropUnitsList.Count == 0)
                    {
                        var unitList = new List<string>();
                        foreach (IValvariaUnitValue unit in _UnitTable.FindDimension(this.UnitType).Values)
                        {
                            // Unit names that are null, empty or only whitespace are left out, and
                            // the remaining names are sorted with the default string comparer
                            // before the list is published.
                            if ((string.IsNullOrEmpty(unit.Name) == false) && (string.IsNullOrWhiteSpace(unit.Name) == false))
                            {
                                unitList.Add(unit.Name);
                            }
                        }
                        unitList.Sort();
                        this.PropUnitsList = unitList;
                    }
                    // A dimension with no named units is handled like the dimensionless case: no
                    // unit is selected and the picker is hidden and disabled, but the default
                    // limits are still reset at the end.
                    if ((this.PropUnitsList.Count == 0))
                    {
                        this.PropertyUnit = string.Empty;
                        this.MinValueUnit = string.Empty;
                        this.MaxValueUnit = string.Empty;
                        this.PropertyUnitVisibility = Visibility.Collapsed;
                        this.PropertyUnitEnable = false;
                        
                    }
                    else
                    {
                        this.PropertyUnitEnable = true;
                        this.PropertyUnitVisibility = Visibility.Visible;
                        // The unit the case currently uses for this dimension is preferred. If the
                        // case has none, or its name is not among the listed names, the first name
                        // in sorted order is used.
                        IValvariaUnitValue currentUnit = this.CurrentCase.CurrentUnits.GetUnitValueForDimension(this.UnitType);
                        if (currentUnit != null && this.PropUnitsList.Contains(currentUnit.Name))
                        {
                            this.PropertyUnit = currentUnit.Name;
                        }
                        else
                        {
                            this.PropertyUnit = this.PropUnitsList.First();
                        }
                        // The PropertyUnit assignment above has already reset the limits, but at
                        // that point MinValueUnit and MaxValueUnit still held the previous units.
                        // They are aligned with PropertyUnit here, and the call below reruns the
                        // defaults so the conversion targets the new unit.
                        this.MinValueUnit = this.PropertyUnit;
                        this.MaxValueUnit = this.PropertyUnit;
                    }

                    // Recomputes MinValue and MaxValue now that MinValueUnit and MaxValueUnit
                    // match PropertyUnit. For example, with UnitType "Pressure" and "kPa"
                    // selected, both targets equal the base unit, so the limits come out as
                    // exactly 0 and 1.0e20.
                    SetDefaultMinMaxValueOnUnitTypeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the property unit visibility.
        /// </summary>
        /// <value>The property unit visibility.</value>
        public Visibility PropertyUnitVisibility
        {
            get
            {
                return this._PropertyUnitVisibility;
            }
            set
            {
                // Only a real change notifies. OnChangeUnitType collapses this for the
                // dimensionless case and for dimensions without named units, and shows it
                // otherwise.
                if (value != this._PropertyUnitVisibility)
                {
                    this._PropertyUnitVisibility = value;
                    this.OnPropertyChanged("PropertyUnitVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit type list.
        /// </summary>
        /// <value>The unit type list.</value>
        public List<string> UnitTypeList
        {
            get
            {
                return this._UnitTypeList;
            }
            set
            {
                // The comparison is by reference: assigning a different list with the same
                // contents still notifies, while adding items to the current list through the
                // getter notifies nothing.
                if (value != this._UnitTypeList)
                {
                    this._UnitTypeList = value;
                    this.OnPropertyChanged("UnitTypeList");
                }
            }
        }
        #endregion
        #region Property PropertyUnit



        /// <summary>
        /// Gets or sets the property unit.
        /// </summary>
        /// <value>The property unit.</value>
        public string PropertyUnit
        {
            get
            {
                return this._PropertyUnit;
            }
            set
            {
                // There is no equality check. Every assignment, including the same unit or a
                // user's pick, notifies and resets MinValue and MaxValue to the defaults for the
                // current UnitType, which discards any limits typed in earlier.
                this._PropertyUnit = value;
                this.OnPropertyChanged("PropertyUnit");
                // The reset converts into MinValueUnit and MaxValueUnit, which this setter leaves
                // unchanged, so picking a unit here alone does not change the unit the limits are
                // expressed in.
                UpdateValueAndUnitByChangePropertyUnit();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [property unit enable].
        /// </summary>
        /// <value><c>true</c> if [property unit enable]; otherwise, <c>false</c>.</value>
        public bool PropertyUnitEnable
        {
            get
            {
                return this._PropertyUnitEnable;
            }
            set
            {
                // Always notifies, even when the value is unchanged; OnChangeUnitType enables it
                // only when the dimension has at least one named unit.
                this._PropertyUnitEnable = value;
                this.OnPropertyChanged("PropertyUnitEnable");
            }
        }

        /// <summary>
        /// Gets or sets the prop units list.
        /// </summary>
        /// <value>The prop units list.</value>
        public List<string> PropUnitsList
        {
            get
            {
                return this._PropUnitsList;
            }
            set
            {
                // Always notifies. On the non-dimensionless path OnChangeUnitType assigns this
                // twice per type change, first an empty list and then the rebuilt one, so bindings
                // see two updates.
                this._PropUnitsList = value;
                this.OnPropertyChanged("PropUnitsList");
            }
        }

        #endregion


        #region ApplyToSpecification

        /// <summary>
        /// Gets or sets the apply to specification.
        /// </summary>
        /// <value>The apply to specification.</value>
        public string ApplyToSpecification
        {
            get
            {
                return _ApplyToSpecification;
            }
            set
            {
                // Only a real change runs the branches. A null value throws here because Equals is
                // called on it, and a value that matches neither resource option just stores the
                // text and notifies.
                if (value != _ApplyToSpecification)
                {
                    // The field is stored before the display texts are set, because their setters
                    // parse text back into numbers only while ApplyToSpecification already returns
                    // the fixed-range option.
                    _ApplyToSpecification = value;

                    if (value.Equals(VALVARIABasicScreensResource.TextWholeCrude))
                    {
                        // The whole-crude option disables the range entry and shows the TextIBP
                        // and TextFBP texts. Because the spec is no longer fixed-range, those
                        // display setters leave MinApplyTemperature and MaxApplyTemperature as
                        // they were.
                        this.ApplyTemperatureRangeEnabled = false;
                        this.MinApplyTemperatureDisplayValue = VALVARIABasicScreensResource.TextIBP;
                        this.MaxApplyTemperatureDisplayValue = VALVARIABasicScreensResource.TextFBP;
                    }
                    else if (value.Equals(VALVARIABasicScreensResource.TextFixedRange))
                    {
                        // The ApplyTemperatureRangeEnabled setter may refuse this: when the
                        // property's RangeMin attribute is read-only, the range stays disabled.
                        this.ApplyTemperatureRangeEnabled = true;
                        if (this.MinApplyTemperature.HasValue)
                        {
                            // A stored minimum within VALVARIAPreDefineValue.TOL of the IBP
                            // constant shows TextIBP, any other value its default ToString form,
                            // and no value an empty box. The display setter then parses the text
                            // again: 350.5 maps back to 350.5, and TextIBP maps to exactly
                            // VALVARIAPreDefineValue.IBP if it matches after upper-casing and
                            // trimming.
                            if (Math.Abs(this.MinApplyTemperature.Value - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL)
                            {
                                this.MinApplyTemperatureDisplayValue = VALVARIABasicScreensResource.TextIBP;
                            }
                            else
                            {
                                this.MinApplyTemperatureDisplayValue = this.MinApplyTemperature.Value.ToString();
                            }
                        }
                        else
                        {
                            this.MinApplyTemperatureDisplayValue = string.Empty;
                        }

                        if (this.MaxApplyTemperature.HasValue)
                        {
                            // The maximum follows the same rule, checked against
                            // VALVARIAPreDefineValue.FBP and shown as TextFBP.
                            if (Math.Abs(this.MaxApplyTemperature.Value - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                            {
                                this.MaxApplyTemperatureDisplayValue = VALVARIABasicScreensResource.TextFBP;
                            }
                            else
                            {
                                this.MaxApplyTemperatureDisplayValue = this.MaxApplyTemperature.Value.ToString();
                            }
                        }
                        else 
                        {
                            this.MaxApplyTemperatureDisplayValue = string.Empty;
                        }
                    }

                    // Raised last, after the enabled flag and the display texts have already sent
                    // their own notifications.
                    this.OnPropertyChanged("ApplyToSpecification");
                }
            }
        }

        /// <summary>
        /// Gets or sets the apply to options.
        /// </summary>
        /// <value>The apply to options.</value>
        public List<string> ApplyToOptions
        {
            get
            {
                return _ApplyToOptions;
            }
            set
            {
                // The comparison is by reference only; UpdatePropertyDetailInformation fills the
                // default list through the getter with Add, so that filling raises no
                // notification.
                if (value != _ApplyToOptions)
                {
                    _ApplyToOptions = value;
                    OnPropertyChanged("ApplyToOptions");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [apply temperature range enabled].
        /// </summary>
        /// <value><c>true</c> if [apply temperature range enabled]; otherwise, <c>false</c>.</value>
        public bool ApplyTemperatureRangeEnabled
        {
            get
            {
                return _ApplyTemperatureRangeEnabled;
            }
            set
            {
                if (value != _ApplyTemperatureRangeEnabled)
                {
                    // Runs only on a real change. If the read-only utility reports the RangeMin
                    // attribute of the property named by Name as read-only, the field is forced to
                    // false and the event still fires. For example, with the current value false,
                    // a request for true and a read-only attribute, the field stays false and a
                    // bound control reads false again.
                    if (VALVARIAPropertyAttributeReadOnlyUtility.GetProppertyAttributeReadOnlyValue(this.Name, "RangeMin") == true)
                    {
                        _ApplyTemperatureRangeEnabled = false;
                        this.OnPropertyChanged("ApplyTemperatureRangeEnabled");
                    }
                    else
                    {
                        _ApplyTemperatureRangeEnabled = value;
                        this.OnPropertyChanged("ApplyTemperatureRangeEnabled");
                    }
                }
            }
        }
        #endregion

        #region MinApplyTemperature
        /// <summary>
        /// Gets or sets the min apply temperature.
        /// </summary>
        /// <value>The min apply temperature.</value>
        public Nullable<double> MinApplyTemperature
        {
            get
            {
                return _MinApplyTemperature;
            }
            set
            {
                // A nullable comparison: null to a number, or a number to null, counts as a
                // change, and equal numbers do not notify. This setter updates neither the display
                // text nor the OK command; values flow only from the display setter into this one.
                if (value != _MinApplyTemperature)
                {
                    _MinApplyTemperature = value;      
                    OnPropertyChanged("MinApplyTemperature");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min apply temperature display value.
        /// </summary>
        /// <value>The min apply temperature display value.</value>
        public string MinApplyTemperatureDisplayValue
        {
            get
            {
                return _MinApplyTemperatureDisplayValue;
            }
            set
            {
                // Only changed text is processed, so entering the same text again neither
                // re-parses it nor refreshes the OK command.
                if (value != _MinApplyTemperatureDisplayValue)
                {
                    
                    _MinApplyTemperatureDisplayValue = value;
                    // Text is parsed back only in fixed-range mode, with Double.TryParse in the
                    // current culture. Text that fails to parse is upper-cased, trimmed and
                    // compared with TextIBP, so it matches only if that resource text is itself in
                    // that form; anything else clears MinApplyTemperature. A null value in this
                    // mode throws at ToUpperInvariant once TryParse fails.
                    if (this.ApplyToSpecification.Equals(VALVARIABasicScreensResource.TextFixedRange))
                    {
                        double temp = 0;
                        if (!Double.TryParse(value, out temp))
                        {
                            if (value.ToUpperInvariant().Trim().Equals(VALVARIABasicScreensResource.TextIBP))
                            {
                                this.MinApplyTemperature = VALVARIAPreDefineValue.IBP;
                            }
                            else
                            {
                                this.MinApplyTemperature = null;
                            }
                        }
                        else
                        {
                            this.MinApplyTemperature = temp;
                        }
                    }
                    // The OK state is refreshed before the display notification, whatever the
                    // spec; CanExecuteOKCommand validates this text itself, not
                    // MinApplyTemperature.
                    UpdateOKCommandStatus();
                    OnPropertyChanged("MinApplyTemperatureDisplayValue");

                }
            }
        }

        /// <summary>
        /// Gets or sets the min temperature unit.
        /// </summary>
        /// <value>The min temperature unit.</value>
        public string MinTemperatureUnit
        {
            get
            {
                return _MinTemperatureUnit;
            }
            set
            {
                // UpdatePropertyDetailInformation initialises the backing field directly, so that
                // first value raises no notification; later changes notify through here.
                if (value != _MinTemperatureUnit)
                {
                    _MinTemperatureUnit = value;
                    OnPropertyChanged("MinTemperatureUnit");
                }
            }
        }
        #endregion


        #region MaxApplyTemperatureDisplayValue

        /// <summary>
        /// Gets or sets the max apply temperature.
        /// </summary>
        /// <value>The max apply temperature.</value>
        public Nullable<double> MaxApplyTemperature
        {
            get
            {
                return _MaxApplyTemperature;
            }
            set
            {
                // Follows the same change rule as MinApplyTemperature; it is written by the
                // display setter and read when a property is created.
                if (value != _MaxApplyTemperature)
                {
                    _MaxApplyTemperature = value;
                    OnPropertyChanged("MaxApplyTemperature");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max apply temperature display value.
        /// </summary>
        /// <value>The max apply temperature display value.</value>
        public string MaxApplyTemperatureDisplayValue
        {
            get
            {
                return _MaxApplyTemperatureDisplayValue;
            }
            set
            {
                if (value != _MaxApplyTemperatureDisplayValue)
                {

                    _MaxApplyTemperatureDisplayValue = value;
                    // Mirrors the minimum: text is parsed only in fixed-range mode, non-numeric
                    // text is matched against TextFBP after upper-casing and trimming, and
                    // anything else clears MaxApplyTemperature. For example, "abc" sets null, and
                    // the OK check then rejects that text.
                    if (this.ApplyToSpecification.Equals(VALVARIABasicScreensResource.TextFixedRange))
                    {
                        double temp = 0;
                        if (!Double.TryParse(value, out temp))
                        {
                            if (value.ToUpperInvariant().Trim().Equals(VALVARIABasicScreensResource.TextFBP))
                            {
                                this.MaxApplyTemperature = VALVARIAPreDefineValue.FBP;
                            }
                            else
                            {
                                this.MaxApplyTemperature = null;
                            }
                        }
                        else
                        {
                            this.MaxApplyTemperature = temp;
                        }
                    }
                    // Refreshes the OK command, as the minimum's setter does.
                    UpdateOKCommandStatus();
                    OnPropertyChanged("MaxApplyTemperatureDisplayValue");

                }
            }
        }


        /// <summary>
        /// Gets or sets the apply temperature units list.
        /// </summary>
        /// <value>The apply temperature units list.</value>
        public List<string> ApplyTemperatureUnitsList
        {
            get
            {
                return _ApplyTemperatureUnitsList;
            }
            set
            {
                // Filled once from the temperature dimension's unit names in table order, with no
                // filtering of blank names and no sorting, unlike PropUnitsList.
                if (value != _ApplyTemperatureUnitsList)
                {
                    _ApplyTemperatureUnitsList = value;
                    OnPropertyChanged("ApplyTemperatureUnitsList");
                }
            }
        }
        #endregion

        #region MinValue

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        /// <value>The min value.</value>
        public Nullable<double> MinValue
        {
            get
            {
                return _MinValue;
            }
            set
            {
                // MinValue and MaxValue are the accepted range in the selected unit. They are
                // overwritten whenever the default-limit switch matches UnitType, and
                // CanExecuteOKCommand requires both to have values before the creation methods
                // read .Value.
                if (value != _MinValue)
                {
                    _MinValue = value;
                    OnPropertyChanged("MinValue");
                }
            }
        }
        /// <summary>
        /// Gets or sets the min value unit.
        /// </summary>
        /// <value>The min value unit.</value>
        public string MinValueUnit
        {
            get
            {
                return _MinValueUnit;
            }
            set
            {
                // MinValueUnit and MaxValueUnit are the conversion targets for the default limits;
                // OnChangeUnitType sets them to PropertyUnit, or to empty when there is no unit.
                if (value != _MinValueUnit)
                {
                    _MinValueUnit = value;
                    OnPropertyChanged("MinValueUnit");
                }
            }
        }
        #endregion

        #region MaxValue

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        /// <value>The max value.</value>
        public Nullable<double> MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set
            {
                // Follows the same rule as MinValue; a null value keeps OK disabled.
                if (value != _MaxValue)
                {
                    _MaxValue = value;
                    OnPropertyChanged("MaxValue");
                }
            }
        }
        /// <summary>
        /// Gets or sets the max value unit.
        /// </summary>
        /// <value>The max value unit.</value>
        public string MaxValueUnit
        {
            get
            {
                return _MaxValueUnit;
            }
            set
            {
                if (value != _MaxValueUnit)
                {
                    _MaxValueUnit = value;
                    OnPropertyChanged("MaxValueUnit");
                }
            }
        }

        #endregion

        #region Blending
        /// <summary>
        /// Gets or sets the blending spec.
        /// </summary>
        /// <value>The blending spec.</value>
        public string BlendingSpec
        {
            get
            {
                return _BlendingSpec;
            }
            set
            {
                if (value != _BlendingSpec)
                {
                    // Null, empty and the resource's TextFix value are all stored as an empty
                    // string, so that choice never stays as text. The change test compares the raw
                    // value with the stored one, so assigning TextFix while the field is already
                    // empty still notifies.
                    if (string.IsNullOrEmpty(value) || value.Equals(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextFix))
                    {
                        _BlendingSpec = string.Empty;
                    }
                    else
                    {
                        _BlendingSpec = value;
                    }
                    OnPropertyChanged("BlendingSpec");
                }
            }
        }

        /// <summary>
        /// Gets or sets the blending options.
        /// </summary>
        /// <value>The blending options.</value>
        public List<string> BlendingOptions
        {
            get
            {
                // On the first read the getter fills the mass-blend and volume-blend options and,
                // as a side effect, selects the volume blend, which raises a BlendingSpec
                // notification from inside the getter. A list that a caller empties, or replaces
                // with an empty one, is refilled on the next read and the spec is reset again.
                if (_BlendingOptions.Count == 0)
                {
                    _BlendingOptions.Add(VALVARIABasicScreensResource.TextMassBlend);
                    _BlendingOptions.Add(VALVARIABasicScreensResource.TextVolumeBlend);
                    this.BlendingSpec = VALVARIABasicScreensResource.TextVolumeBlend;
                }
                return _BlendingOptions;
            }
            set
            {
                if (value != _BlendingOptions)
                {
                    _BlendingOptions = value;
                    OnPropertyChanged("BlendingOptions");
                }
            }
        }
        #endregion

        #region FormatSpec
        /// <summary>
        /// Gets or sets the output format spec.
        /// </summary>
        /// <value>The output format spec.</value>
        public string OutputFormatSpec
        {
            get
            {
                return _OutputFormatSpec;
            }
            set
            {
                // GetFormatString reads this: only the TextScientific option switches to the "e"
                // conversion, and any other non-null value, including empty, gives "f".
                if (value != _OutputFormatSpec)
                {
                    _OutputFormatSpec = value;
                    OnPropertyChanged("OutputFormatSpec");
                }
            }
        }

        /// <summary>
        /// Gets or sets the output format options.
        /// </summary>
        /// <value>The output format options.</value>
        public List<string> OutputFormatOptions
        {
            get
            {
                return _OutputFormatOptions;
            }
            set
            {
                if (value != _OutputFormatOptions)
                {
                    _OutputFormatOptions = value;
                    OnPropertyChanged("OutputFormatOptions");
                    // While no format has been chosen yet, the first entry of a non-empty new list
                    // becomes the format; a null list throws here if the spec is still empty.
                    if(string.IsNullOrEmpty(_OutputFormatSpec) && _OutputFormatOptions.Count > 0)
                    {
                        OutputFormatSpec = _OutputFormatOptions[0];
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the output precision.
        /// </summary>
        /// <value>The output precision.</value>
        public int OutputPrecision
        {
            get
            {
                return _OutputPrecision;
            }
            set
            {

                // There is no change check and no range check: any int is stored, notified and
                // later concatenated into the format string by GetFormatString.
                _OutputPrecision = value;
                OnPropertyChanged("OutputPrecision");
            }
        }
        #endregion

        #region Interface realization

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="property">The property.</param>
        private void OnPropertyChanged(string property)
        {
            // Raises only when at least one handler is attached. Each setter passes its property
            // name as a string literal, so renaming a property means updating that string too.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Gets the OK command.
        /// </summary>
        /// <value>The OK command.</value>
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// Gets or sets the current edit property.
        /// </summary>
        /// <value>The current edit property.</value>
        public IValvariaProperty CurrentEditProperty { get; set; }

        /// <summary>
        /// Executes the OK command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void ExecuteOKCommand(object args)
        {
            // In formula mode an empty formula shows a message box and stops. A non-empty formula
            // is created only when CommonControlData.IsValidformula accepts it, and otherwise the
            // method simply returns. Curve-fit mode goes straight to creation, and the created
            // property is not handed back to the command's caller.
            if (CommonControlData.IsFormula)
            {
                if (string.IsNullOrEmpty(FormulaString))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.Msg_EmptyFormulaExpression, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else if (CommonControlData.IsValidformula())
                {
                    CreateFormulaProperty();
                }
            }
            else
            {
                CreateCurveFitDataProperty();
            }
        }

        /// <summary>
        /// Determines whether the OK command can execute.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        private bool CanExecuteOKCommand(object args)
        {
            // Starts enabled and every failed check clears it. The name and PIMS tag checks come
            // first, and when either fails the remaining checks are skipped.
            bool isOkButtonEnabled = true;

            bool isPropertyNameQualified = CommonControlData.IsPropertyNameQualified();
            bool isPimsTagQualified = CommonControlData.IsPropertyPIMSTagQualified(false);
            bool isFormulaStringQualified = CommonControlData.IsFormulaStringQualified();
    
            if (!isPropertyNameQualified)
            {
                isOkButtonEnabled = false;
            }
            else if (!isPimsTagQualified)
            {
                isOkButtonEnabled = false;
            }
            else
            {
                // Formula mode adds three checks: a qualified formula string, a method name
                // whenever CommonControlData.Group is the literal "Index", and the temperature
                // texts, but only while the range is enabled.
                if (CommonControlData.IsFormula)
                {
                    if (!isFormulaStringQualified)
                    { isOkButtonEnabled = false; }
                    else if ((CommonControlData.Group == "Index") &&
                        (string.IsNullOrEmpty(CommonControlData.MethodName)))
                    {
                        isOkButtonEnabled = false;
                    }
                    else
                    {
                        if (this.ApplyTemperatureRangeEnabled)
                        {
                            string minTemp = this.MinApplyTemperatureDisplayValue;
                            string maxTemp = this.MaxApplyTemperatureDisplayValue;

                            // Each bound must be non-empty and must either upper-case to exactly
                            // "IBP" (or "FBP" for the maximum) or parse as a double in the current
                            // culture. For example, "ibp" passes, " IBP " fails because nothing is
                            // trimmed here, "120" passes and "abc" disables OK.
                            if (string.IsNullOrEmpty(minTemp))
                            {
                                isOkButtonEnabled = false;
                            }
                            else
                            {
                                double newMinTemp;
                                if (minTemp.ToUpperInvariant() != "IBP" && !Double.TryParse(minTemp, out newMinTemp))
                                {
                                    isOkButtonEnabled = false;
                                }
                            }

                            if (string.IsNullOrEmpty(maxTemp))
                            {
                                isOkButtonEnabled = false;
                            }
                            else
                            {
                                double newMaxTemp;
                                if (maxTemp.ToUpperInvariant() != "FBP" && !Double.TryParse(maxTemp, out newMaxTemp))
                                {
                                    isOkButtonEnabled = false;
                                }
                            }
                        }
                    }
                }
                // Outside the formula branch but inside the name-and-tag branch, both limits must
                // have values in either mode, because both creation methods read MinValue.Value
                // and MaxValue.Value.
                if (!MinValue.HasValue)
                {
                    isOkButtonEnabled = false;
                }
                if (!MaxValue.HasValue)
                {
                    isOkButtonEnabled = false;
                }
            }

            return isOkButtonEnabled;
        }

        /// <summary>
        /// Creates the formula property.
        /// </summary>
        /// <returns>IValvariaProperty.</returns>
        public IValvariaProperty CreateFormulaProperty()
        {
            // Both support objects are resolved once and passed to the support calls; the same
            // propertyList is used later to prune the group.
            IValvariaPropertyFormula formula = UnityContainer.Resolve<IValvariaPropertyFormula>();
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();

            // Name, Group and the formula go to the support helper along with the limits in the
            // selected unit and CommonControlData's independent-property dictionary. .Value throws
            // if a limit is null; when this runs through the command, CanExecuteOKCommand's limit
            // checks keep that from happening.
            var newFormProp = VALVARIAFormulaPropertySupport.CreateFormulaProperty(
                formula,
                propertyList,
                    Name,
                    Group,
                    FormulaString,
                    MinValue.Value,
                    MaxValue.Value,
                    this.CommonControlData.IndependentPropertyDic,
                    ValvariaValueType.NormalProperties,
                    string.Empty, null);

            // AddPropertyMethod runs whether or not a property came back, registering
            // CommonControlData's method name and formula.
            VALVARIAFormulaPropertySupport.AddPropertyMethod(formula, propertyList, Name, CommonControlData.MethodName, CommonControlData.FormulaString, MinValue.Value, MaxValue.Value, CommonControlData.IndependentPropertyDic, ValvariaValueType.NormalProperties, string.Empty, null);
     
            if (newFormProp != null)
            {
                newFormProp.EstimationMethod = CommonControlData.MethodName;
                // CheckGroup adds the new property to the group named by Group, first creating
                // that group if it is missing.
                CheckGroup(Group, newFormProp);
                // Anything other than the fixed-range option, including an empty spec, is stored
                // as whole crude.
                ValvariaPropertyRange type = (this.ApplyToSpecification.Equals(VALVARIABasicScreensResource.TextFixedRange)) ? ValvariaPropertyRange.FixedRange : ValvariaPropertyRange.WholeCrude;
                IValvariaUnitValue unit = null;

                // No unit is resolved for an empty UnitType or for the literal "Unitless";
                // otherwise PropertyUnit is looked up in that dimension. unitType below follows
                // the same rule, so the unit and the unit type are null together.
                if(!string.IsNullOrEmpty(this.UnitType) && !this.UnitType.Equals("Unitless"))
                {
                    unit = _UnitTable.FindDimension(this.UnitType).FindValue(this.PropertyUnit);
                }
                // For example, OutputPrecision 2 with the general format gives "%6.2f".
                string formatString = GetFormatString();

                string unitType = null;
                if (!string.IsNullOrEmpty(this.UnitType) && !this.UnitType.Equals("Unitless"))
                {
                    unitType = this.UnitType;
                }

                // The apply temperatures are passed as they stand, as nullable values; in
                // whole-crude mode they still hold whatever the fixed-range entry last set.
                VALVARIAFormulaPropertySupport.UpdateFormulaPropertyData(newFormProp, this.PIMSTag, unitType, unit, type,
                    this.MinApplyTemperature, this.MaxApplyTemperature, this.MinValue.Value, this.MaxValue.Value, this.BlendingSpec, formatString);
    
              
                var groupName = newFormProp.GroupName;
                // The group is looked up by the property's own GroupName. Members no longer
                // present in propertyList.Properties are collected first and removed afterwards,
                // so the group's collection is never changed while it is being enumerated.
                IValvariaPropertyGroup curGroup = propertyList.GroupList.Find(groupName);
                
                if (curGroup != null)
                {
                    List<IValvariaProperty> removeList = new List<IValvariaProperty>();
                    foreach (var prop in curGroup.Properties)
                    {
                        if (!propertyList.Properties.Contains(prop))
                        {
                            removeList.Add(prop);
                        }
                    }
                    foreach (var remProp in removeList)
                    {
                        curGroup.RemoveProperty(remProp);
                    }
                    // The event kind depends on the pruning: any removal publishes PropertyUpdate,
                    // and no removal publishes PropertyAdded. When the group cannot be found, no
                    // event is published.
                    if (removeList.Count > 0)
                    {
                        VALVARIAPropertyCustomizationEventArgs args = new VALVARIAPropertyCustomizationEventArgs(newFormProp.uuid, VALVARIAPropertyCustomerizationType.PropertyUpdate);
                         EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Publish(args);
                    }
                    else
                    {
                        VALVARIAPropertyCustomizationEventArgs args = new VALVARIAPropertyCustomizationEventArgs(newFormProp.uuid, VALVARIAPropertyCustomerizationType.PropertyAdded);
                        EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Publish(args);
                    }
                }
            }
            // Can be null when the support helper created nothing; in that case AddPropertyMethod
            // is the only support call that has run.
            return newFormProp;
        }

        /// <summary>
        /// Creates the curve fit data property.
        /// </summary>
        /// <returns>IValvariaProperty.</returns>
        public IValvariaProperty CreateCurveFitDataProperty()
        {
            // The inputs are copied into locals first; MaxValue.Value and MinValue.Value throw if
            // either limit is empty.
            string group = this.Group;
            string name = this.Name;
            double max = this.MaxValue.Value;
            double min = this.MinValue.Value;
            Dictionary<string, IValvariaPropertyInstance> instanceList = new Dictionary<string, IValvariaPropertyInstance>();
            string blendSpec = this.BlendingSpec;
            string pimsTag = this.PIMSTag;
            string unitType = this.UnitType;
            string formatSpec = GetFormatString();
            Nullable<double> minApplyTemp = this.MinApplyTemperature;
            Nullable<double> maxApplyTemp = this.MaxApplyTemperature;
            IValvariaPropertyFormula formula = UnityContainer.Resolve<IValvariaPropertyFormula>();
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            // One property instance for the current case, named "CurveFitData", goes into the
            // instance dictionary under that same key and is also passed as a separate argument.
            var instance = UnityContainer.Resolve<IValvariaPropertyInstanceList>().CreatePropertyInstance(this.CurrentCase, "CurveFitData");
            instanceList.Add("CurveFitData", instance);


            // Reading BlendingOptions fills the default options on first use and selects the
            // volume blend at that moment.
            List<string> blendingoptions = this.BlendingOptions;
            var newProp = VALVARIAFormulaPropertySupport.CreateCurveFitDataProperty(group,
                name,
                max,
                min,
                instanceList,
                blendSpec,
                pimsTag,
                string.Empty,
                formatSpec,
                minApplyTemp,
                maxApplyTemp,
                formula,
                propertyList,
                instance,
                blendingoptions
                );
            // UpdateItemsVisbility decides the event. While it is not Visible, the property is
            // announced as added and the groups are left alone. Once InitializeNameAndTagAndGroup
            // has made it Visible, members missing from the property list are pruned and
            // PropertyUpdate is published, even when the group is not found or nothing was
            // removed.
            if (this.UpdateItemsVisbility != System.Windows.Visibility.Visible)
            {
                var itemArgs = new VALVARIAPropertyCustomizationEventArgs(newProp.uuid, VALVARIAPropertyCustomerizationType.PropertyAdded);
                EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Publish(itemArgs);
            }
            else
            {
                var groupName = newProp.GroupName;
                IValvariaPropertyGroup curGroup = propertyList.GroupList.Find(groupName);

                if (curGroup != null)
                {
                    List<IValvariaProperty> removeList = new List<IValvariaProperty>();
                    foreach (var prop in curGroup.Properties)
                    {
                        if (!propertyList.Properties.Contains(prop))
                        {
                            removeList.Add(prop);
                        }
                    }
                    foreach (var remProp in removeList)
                    {
                        curGroup.RemoveProperty(remProp);
                    }
                }
                var args = new VALVARIAPropertyCustomizationEventArgs(newProp.uuid, VALVARIAPropertyCustomerizationType.PropertyUpdate);
                EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Publish(args);
            }

            return newProp;
        }

        /// <summary>
        /// Checks the group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="newFormProp">The new form prop.</param>
        private void CheckGroup(string group, IValvariaProperty newFormProp)
        {
            // Find-or-create: a missing group is created under the given name, and the property is
            // added in both cases; this method does not check whether the property is already a
            // member.
            var pl = UnityContainer.Resolve<IValvariaPropertyList>();
            var gl = pl.GroupList;
            IValvariaPropertyGroup pg = gl.Find(group);
            if (pg == null)
            {
                pg = gl.CreateGroup(group);
            }
            pg.AddProperty(newFormProp);
        }

        /// <summary>
        /// Gets the format string.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetFormatString()
        {
            // Builds a pattern of the form %6.<precision> followed by "e" for the TextScientific
            // option or "f" otherwise. For example, precision 3 with the scientific option gives
            // "%6.3e", and precision 0 with the general option gives "%6.0f".
            return "%6." + this.OutputPrecision.ToString() + ((this.OutputFormatSpec.Equals(VALVARIABasicScreensResource.TextScientific)) ? "e" : "f");
        }

        /// <summary>
        /// Updates the ok command status.
        /// </summary>
        public void UpdateOKCommandStatus()
        {
            // The as-cast gives null for any other ICommand, and then nothing is raised. In this
            // class only the two apply-temperature display setters call this method, so changes to
            // other inputs refresh the button only when a caller invokes it.
            DelegateCommand<object> okCommandDelegate = this.OKCommand as DelegateCommand<object>;
            if (okCommandDelegate != null)
            {
                okCommandDelegate.RaiseCanExecuteChanged();
            }
        }
        #endregion

        /// <summary>
        /// Determines whether [is support dimension] [the specified dimension name].
        /// </summary>
        /// <param name="dimensionName">Name of the dimension.</param>
        /// <returns><c>true</c> if [is support dimension] [the specified dimension name]; otherwise, <c>false</c>.</returns>
        private bool IsSupportDimension(string dimensionName)
        {
            // An exact, case-sensitive match against 23 dimension names;
            // UpdatePropertyDetailInformation offers only the dimensions accepted here. Every name
            // also has a case in SetDefaultMinMaxValueOnUnitTypeChanged, so a name added here
            // needs a matching case there, or selecting it leaves the limits unchanged.
            switch (dimensionName)
            {
                case "Unitless":
                case "SG":
                case "Temperature":
                case "Pressure":
                case "Energy":
                case "Molar Enthalpy":
                case "Heat Of Vap.":
                case "Mass Enthalpy":
                case "Mass Heat Of Vap.":
                case "Mass Cp":
                case "Heat Capacity":
                case "Mass Density":
                case "Standard Density":
                case "Std Gas Den":
                case "SG Air":
                case "Viscosity":
                case "Kinematic Visc.":
                case "Surf Tension":
                case "Length":
                case "Volume":
                case "Percent":
                case "Specific Volume":
                case "Acidity":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the default min max value on unit type changed.
        /// </summary>
        private void SetDefaultMinMaxValueOnUnitTypeChanged()
        {
            // Chooses default limits by the UnitType name and converts them from the unit given in
            // each case into MinValueUnit and MaxValueUnit. A type with no case leaves MinValue
            // and MaxValue as they were.
            string unitType = this.UnitType;
            switch (unitType)
            {
                // "Unitless" and the two SG types take fixed limits without any conversion.
                case "Unitless":
                case "SG":
                case "SG Air":
                    this.MinValue = 0;
                    this.MaxValue = 1.0e20;
                    break;

                case "Temperature":
                    // For example, for Temperature with MinValueUnit "K" the target equals the
                    // base unit, so MinValue is exactly 0; for any other temperature unit the
                    // table knows, the 0 K default is converted into that unit.
                    this.MinValue =  ConvertDefaultSIValueToSpecificUnit(this.UnitType, "K", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "K", this.MaxValueUnit, 1.0e20);
                    break;

                case "Pressure":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kPa", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kPa", this.MaxValueUnit, 1.0e20);
                    break;

                case "Energy":
                    // Energy, the enthalpy and heat-of-vaporization types and Length allow
                    // negative defaults, from -1.0e20 up to 1.0e20.
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kW", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kW", this.MaxValueUnit, 1.0e20);
                    break;

                case "Molar Enthalpy":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole", this.MaxValueUnit, 1.0e20);
                    break;

                case "Heat Of Vap.":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole", this.MaxValueUnit, 1.0e20);
                    break;

                case "Mass Enthalpy":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg", this.MaxValueUnit, 1.0e20);
                    break;

                case "Mass Heat Of Vap.":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg", this.MaxValueUnit, 1.0e20);
                    break;

                case "Mass Cp":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg-K", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kg-K", this.MaxValueUnit, 1.0e20);
                    break;

                case "Heat Capacity":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole-K", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "J/kgmole-K", this.MaxValueUnit, 1.0e20);
                    break;

                case "Mass Density":
                    // The density types start at 0.01 in kg/m3 rather than at 0.
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MinValueUnit, 0.01);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MaxValueUnit, 1.0e20);
                    break;

                case "Standard Density":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MinValueUnit, 0.01);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MaxValueUnit, 1.0e20);
                    break;

                case "Std Gas Den":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MinValueUnit, 0.01);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MaxValueUnit, 1.0e20);
                    break;

                case "Viscosity":
                    // The two viscosity types use a larger upper default, 1.0e35.
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "cP", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "cP", this.MaxValueUnit, 1.0e35);
                    break;

                case "Kinematic Visc.":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "cSt", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "cSt", this.MaxValueUnit, 1.0e35);
                    break;

                case "Surf Tension":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "dyne/cm", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "dyne/cm", this.MaxValueUnit, 1.0e20);
                    break;

                case "Length":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "m", this.MinValueUnit, -1.0e20);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "m", this.MaxValueUnit, 1.0e20);
                    break;

                case "Volume":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "m3", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "m3", this.MaxValueUnit, 1.0e20);
                    break;

                case "Percent":
                    // Percent defaults to a range of 0 to 100 in "%".
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "%", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "%", this.MaxValueUnit, 100);
                    break;

                case "Specific Volume":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MinValueUnit, 0.01);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "kg/m3", this.MaxValueUnit, 1.0e20);
                    break;

                case "Acidity":
                    this.MinValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "mg KOH/g", this.MinValueUnit, 0);
                    this.MaxValue = ConvertDefaultSIValueToSpecificUnit(this.UnitType, "mg KOH/g", this.MaxValueUnit, 1.0e20);
                    break;
            }

        }

        /// <summary>
        /// Converts the default si value to specific unit.
        /// </summary>
        /// <param name="dimensionName"> name of the dimension.</param>
        /// <param name="SIUnit">si unit.</param>
        /// <param name="targetUnit">target unit.</param>
        /// <param name="value">value.</param>
        /// <returns> converted value.</returns>
        private double ConvertDefaultSIValueToSpecificUnit(string dimensionName, string SIUnit, string targetUnit, double value)
        {
            // A null target returns the default as given, so the limit stays in the base unit.
            if (targetUnit == null)
            {
                return value;
            }

            // An exact, case-sensitive name match skips the unit lookup.
            if (targetUnit.Equals(SIUnit))
            {
                return value;
            }

            // Both units are looked up in the dimension named by the current UnitType.
            var SIUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(_UnitTable, UnitType, SIUnit);
            var targetUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(_UnitTable, UnitType, targetUnit);

            // If either unit is not found in that dimension, the default is returned unconverted,
            // so a target unit the table cannot resolve gives the base-unit number instead of an
            // error.
            if(SIUnitValue == null || targetUnitValue == null)
            {
                return value;
            }

            // Converts the single value from the base unit into the target unit.
            return VALVARIAUtility.ConvertValueBetweenUnits(SIUnitValue, targetUnitValue, value);
        }
        /// <summary>
        /// Gets the available properties.
        /// </summary>
        /// <returns>Dictionary&lt;IValvariaPropertyGroup, IList&lt;IValvariaProperty&gt;&gt;.</returns>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            // Builds a map from each group to its properties in enumeration order, skipping any
            // property named exactly "CurveFitData"; a group with no other properties gets no
            // entry.
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> availablePropsDic = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();

            IValvariaPropertyList propertyList = this.UnityContainer.Resolve<IValvariaPropertyList>();
            foreach (IValvariaPropertyGroup group in propertyList.GroupList.Groups)
            {
                foreach (IValvariaProperty prop in group.Properties)
                {
                    if (!string.Equals(prop.Name, "CurveFitData"))
                    {
                        // A group's list is created when its first kept property is found, and
                        // later properties are appended to it.
                        if (availablePropsDic.ContainsKey(group))
                        {
                            availablePropsDic[group].Add(prop);
                        }
                        else
                        {
                            List<IValvariaProperty> subList = new List<IValvariaProperty>();
                            subList.Add(prop);
                            availablePropsDic.Add(group, subList);
                        }
                    }
                }
            }
            return availablePropsDic;
        }
        #region InitializeComboBoxItemSource
        /// <summary>
        /// Initializes the property ItemSources.
        /// </summary>
        private void InitializeComboBoxItemSource()
        {
            // Fills every combo-box source and selects the first entry of each; it is called once,
            // from the constructor.
            this.UpdatePropertyDetailInformation();
        }
     
        /// <summary>
        /// Updates the property detail information.
        /// </summary>
        private void UpdatePropertyDetailInformation()
        {
            // The list is built only when it is empty, from supported dimensions other than
            // "Unitless". After sorting, "Unitless" is inserted at the front, so it is always
            // first, even if the unit table has no such dimension.
            if (this.UnitTypeList.Count == 0)
            {
                List<string> unitTypes = new List<string>();
                foreach (IValvariaUnitDimension dimension in this._UnitTable.Dimensions)
                {
                    if(!dimension.Name.Equals("Unitless") )
                    {
                        if (this.IsSupportDimension(dimension.Name))
                        {
                            unitTypes.Add(dimension.Name);
                        }
                    }
                }
                unitTypes.Sort();
                unitTypes.Insert(0, "Unitless");
                this.UnitTypeList = unitTypes;
            }
            // Selecting the first type runs OnChangeUnitType, which fills the unit list, may read
            // the current case and sets the default limits.
            this.UnitType = this.UnitTypeList.First();

            // The options are added through the getter, so no list notification is raised.
            // Selecting the first option, whole crude, disables the range and sets the TextIBP and
            // TextFBP display texts.
            if (this.ApplyToOptions.Count == 0)
            {
                this.ApplyToOptions.Add(VALVARIABasicScreensResource.TextWholeCrude);
                this.ApplyToOptions.Add(VALVARIABasicScreensResource.TextFixedRange);
            }

            this.ApplyToSpecification = this.ApplyToOptions.First();
    
            // Adding through the getter bypasses the OutputFormatOptions setter, so the
            // notification and the default format selection are done explicitly here.
            if (this.OutputFormatOptions.Count == 0)
            {
                this.OutputFormatOptions.Add(VALVARIABasicScreensResource.TextGeneral);
                this.OutputFormatOptions.Add(VALVARIABasicScreensResource.TextScientific);
                OnPropertyChanged("OutputFormatOptions");
                this.OutputFormatSpec = VALVARIABasicScreensResource.TextGeneral;
            }

            // Temperature units are listed in table order, and every name is kept.
            if (this.ApplyTemperatureUnitsList.Count == 0)
            {
                List<string> localTemperatureUnits = new List<string>();
                foreach (IValvariaUnitValue unit in _UnitTable.FindDimension("Temperature").Values)
                {
                    localTemperatureUnits.Add(unit.Name);
                }
                this.ApplyTemperatureUnitsList = localTemperatureUnits;
            }

            // The case's current temperature unit becomes the first MinTemperatureUnit. It is
            // written to the field, so no notification is raised, and a case with no temperature
            // unit throws here.
            IValvariaUnitValue selectedUintVaue = this.CurrentCase.CurrentUnits.GetUnitValueForDimension("Temperature");

            this._MinTemperatureUnit = selectedUintVaue.Name;

        }

        /// <summary>
        /// Updates the unit by global unit set changed.
        /// </summary>
        /// <param name="currentUnit">The current unit.</param>
        /// <param name="curTempUnit">The current temp unit.</param>
        public void UpdateUnitByGlobalUnitSetChanged(string currentUnit,string curTempUnit)
        {
   
        }
        #endregion

        /// <summary>
        /// Updates the value and unit by change property unit.
        /// </summary>
        private void UpdateValueAndUnitByChangePropertyUnit()
        {
            // Every PropertyUnit assignment comes through here and reapplies the default limits
            // for the current UnitType.
            SetDefaultMinMaxValueOnUnitTypeChanged();
        }


        #region privateField
            /// <summary>
            /// Resolved once in the constructor and shared by unit-list building, limit conversion
            /// and the unit lookup during creation.
            /// </summary>
            private IValvariaUnitTable _UnitTable;
            /// <summary>
            /// Used only to publish VALVARIAPropertyCustomizationEvent after a property is created.
            /// </summary>
            private IEventAggregator EventAggregator;
            private VALVARIANewPropertyMethodCommonControlData _CommonControlData;
            /// <summary>
            /// Starts empty, so the constructor's first assignment of "Unitless" counts as a change
            /// and runs OnChangeUnitType.
            /// </summary>
            private string _UnitType = string.Empty;
            private Visibility _PropertyUnitVisibility = System.Windows.Visibility.Collapsed;
            private List<string> _UnitTypeList = new List<string>();
            private string _PropertyUnit = string.Empty;
            public bool _PropertyUnitEnable = true;
            private List<string> _PropUnitsList = new List<string>();
            /// <summary>
            /// Starts empty, so the constructor's first assignment counts as a change; the setter
            /// throws if given null.
            /// </summary>
            private string _ApplyToSpecification = string.Empty;
            private List<string> _ApplyToOptions = new List<string>();
            private bool _ApplyTemperatureRangeEnabled = false;
            /// <summary>
            /// The display texts start empty and the numeric apply temperatures start null; the
            /// numbers change only through the display setters in fixed-range mode.
            /// </summary>
            private string _MinApplyTemperatureDisplayValue = string.Empty;
            private Nullable<double> _MinApplyTemperature = null;
            private string _MinTemperatureUnit = string.Empty;
            private List<string> _ApplyTemperatureUnitsList = new List<string>();
            private string _MaxApplyTemperatureDisplayValue = string.Empty;
            private Nullable<double> _MaxApplyTemperature = null;
            /// <summary>
            /// The limits start null; the constructor's unit-type setup fills both with defaults.
            /// </summary>
            private Nullable<double> _MinValue = null;
            private string _MinValueUnit = string.Empty;
            private Nullable<double> _MaxValue = null;
            private string _MaxValueUnit = string.Empty;
            private string _BlendingSpec = string.Empty;
            /// <summary>
            /// Starts empty, so the first read of BlendingOptions fills in the defaults.
            /// </summary>
            private List<string> _BlendingOptions = new List<string>();
            private string _OutputFormatSpec = string.Empty;
            private List<string> _OutputFormatOptions = new List<string>();
        /// <summary>
        /// The _output precision
        /// </summary>
            private int _OutputPrecision = 2;
        #endregion
    }
}
