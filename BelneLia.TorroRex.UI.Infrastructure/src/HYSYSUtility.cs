using System;
using System.IO;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Helpers the HYSYS/RefSYS import uses on the assays it creates.
    /// </summary>
    public static class HYSYSUtility
    {
        /// <summary>
        /// Folder the import writes its log into.
        /// </summary>
        public static string LogFileFolder
        {
            get { return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Cuts the assay onto the hypothetical components of its fluid package, filling its
        /// RefSYS property table.
        /// </summary>
        public static void CalculatePropertyTable(IUnityContainer container, IValvariaAssay assay)
        {
            if (assay.RefSYSPropertyTable != null)
            {
                assay.ReCut(assay.RefSYSPropertyTable);
            }
        }

        /// <summary>
        /// Returns the property of that name, creating it as a user-defined data property with the
        /// given range when the property list does not hold it yet.
        /// </summary>
        public static IValvariaProperty CreateUserDefinedDataProperty(IUnityContainer container, IEventAggregator eventAggregator, string name, double maxValue, double minValue)
        {
            IValvariaPropertyList propertyList = container.Resolve<IValvariaPropertyList>();
            IValvariaProperty property = propertyList.Find(name);
            if (property == null)
            {
                property = propertyList.CreateProperty(name, VALVARIAPropertyGroupName.group_UserDefined);
                property.RangeMin = minValue;
                property.RangeMax = maxValue;
                eventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Publish(
                    new VALVARIAPropertyCustomizationEventArgs(property.uuid, VALVARIAPropertyCustomerizationType.PropertyAdded));
            }
            return property;
        }
    }
}
