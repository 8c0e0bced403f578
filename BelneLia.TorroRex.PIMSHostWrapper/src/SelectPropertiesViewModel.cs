/*
 * Keeps the property mapping grid of the wizard in _rawData, built by
 * VALVARIAWizardPropertyMapTable from the PIMS table's property info and the case. The grid checks
 * each edit through "GetPropertyInvalidType", and the next step reads the outcome through
 * "GetSelectedProperties". Because that step can be reached first, this one also builds its table
 * when navigation goes there while no table exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Select properties step of the micro cut wizard: the PIMS properties of the PIMS table with
    /// the assay manager properties they map to, which can be changed here. The mapped ones go to
    /// the micro cut table.
    /// </summary>
    public class SelectPropertiesViewModel : VALVARIAGenerateMicroCutBasicViewModel
    {
        private DataTable _table;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        public SelectPropertiesViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "SelectPropertiesViewModel";
            TextStepTitle = "Select Property";
        }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        public IValvariaPropertyList ValvariaPropertyList
        {
            get { return UnityContainer.Resolve<IValvariaPropertyList>(); }
        }

        public List<ValvariaPropertyClass> PropFilter
        {
            // A new list on each read, holding only the PIMS property class.
            get { return new List<ValvariaPropertyClass> { ValvariaPropertyClass.PIMSProperties }; }
        }

        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            return VALVARIAWizardPropertyMapTable.GetAvailableProperties(ValvariaPropertyList);
        }

        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            return ValvariaPropertyList.GroupList.Groups;
        }

        public override void BuildData()
        {
            // _rawData is the record store that both the grid and RunCommand use, so the selected
            // properties are read from the same records the table shows.
            Table = VALVARIAWizardPropertyMapTable.Build(_rawData, VALVARIAWizardPropertyMapTable.FromPropInfos(PimsTable), ValvariaCase);
        }

        /// <summary>
        /// "GetPropertyInvalidType" checks a mapping the grid is about to take; "GetSelectedProperties"
        /// gives the tags of the mapped properties.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "GetPropertyInvalidType":
                    VALVARIAWizardPropertyMapTable.RunGetPropertyInvalidType(_rawData, args);
                    break;
                case "GetSelectedProperties":
                    VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                    if (result != null)
                    {
                        // Only rows with a nonempty assay manager property count: rows (P1, "API")
                        // and (P2, empty) give ["P1"], the PIMS property tags in row order.
                        result.Result = _rawData.DataRecords
                            .Where(r => !string.IsNullOrEmpty(r[VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty] as string))
                            .Select(r => r[VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode] as string).ToList();
                    }
                    break;
            }
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // This step closes the wizard on Cancel or the close button, not on Finish.
            if (string.Equals(e.CurrentStepVMType, Type) && (e.ClickedButton == VALVARIAWizardButton.Cancel || e.ClickedButton == VALVARIAWizardButton.CloseButton))
            {
                RaiseCloseWizard(e.ClickedButton);
            }
        }

        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            // The second case fills _rawData when the user jumps straight to the cut property
            // step, so GetSelectedProperties reads a built table instead of empty records.
            if (string.Equals(e.NewVmType, Type) || (Table == null && string.Equals(e.NewVmType, "SelectCutPropertyCellViewModel")))
            {
                BuildData();
            }
        }
    }
}
