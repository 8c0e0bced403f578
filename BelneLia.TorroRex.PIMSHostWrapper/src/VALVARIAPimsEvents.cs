using System;
using System.Collections.Generic;
using System.Windows.Media;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    // Events of the PIMS screens that carry no data of their own or only what their publishers
    // and subscribers exchange.
    public class UpdateStatusTextEvent : RoutedCompositePresentationEvent<UpdateStatusTextEventArgs>
    {
    }

    public class UpdateStatusTextEventArgs : System.EventArgs
    {
        public string Text { get; set; }

        public Brush TextForeground { get; set; }
    }

    public class VALVARIAAssaySummaryChangeEvent : RoutedCompositePresentationEvent<VALVARIAAssaySummaryChangeEventArgs>
    {
    }

    public class VALVARIAAssaySummaryChangeEventArgs : System.EventArgs
    {
        public VALVARIAAssaySummaryChangeEventArgs(string changedType, IEnumerable<Guid> assaysID)
        {
            ChangedType = changedType;
            AssaysID = assaysID;
        }

        /// <summary>
        /// The name of the summary item that changed, e.g. "AssayPIMSTag".
        /// </summary>
        public string ChangedType { get; set; }

        public IEnumerable<Guid> AssaysID { get; set; }

        /// <summary>
        /// The publisher, so it can skip its own event.
        /// </summary>
        public object OriginalSource { get; set; }
    }

    public class VALVARIABuildTowerLossCutEvent : RoutedCompositePresentationEvent<VALVARIABuildTowerLossCutEventArgs>
    {
    }

    public class VALVARIABuildTowerLossCutEventArgs : System.EventArgs
    {
    }

    public class VALVARIADeleteNodeEvent : RoutedCompositePresentationEvent<VALVARIADeleteNodeEventArgs>
    {
    }

    public class VALVARIADeleteNodeEventArgs : System.EventArgs
    {
        /// <summary>
        /// The node whose children were removed.
        /// </summary>
        public IValvariaViewModel Updatenode { get; set; }

        public List<IValvariaViewModel> SubModels { get; set; }
    }

    public class VALVARIAExecuteRecutEvent : RoutedCompositePresentationEvent<VALVARIAExecuteRecutEventEventArgs>
    {
    }

    public class VALVARIAExecuteRecutEventEventArgs : System.EventArgs
    {
        public string AssayBranchName { get; set; }

        public IEnumerable<IValvariaAssay> Assays { get; set; }

        /// <summary>
        /// Handed to the branch's preview before it recuts the assays.
        /// </summary>
        public object AssayValueList { get; set; }
    }

    public class VALVARIAGlobalUnitSetChangedEvent : RoutedCompositePresentationEvent<VALVARIAGlobalUnitSetChangedEventArgs>
    {
    }

    public class VALVARIAGlobalUnitSetChangedEventArgs : System.EventArgs
    {
        // No subscriber reads the unit set names or the flags.
        public VALVARIAGlobalUnitSetChangedEventArgs(string oldUnitSetName, string newUnitSetName, bool isUnitSetConverted, bool isViewRefreshed)
        {
        }

        public Guid CaseId { get; set; }
    }

    public class VALVARIAPimsGetBuyTableIsValidEvent : RoutedCompositePresentationEvent<VALVARIAPimsGetBuyTableIsValidEventArgs>
    {
    }

    public class VALVARIAPimsGetBuyTableIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetCrdDistlTableIsValidEvent : RoutedCompositePresentationEvent<VALVARIAPimsGetCrdDistlTableIsValidEventArgs>
    {
    }

    public class VALVARIAPimsGetCrdDistlTableIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetPropertyMapIsValidEvent : RoutedCompositePresentationEvent<VALVARIAPimsGetPropertyMapIsValidEventArgs>
    {
    }

    public class VALVARIAPimsGetPropertyMapIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetRecutSetupIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetRecutCutInformationIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetRecutFractionModelIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetRecutPropertyCutMapIsValidEventArgs : System.EventArgs
    {
        /// <summary>
        /// True until a subscriber that finds its table invalid says otherwise.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    public class VALVARIAPimsGetRecutSetupInfosEvent : RoutedCompositePresentationEvent<VALVARIAPimsGetRecutSetupInfosEventArgs>
    {
    }

    public class VALVARIAPimsGetRecutSetupInfosEventArgs : System.EventArgs
    {
        public List<IValvariaCutCrudesSetUp> SetupInfos { get; set; }
    }

    public class VALVARIAPimsRetrievePimsDataEvent : RoutedCompositePresentationEvent<VALVARIAPimsRetrievePimsDataEventArgs>
    {
    }

    public class VALVARIAPimsRetrievePimsDataEventArgs : System.EventArgs
    {
    }

    public class VALVARIAPimsSceFinishedEvent : RoutedCompositePresentationEvent<VALVARIAPimsSceFinishedEventArgs>
    {
    }

    public class VALVARIAPimsSceFinishedEventArgs : System.EventArgs
    {
        private List<string> _cds = new List<string>();

        public string AssayBranchName { get; set; }

        public string PimsAssayCode { get; set; }

        public string AssayName { get; set; }

        public double Quality { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// The crude units the evaluated crude runs on.
        /// </summary>
        public List<string> CDs
        {
            get { return _cds; }
        }
    }

    public class VALVARIAPimsUpdateBuyToPimsEvent : RoutedCompositePresentationEvent<VALVARIAPimsUpdateBuyToPimsEventArgs>
    {
    }

    public class VALVARIAPimsUpdateBuyToPimsEventArgs : System.EventArgs
    {
        public List<string> AddedCrudeTags { get; set; }
    }

    public class VALVARIAPimsUpdateCrdDistlToPimsEvent : RoutedCompositePresentationEvent<VALVARIAPimsUpdateCrdDistlToPimsEventArgs>
    {
    }

    public class VALVARIAPimsUpdateCrdDistlToPimsEventArgs : System.EventArgs
    {
        public List<string> AddedCrudeTags { get; set; }

        public List<string> DeactivatedCrudeTags { get; set; }
    }

    public class VALVARIAPimsUpdateExcelFileInfoEvent : RoutedCompositePresentationEvent<VALVARIAPimsUpdateExcelFileInfoEventArgs>
    {
    }

    public class VALVARIAPimsUpdateExcelFileInfoEventArgs : System.EventArgs
    {
    }

    public class VALVARIAPimsValidateBuyTableEvent : RoutedCompositePresentationEvent<VALVARIAPimsValidateBuyTableEventArgs>
    {
    }

    public class VALVARIAPimsValidateBuyTableEventArgs : System.EventArgs
    {
    }

    public class VALVARIAPimsValidateCrdDistlTableEvent : RoutedCompositePresentationEvent<VALVARIAPimsValidateCrdDistlTableEventArgs>
    {
    }

    public class VALVARIAPimsValidateCrdDistlTableEventArgs : System.EventArgs
    {
    }

    public class VALVARIAPimsValidateRecutEvent : RoutedCompositePresentationEvent<VALVARIAPimsValidateRecutEventArgs>
    {
    }

    public class VALVARIAPimsValidateRecutEventArgs : System.EventArgs
    {
    }

    public class VALVARIAPropertyDetailChangedEvent : RoutedCompositePresentationEvent<VALVARIAPropertyDetailChangedEventArgs>
    {
    }

    public class VALVARIAPropertyDetailChangedEventArgs : System.EventArgs
    {
    }

    public class VALVARIARefreshTreeEvent : RoutedCompositePresentationEvent<VALVARIARefreshTreeEventArgs>
    {
    }

    public class VALVARIARefreshTreeEventArgs : System.EventArgs
    {
        /// <summary>
        /// What happened to the tree, e.g. "update".
        /// </summary>
        public string Type { get; set; }
    }

}
