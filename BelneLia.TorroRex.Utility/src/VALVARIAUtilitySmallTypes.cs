using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The buttons of GenericWindow by their position in its button row.
    /// </summary>
    public enum GenericWndButtonType
    {
        OK = 0,
        Cancel = 1,
        Help = 2
    }

    /// <summary>
    /// The cut-point options FBPRule checks against.
    /// </summary>
    public class UnitOption
    {
        public double IBPCutPoint { get; set; }
    }

    /// <summary>
    /// One timed log message; TimeSpan is the time since the message before it.
    /// </summary>
    public class VALVARIALogItem
    {
        public VALVARIALogItem(DateTime time, string message)
        {
            Time = time;
            Message = message;
        }

        public DateTime Time { get; private set; }
        public string Message { get; private set; }
        public TimeSpan TimeSpan { get; private set; }

        public void SetTimeSpan(VALVARIALogItem previous)
        {
            TimeSpan = Time - previous.Time;
        }
    }

    /// <summary>
    /// The PIMS unit names offered for ticking in VALVARIAMultipleSelectionControl.
    /// </summary>
    public class VALVARIAPimsUnits
    {
        public List<VALVARIAPimsUnit> CurrentList { get; set; }
    }

    public class VALVARIAPimsUnit
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The molecular regression parameter edited in VALVARIAMolecularRegressionControl.
    /// </summary>
    public class VALVARIARegressionData
    {
        public IValvariaAssayMCParamBase Param { get; set; }
    }

    /// <summary>
    /// Where a property is shown: its group and name, and one include flag per
    /// VALVARIAPropertyDisplaySource, in the order of that enum.
    /// </summary>
    public class VALVARIAPropertyFilterCongiruration
    {
        private readonly bool[] _include;

        public VALVARIAPropertyFilterCongiruration(string groupName, string propName, params bool[] include)
        {
            GroupName = groupName;
            PropName = propName;
            _include = include;
        }

        public string GroupName { get; private set; }
        public string PropName { get; private set; }

        public bool PropertyNeedInclude(VALVARIAPropertyDisplaySource source)
        {
            int index = (int)source;
            return index < _include.Length && _include[index];
        }
    }
}

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A user-defined method read from its stored text (see VALVARIAUtility.GetUserMethodInformation).
    /// </summary>
    public class VALVARIAUserMethodInformation
    {
        public string MethodName { get; set; }
        public string FormulaString { get; set; }
        public string EngineFormulaString { get; set; }
        public List<VALVARIAPropertyInstanceInformation> IndependentProperties { get; set; }
    }

    /// <summary>
    /// A plotted property with its parameter, as plot settings keep it.
    /// </summary>
    public class PlotProperty
    {
        public string Property { get; set; }
        public string Unit { get; set; }
        public string DimensionName { get; set; }
        public string Group { get; set; }
        public string Method { get; set; }
        public string ParaName { get; set; }
        public string ParaValue { get; set; }
        public string ParaUnitValue { get; set; }
    }
}

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Which attributes of a property may not be edited, by property name. A property without
    /// an entry has every attribute editable. No part fills Configs (nothing builds a
    /// VALVARIAPropertyAttributeReadOnlyConfig): it is the host's table, empty in this program.
    /// </summary>
    public static class VALVARIAPropertyAttributeReadOnlyUtility
    {
        private static readonly Dictionary<string, VALVARIAPropertyAttributeReadOnlyConfig> _configs = new Dictionary<string, VALVARIAPropertyAttributeReadOnlyConfig>();

        public static Dictionary<string, VALVARIAPropertyAttributeReadOnlyConfig> Configs
        {
            get { return _configs; }
        }

        public static bool GetProppertyAttributeReadOnlyValue(string propertyName, string attributeName)
        {
            VALVARIAPropertyAttributeReadOnlyConfig config;
            return propertyName != null && _configs.TryGetValue(propertyName, out config) && config.GetAttributeReadOnlyValue(attributeName);
        }
    }

    /// <summary>
    /// A property name must have text and may not hold ':' or '@', which separate the fields of
    /// stored property and method descriptions.
    /// </summary>
    public static class VALVARIAPropertyNameChecker
    {
        public static bool IsPropertyNameValid(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(new[] { ':', '@' }) < 0;
        }
    }

    /// <summary>
    /// The methods defined for a property, which the edit-method dialog lists.
    /// </summary>
    public class VALVARIAPropertyMethodData
    {
        public VALVARIAPropertyMethodData()
        {
            UserMethodLst = new List<VALVARIAUserDefinedMethod>();
        }

        public List<VALVARIAUserDefinedMethod> UserMethodLst { get; set; }
    }
}
