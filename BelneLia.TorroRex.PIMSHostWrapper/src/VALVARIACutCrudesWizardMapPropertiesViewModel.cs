using System.Collections.Generic;
using System.ComponentModel;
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
    /// Map properties step of the cut crudes setup wizard: each PIMS property of the branches is
    /// mapped to an assay manager property. Leaving the step writes the mappings to the PIMS
    /// table's property infos and asks for the property map to be rebuilt.
    /// </summary>
    public class VALVARIACutCrudesWizardMapPropertiesViewModel : VALVARIACutCrudesWizardPimsBaseViewModel
    {
        private DataTable _table;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private bool _isChanged;

        public VALVARIACutCrudesWizardMapPropertiesViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIACutCrudesWizardMapPropertiesViewModel";
            _rawData.PropertyChanged += RawData_PropertyChanged;
        }

        /// <summary>
        /// The map crudes step, whose unit set is fixed once properties are mapped.
        /// </summary>
        public IValvariaCutCrudesWzdMapCrudes MapCrudes { get; set; }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        public IValvariaPropertyList ValvariaPropertyList
        {
            get { return UnityContainer.Resolve<IValvariaPropertyList>(); }
        }

        public List<ValvariaPropertyClass> PropFilter
        {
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

        public override bool IsChanged
        {
            get { return _isChanged; }
        }

        public override void BuildData()
        {
            _rawData.PropertyChanged -= RawData_PropertyChanged;
            Table = VALVARIAWizardPropertyMapTable.Build(_rawData, GetUIProperties(), ValvariaCase);
            _rawData.PropertyChanged += RawData_PropertyChanged;
            CheckIsCompleted();
        }

        /// <summary>
        /// Complete when every PIMS property is mapped.
        /// </summary>
        public override void CheckIsCompleted()
        {
            IsCompleted = _rawData.DataRecords.All(r => r.Tag is VALVARIADataTag && ((VALVARIADataTag)r.Tag).PropertyInstance != null);
        }

        /// <summary>
        /// The descriptions show values in the case's units, so they are built again.
        /// </summary>
        public void OnWzdUnitSetChanged()
        {
            if (Table != null)
            {
                SaveChange();
                BuildData();
            }
        }

        /// <summary>
        /// Writes each row's mapping to the PIMS table's property info of its tag (creating it
        /// when missing) and asks for the property map to be rebuilt.
        /// </summary>
        public override void SaveChange()
        {
            if (PimsTable == null)
            {
                return;
            }
            foreach (VALVARIADataRecord record in _rawData.DataRecords)
            {
                string code = record[VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode] as string;
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (string.IsNullOrEmpty(code) || tag == null)
                {
                    continue;
                }
                IValvariaCutCrudesPropertyInfo propInfo = PimsTable.PropInfoList.FirstOrDefault(p => p.PIMSPropertyCode == code);
                if (propInfo == null)
                {
                    propInfo = PimsTable.CreatePropertyInfo(code, ValvariaCase);
                    propInfo.IsFromPIMS = true;
                }
                propInfo.PIMSPropertyDesc = record[VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyDescription] as string;
                // A cleared cell drops the mapping; a parameter edited to another property, unit
                // or method gives a new instance.
                if (string.IsNullOrEmpty(record[VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty] as string))
                {
                    tag.PropertyInstance = null;
                }
                else if (tag.PropertyParameter != null && !string.IsNullOrEmpty(tag.PropertyParameter.PropertyName)
                    && !string.Equals(record[VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty] as string, DescriptionOf(tag.PropertyInstance)))
                {
                    tag.PropertyInstance = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, ValvariaUnitTable, tag.PropertyParameter);
                }
                propInfo.AssayManagerPropInstance = tag.PropertyInstance;
                propInfo.AssayManagerPropName = tag.PropertyInstance == null || tag.PropertyInstance.Property == null ? null : tag.PropertyInstance.Property.Name;
            }
            _isChanged = false;
            EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>().Publish(new VALVARIAPimsBuildPropertyMapEventArgs());
        }

        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "GetPropertyInvalidType")
            {
                VALVARIAWizardPropertyMapTable.RunGetPropertyInvalidType(_rawData, args);
            }
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            if (e.ClickedButton == VALVARIAWizardButton.Cancel)
            {
                CloseWizard(e.ClickedButton, true, false);
            }
        }

        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (string.Equals(e.NewVmType, Type))
            {
                BuildData();
            }
            else if (string.Equals(e.OldVmType, Type))
            {
                SaveChange();
                if (string.Equals(e.NewVmType, "VALVARIACutCrudesWizardTransferDataViewModel"))
                {
                    CheckAssaySourceInTrsfDataStep();
                }
            }
        }

        /// <summary>
        /// Reached from the map crudes, define cut points and transfer data steps.
        /// </summary>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
            string oldType = oldStep == null ? null : oldStep.VmType;
            return oldType == "VALVARIACutCrudesWizardMapCrudesViewModel"
                || oldType == "VALVARIACutCrudesWizardDefineCutPointsViewModel"
                || oldType == "VALVARIACutCrudesWizardTransferDataViewModel";
        }

        /// <summary>
        /// The PIMS properties of all branches, first branch first, each tag once; a tag already
        /// mapped in the PIMS table keeps that mapping. Without branches the PIMS table's property
        /// infos are shown.
        /// </summary>
        private List<AFAMUIProperty> GetUIProperties()
        {
            List<AFAMUIProperty> uiProperties = new List<AFAMUIProperty>();
            if (CutCrudesVms != null)
            {
                foreach (VALVARIAReCutViewModel cutCrudesVm in CutCrudesVms.Where(x => x.RecutService != null))
                {
                    foreach (AFAMUIProperty uiProperty in cutCrudesVm.RecutService.GetUIProperty())
                    {
                        if (!uiProperties.Any(x => string.Equals(x.Tag, uiProperty.Tag)))
                        {
                            uiProperties.Add(uiProperty);
                        }
                    }
                }
            }
            List<AFAMUIProperty> saved = VALVARIAWizardPropertyMapTable.FromPropInfos(PimsTable);
            if (uiProperties.Count == 0)
            {
                return saved;
            }
            foreach (AFAMUIProperty uiProperty in uiProperties)
            {
                AFAMUIProperty mapped = saved.FirstOrDefault(x => string.Equals(x.Tag, uiProperty.Tag) && x.PropertyInstance != null);
                if (mapped != null)
                {
                    uiProperty.PropertyInstance = mapped.PropertyInstance;
                    uiProperty.PropertyName = mapped.PropertyName;
                }
            }
            return uiProperties;
        }

        private string DescriptionOf(IValvariaPropertyInstance instance)
        {
            return instance == null ? null
                : VALVARIAUtility.GetDescriptionStringFromParameter(VALVARIAUtility.GetPropertyParameterFromInstance(instance, ValvariaCase.CurrentUnits), ValvariaCase.CurrentUnits);
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Item[]")
            {
                return;
            }
            _isChanged = true;
            if (MapCrudes != null)
            {
                MapCrudes.SetIsUnitEnabled(false);
            }
            CheckIsCompleted();
        }
    }
}
