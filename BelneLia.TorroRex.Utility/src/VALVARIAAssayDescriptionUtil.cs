/*
 * Builds a checklist of assay description items for a view to bind to, and moves their checked
 * state to and from plain info records. VALVARIAAssayDescriptionVM fills an observable collection
 * of VALVARIAAssayDescriptionViewModel items in a fixed order, each with a type, a localized
 * display name and an unchecked flag. The caller can leave some types out. Checked state is read
 * back per type through GetValueByPropName, or as a name-and-flag list through
 * GetAssayDescriptions, and SetAssayDescriptions restores it by matching on display name. Every
 * write to an item's check flag raises a notification and marks that item as changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Linq;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// One row of the checklist. Only IsChecked raises PropertyChanged, so a change to
    /// DescriptionType or DescriptionName made after binding is not announced to the view.
    /// </summary>
    public class VALVARIAAssayDescriptionViewModel : INotifyPropertyChanged
    {
        #region PublicMethods

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the backing fields directly, so a new item starts with IsChanged false and raises
        /// no event, whatever ischecked is.
        /// </summary>
        public VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType type, string name, bool ischecked)
        {
            _DescriptionType = type;
            _DescriptionName = name;
            _IsChecked = ischecked;
        }
        #endregion
        #region Properties
        private ValvariaDescriptionItemType _DescriptionType;
        public ValvariaDescriptionItemType DescriptionType
        {
            get { return _DescriptionType; }
            set { _DescriptionType = value; }
        }
        private string _DescriptionName;
        public string DescriptionName
        {
            get { return _DescriptionName; }
            set { _DescriptionName = value; }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            // Every assignment counts as a change, even one that stores the same value again.
            // IsChanged becomes true and the event fires in both cases.
            set
            {
                _IsChecked = value;
                _IsChanged = true;
                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
        /// <summary>
        /// Only the IsChecked setter sets this to true, and nothing in this class clears it. A
        /// caller that wants to track later edits must reset it through this setter.
        /// </summary>
        private bool _IsChanged;
        public bool IsChanged
        {
            get 
            {
                return _IsChanged;
            }
            set
            {
                _IsChanged = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// VALVARIAAssayDescriptionVM
    /// </summary>
    public class VALVARIAAssayDescriptionVM : INotifyPropertyChanged
    {
        #region Fields
        private bool _Insert = false;
        /// <summary>
        /// Created here, so AssayDescriptions is non-null unless a caller assigns null through its
        /// setter.
        /// </summary>
        private ObservableCollection<VALVARIAAssayDescriptionViewModel> _AssayDescriptions = new ObservableCollection<VALVARIAAssayDescriptionViewModel>();
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// The list names types to hide, not types to show. A null list yields all 13 items. A
        /// non-null list only affects Region, Country and AssayDate; the other ten types are added
        /// in both branches.
        /// </summary>
        public VALVARIAAssayDescriptionVM(List<ValvariaDescriptionItemType> typeList = null)
        {
            if (typeList == null)
            {
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.PISMTag, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_PISMTag, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.ID, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_ID, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Region, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Region, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Country, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Country, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Well, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Well, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.MeasureLabName, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_MeasureLabName, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SampleDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SampleDate, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.AssayDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_AssayDate, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SampleID, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SampleID, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SourceAssay, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SourceAssay, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationPerson, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationPerson, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationDate, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationNote, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationNote, false));
            }
            else
            {
                // Follows the same order as the null branch, so the remaining items keep their
                // relative positions. For example, a typeList holding Country and AssayDate gives
                // 11 items, with Region still third.
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.PISMTag,  BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_PISMTag, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.ID, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_ID, false));
                // Only these three types are tested against the list, so other types in typeList
                // have no effect, and a duplicate entry hides the item no more than a single entry
                // does.
                if (!typeList.Contains(ValvariaDescriptionItemType.Region))
                    _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Region, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Region, false));

                if (!typeList.Contains(ValvariaDescriptionItemType.Country))
                    _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Country, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Country, false));
                
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.Well, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_Well, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.MeasureLabName, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_MeasureLabName, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SampleDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SampleDate, false));
                
                if (!typeList.Contains(ValvariaDescriptionItemType.AssayDate))
                    _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.AssayDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_AssayDate, false));
                
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SampleID, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SampleID, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.SourceAssay, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_SourceAssay, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationPerson, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationPerson, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationDate, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationDate, false));
                _AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType.CharacterizationNote, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationNote, false));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The setter replaces the whole collection without raising PropertyChanged, so a bound
        /// view is not told of the swap.
        /// </summary>
        public ObservableCollection<VALVARIAAssayDescriptionViewModel> AssayDescriptions
        {
            get { return _AssayDescriptions; }
            set { _AssayDescriptions = value; }
        }

        public bool Insert
        {
            get
            {
                return _Insert;
            }
            set
            {
                _Insert = value;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Scans the items without stopping at the first match. If two items share a type, the last
        /// one's flag wins. A type with no item, such as Region hidden by the constructor's list,
        /// returns false.
        /// </summary>
        public bool GetValueByPropName(ValvariaDescriptionItemType descriptioType)
        {
            bool returnValue = false;
            // ToList makes a new list first, so the scan walks the items as they were when the
            // call began.
            AssayDescriptions.ToList().ForEach(ad =>
                {
                    if (ad.DescriptionType == descriptioType)
                    {
                        returnValue = ad.IsChecked;
                    }
                });
            return returnValue;
        }
        #endregion

        #region PropertyChange
        public event PropertyChangedEventHandler PropertyChanged;
        #region OnPropertyChanged
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Get the assay description infos
        /// </summary>
        public List<VALVARIAAssayDescriptionInfo> GetAssayDescriptions()
        {
            // Returns an empty list rather than null when the collection is missing, so callers
            // can iterate the result without a check.
            List<VALVARIAAssayDescriptionInfo> desInfo = new List<VALVARIAAssayDescriptionInfo>();
            if (this.AssayDescriptions == null)
                return desInfo;

            foreach (VALVARIAAssayDescriptionViewModel des in this.AssayDescriptions)
            {
                // Null entries are skipped, so the result can be shorter than the collection. Each
                // record carries the display name and the flag but not the DescriptionType.
                if (des != null)
                    desInfo.Add(new VALVARIAAssayDescriptionInfo(des.DescriptionName, des.IsChecked));                    
            }
            return desInfo;
        }

        /// <summary>
        /// Set the assay description infos
        /// </summary>
        /// <param name="desinfo"></param>
        public void SetAssayDescriptions(List<VALVARIAAssayDescriptionInfo> desinfo)
        {
            // A null list leaves every item as it was. An empty list matches nothing and also
            // changes nothing.
            if (desinfo == null)
                return;
            foreach (VALVARIAAssayDescriptionViewModel des in this.AssayDescriptions)
            {
                // Matches on the localized display name with an ordinal, case-sensitive
                // comparison. A record saved under different display text for the same type is
                // therefore not applied. When several records share a name, the first one wins.
                VALVARIAAssayDescriptionInfo tempDes = desinfo.FirstOrDefault(d => System.String.Equals(d.DescriptionName, des.DescriptionName));
                // Going through the IsChecked setter marks each matched item changed and raises
                // PropertyChanged, even when the flag keeps its value. Items with no matching
                // record keep their current state.
                if (tempDes != null)
                    des.IsChecked = tempDes.IsChecked;
            }
        }
    }
}
