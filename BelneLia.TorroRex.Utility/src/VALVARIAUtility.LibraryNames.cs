/*
 * Library-related helpers. It holds two fixed lists, maps a dimension to a unit string, and checks
 * whether two property parameters are equal. It converts assay description labels both ways
 * between fixed engine names and localized display text, and GetEngineName… and GetDisplayName…
 * are inverses for the five known names. It also builds one description line per unit set for a
 * property instance and opens a modal window hosting a library utility control.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {
        /// <summary>
        /// Twelve fixed names, each base name followed by its "Min" and "Max" forms.
        /// </summary>
        public static readonly List<string> CalibrationParameter = new List<string>() { "ECP", "ECP Min", "ECP Max", "SITOP", "SITop Min", "SITop Max", "SI BOT", "SIBot Min", "SIBot Max", "ECPOffSet", "ECPOffSet Min", "ECPOffSet Max" };
        /// <summary>
        /// Nine ascending values from 0 to 100.
        /// </summary>
        public static readonly List<double> DefaultYieldList = new List<double>() { 0, 5, 10, 30, 50, 70, 90, 95, 100 };
        /// <summary>
        /// Maps a dimension name to a unit string, and two dimensions also depend on the property
        /// name. For example, ("Length", "SmokePt") gives "mm" while ("Length", any other name)
        /// gives "m". A "Percent" property in the listed element set gives "ppm", other percent
        /// properties give "%", and an unknown dimension gives an empty string.
        /// </summary>
        private static string GetCSVPropertyUnit(string dimension, string propName)
        {
            switch (dimension)
            {
                case "Temperature":
                    return "K";
                case "Percent":
                    if (propName == "BasicNitrogenByWt" || propName == "NickelByWt" || propName == "NitrogenByWt" || propName == "CopperByWt" || propName == "VanadiumByWt" || propName == "IronByWt")
                    {
                        return "ppm";
                    }
                    else
                    {
                        return "%";
                    }
                case "Kinematic Visc.":
                    return "cSt";
                case "Standard Density":
                    return "kg/m3";
                case "Length":
                    if (String.Equals(propName, "SmokePt"))
                    {
                        return "mm";
                    }
                    else
                    {
                        return "m";
                    }
                case "Small Length":
                    return "mm";
                case "Acidity":
                    return "mg KOH/g";
                case "Volume Acidity":
                    return "mg KOH/100mL";
                case "Pressure":
                    return "kPa";
                case "Volume":
                    return "m3";
                default:
                    return String.Empty;
            }
        }
        /// <summary>
        /// Names must match exactly, or the method returns false at once. Object parameter values
        /// are compared as strings only when both are non-null. The numeric parameter check runs
        /// only when both values and all four unit fields are present; otherwise the result rests
        /// on the name and object checks alone.
        /// </summary>
        public static bool IsTheSameProperty(VALVARIAPropertyParameter prop1, VALVARIAPropertyParameter prop2)
        {
            bool compare = false;

            //name
            if (String.Equals(prop1.PropertyName, prop2.PropertyName))
            {
                compare = true;
            }
            else
            {
                return false;
            }

            //object parameter
            if (compare && prop1.ParameterObjectValue != null && prop2.ParameterObjectValue != null)
            {
                compare = false;
                if (String.Equals(prop1.ParameterObjectValue as string, prop2.ParameterObjectValue as string))
                {
                    compare = true;
                }
            }

            //property
            if (compare)
            {
                if (prop1.ParameterValue.HasValue)
                {
                    if (prop2.ParameterValue.HasValue && prop1.ParameterUnitValue != null && prop2.ParameterUnitValue != null && prop1.ParameterUnit != null && prop2.ParameterUnit != null)
                    {
                        compare = false;
                        // The parameter value is compared exactly, not within the tolerance used
                        // by VALVARIAComparison.
                        if (String.Equals(prop1.ParameterUnit, prop2.ParameterUnit) && String.Equals(prop1.ParameterUnitValue, prop2.ParameterUnitValue) && Object.Equals(prop1.ParameterValue, prop2.ParameterValue))
                        {
                            compare = true;
                        }
                    }
                }
            }

            return compare;
        }
        /// <summary>
        /// Turns a localized display label back into its fixed engine name by comparing it against
        /// the resource strings in turn. Text that matches none is returned unchanged.
        /// </summary>
        public static string GetEngineNameByDisplayNameForLibraryAssayDescription(string displayName)
        {
            if (String.Equals(VALVARIABasicScreensResource.TextAssay, displayName))
            {
                return "Assay";
            }
            if (String.Equals(VALVARIABasicScreensResource.TextLibraryName, displayName))
            {
                return "Library Name";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayCtrl_SampleInfo_AssayDate, displayName))
            {
                return "Assay date";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Region, displayName))
            {
                return "Region";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Country, displayName))
            {
                return "Country";
            }
            return displayName;
        }
        /// <summary>
        /// Builds the text labels for a property instance. With no parameter it returns just the
        /// property name. With a parameter string and a parameter unit it returns one line per unit
        /// set in the table. With a parameter string but no unit it returns a single "name @ value"
        /// line, and with an empty parameter string it returns an empty list.
        /// </summary>
        public static List<string> GetPropertyDescriptionForFixedPropertyInstanceInLibrary(IValvariaPropertyInstance prop, IUnityContainer container, IValvariaUnitTable unitTable)
        {
            if (prop.Parameter == null)
            {
                return new List<string> { prop.Property.Name };
            }
            if (prop.Parameter != null && !String.IsNullOrEmpty(prop.Parameter.ValueInDefaultUnitsString) && prop.ParameterUnitValue != null)
            {
                List<string> strList = new List<string>();
                List<IValvariaUnitValue> uvList = new List<IValvariaUnitValue>();
                // Each unit set supplies its unit for the property's parameter dimension, so the
                // output has one entry per unit set, and an empty table yields an empty list.
                foreach (IValvariaUnitSet i in unitTable.UnitSets.ToList())
                {
                    IValvariaUnitValue uv = i.GetUnitValueForDimension(prop.Property.ParameterUnitDimensionName);
                    uvList.Add(uv);
                }
                foreach (IValvariaUnitValue i in uvList)
                {
                    IValvariaUnitValue sourceValue = prop.Property.ParameterUnits.FindValue(prop.ParameterUnitValue.Name);
                    IValvariaUnitValue destValue = i;
                    // The value is read in the instance's own parameter unit, the unit it is
                    // converted from.
                    double sourceDouble = prop.Parameter.GetValueInUnits(prop.ParameterUnitValue);
                    double destDouble = ConvertValueBetweenUnits(sourceValue, destValue, sourceDouble);
                    // Fahrenheit and percent are written without decimals and every other unit
                    // with two. For example, a converted value of 211.7 to "F" prints as "212 F",
                    // while 373.15 to "K" prints as "373.15 K".
                    string format = (destValue.Name.Equals("F") || destValue.Name.Equals("%")) ? "F0" : "F2";
                    string str = prop.Property.Name;
                    str += " @ " + destDouble.ToString(format) + " " + destValue.Name;
                    strList.Add(str);
                }
                return strList;
            }
            if (prop.Parameter != null && !String.IsNullOrEmpty(prop.Parameter.ValueInDefaultUnitsString) && prop.ParameterUnitValue == null)
            {
                string str = prop.Property.Name + " @ " + prop.Parameter.ValueInDefaultUnitsString;
                return new List<string> { str };
            }
            return new List<string>();
        }
        /// <summary>
        /// Maps a fixed engine name to its localized display text. Any name outside the five cases
        /// passes through unchanged.
        /// </summary>
        public static string GetDisplayNameByEngineNameForLibraryAssayDescription(string engineName)
        {
            string res = engineName;
            switch (engineName)
            {
                case "Assay":
                    res = VALVARIABasicScreensResource.TextAssay;
                    break;
                case "Library Name":
                    res = VALVARIABasicScreensResource.TextLibraryName;
                    break;
                case "Assay date":
                    res = VALVARIABasicScreensResource.Text_AssayCtrl_SampleInfo_AssayDate;
                    break;
                case "Region":
                    res = VALVARIABasicScreensResource.Text_AssayDescDlg_Region;
                    break;
                case "Country":
                    res = VALVARIABasicScreensResource.Text_AssayDescDlg_Country;
                    break;
                default:
                    break;
            }
            return res;
        }
        /// <summary>
        /// Opens a modal dialog that blocks until the user closes it.
        /// </summary>
        public static void PopupChevronLibraryUtility()
        {
            BelneLia.TorroRex.Utility.ChevronLibraryUtility utility = new BelneLia.TorroRex.Utility.ChevronLibraryUtility();
            // Dependencies are injected into the control before it is placed in the window.
            VALVARIAGlobalObjectAccessor.Instance.BuildUpInstance(utility);
            utility.Width = 600;
            GenericWindow win = new GenericWindow()
            {
                Title = VALVARIABasicScreensResource.TextChevronLibraryUtility
            };
            win.SetButtonAlignment(System.Windows.HorizontalAlignment.Right);
            win.SetContent(utility);
            // Setting the owner to the main window keeps the dialog tied to it.
            win.Owner = Application.Current.MainWindow;
            // The Help button is collapsed even though a help id is set on the next line.
            win.CollapseButton((int)GenericWndButtonType.Help, Visibility.Collapsed);
            win.SetHelpId("824");
            win.ShowDialog();
        }
    }
}
