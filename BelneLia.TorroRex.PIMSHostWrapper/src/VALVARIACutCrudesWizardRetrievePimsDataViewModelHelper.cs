/*
 * Loads the PIMS assay data for the cut-crudes wizard and checks it before the wizard goes on. If
 * the service proxy has no data yet, the data is fetched on a work thread behind a progress
 * window. Otherwise the data is rebuilt from the JSON blobs stored on the current case's PIMS
 * tables. On both branches, three consistency checks run next, and any failure ends the
 * application. When they all pass, the servicer flag is set, the buy and crude-distillation tree
 * nodes are refreshed, and the events that rebuild those tables are published.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PSCAssayContract;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DataPresenter;
using System.Threading;
using System.Windows.Input;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIACutCrudesWizardRetrievePimsDataViewModelHelper
    {
        IUnityContainer _container;
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        IEventAggregator _eventAggregator;
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                // Assigning the same aggregator again returns early, so it is not unsubscribed and
                // subscribed a second time. Because the field starts null, the constructor's first
                // assignment always goes on to SubscribeEvent unless null is passed.
                if (_eventAggregator == value)
                    return;
                if (_eventAggregator != null)
                    UnsubscribeEvent(_eventAggregator);
                _eventAggregator = value;
                SubscribeEvent(_eventAggregator);
            }
        }

        private void UnsubscribeEvent(IEventAggregator eventAggregator)
        { }

        private void SubscribeEvent(IEventAggregator eventAggregator)
        { }

        private void RetrievePimsDataEventHandler(VALVARIAPimsRetrievePimsDataEventArgs e)
        {
            RetrievePimsData();
        }

        IValvariaDocument _valvariaDocument;
        private IValvariaDocument ValvariaDocument
        {
            get
            {
                // The document is resolved lazily and cached after the first non-null result.
                // UnityContainer must already be set, which the constructor does before anything
                // else can reach this getter.
                if (_valvariaDocument == null)
                {
                    _valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                }
                return _valvariaDocument;
            }
        }

        public VALVARIACutCrudesWizardRetrievePimsDataViewModelHelper(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            // EventAggregator is assigned through its setter rather than the field, so the
            // subscription step runs.
            EventAggregator = eventAggregator;
        }

        private string ProgressWindowRetrievingPimsDataMessage
        {
            get
            {
                return "Please wait while we retrieve assays data from PIMS...";
            }
        }

        public void RetrievePimsData()
        {
            string strMsg;

            // Without retrieved data, the work thread fetches it from the service. With data
            // already present, it is read back from the case instead.
            if (!AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                VALVARIAProgressWindowHelp.Initialize(null);                //Initialize the progress window
                VALVARIAProgressWindowHelp.InitializeProgressWindow(
                    ProgressWindowRetrievingPimsDataMessage);           //Initialize the progress window: content message
                VALVARIAProgressWindowHelp.StartWorkThread(
                    new ThreadStart(RetrievePimsDataInWorkThread));     //Start work thread
                VALVARIAProgressWindowHelp.ShowProgressWindow();            //Show the progress window
            }
            else
            {
                if (ValvariaDocument.GetCurrentCase() == null)
                {
                    // A missing case or PIMS table returns at once. This skips the checks, the
                    // data-retrieved flag and every node or table event below.
                    return;
                }

                var pimsTable = ValvariaDocument.GetCurrentCase().PIMSTables;
                if (pimsTable == null)
                {
                    return;
                }

                // Each blob is looked up by a fixed key, deserialized, and then pushed into the
                // service proxy with the matching setter.
                var assayExcelFiles = VALVARIAUtility.DeserializeJsonStringToObject<AssayExcelFiles>(pimsTable.GetPIMSDataJson("AssayExcelFiles"));
                var assayLibraryInfoList = VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<EntityBase>>(pimsTable.GetPIMSDataJson("AssayLibraryInfoList"));
                var pimsAssayList = VALVARIAUtility.DeserializeJsonStringToObject<Assays>(pimsTable.GetPIMSDataJson("PimsAssays"));                
                var pimsSupplyList = VALVARIAUtility.DeserializeJsonStringToObject<Supplies>(pimsTable.GetPIMSDataJson("Supplies"));
                var pimsDistillationUnits = VALVARIAUtility.DeserializeJsonStringToObject<DistillationUnits>(pimsTable.GetPIMSDataJson("DistillationUnits"));
                AFAMPIMSServiceProxy.SetPimsAssays(pimsAssayList);
                AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
                AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
                AFAMPIMSServiceProxy.SetSuppies(pimsSupplyList);
                AFAMPIMSServiceProxy.SetDistillationUnits(pimsDistillationUnits);
                // Cases
                string sceCasesJson = pimsTable.GetPIMSDataJson("SCECases");
                // Cases are restored only when SCECases is non-empty. Periods are nested inside
                // that block, so stored periods are ignored whenever the cases blob is empty.
                if (!String.IsNullOrEmpty(sceCasesJson))
                {
                    var cases = VALVARIAUtility.DeserializeJsonStringToObject<PSCCase.Cases>(sceCasesJson);
                    AFAMPIMSServiceProxy.Proxy.SetCases(cases);

                    if (String.IsNullOrEmpty(pimsTable.GetPIMSDataJson("SCEPeriods")) != true)
                    {
                        var periods = VALVARIAUtility.DeserializeJsonStringToObject<Periods>(pimsTable.GetPIMSDataJson("SCEPeriods"));
                        AFAMPIMSServiceProxy.Proxy.SetPeriods(periods);
                    }
                }
            }

            // These checks run on both branches, once ShowProgressWindow returns or the stored
            // data has been applied. Each failure shows a message, stops the service through
            // ExitServiceNormally, shuts the application down and returns.
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                MessageBox.Show(VALVARIABasicScreensResource.MessageBALCoexistenceCheck,
                                VALVARIAShellResource.Shell_ProductName, 
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate, VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            strMsg = string.Empty;
            // strMsg is reset first because the checker fills it by reference with the text shown
            // to the user.
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref strMsg))
            {
                MessageBox.Show(strMsg, VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            //set the service flag.
            var pimsService = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            // The flag is set only after all three checks pass, so a run that shuts the
            // application down never marks the data as retrieved.
            pimsService.IsDataRetrieved = true;

            // The two tree nodes raise their status change before the build events for their
            // tables are published.
            UpdateBuyNodeStatus();
            UpdateCrdDistlNodeStatus();
            PublishBuildBuyTableEvent();
            PublishBuildCrdDistlTableEvent(); 
        }

        private void UpdateBuyNodeStatus()
        {
            var pimsVM = ValvariaDocument.GetPimsTableModel();
            if (pimsVM != null)
            {
                if (pimsVM.Children != null)
                {
                    // The child node is matched on its Type string, and only the first match is
                    // notified. A missing model, child list or node is silently skipped.
                    var childVmBuyNode = pimsVM.Children.FirstOrDefault((x) => { return x.Type == "VALVARIAPimsBuyTableViewModel"; });
                    if (childVmBuyNode != null)
                    {
                        childVmBuyNode.RaiseStatusChanged();
                    }
                }
            }
        }

        private void UpdateCrdDistlNodeStatus()
        {
            var pimsVM = ValvariaDocument.GetPimsTableModel();
            if (pimsVM != null)
            {
                if (pimsVM.Children != null)
                {
                    // The same lookup as UpdateBuyNodeStatus, but it matches the
                    // crude-distillation table view model type.
                    var childVmCrdDistlNode = pimsVM.Children.FirstOrDefault((x) => { return x.Type == "VALVARIAPimsCrdDistlTableViewModel"; });
                    if (childVmCrdDistlNode != null)
                    {
                        childVmCrdDistlNode.RaiseStatusChanged();
                    }
                }
            }
        }

        private void PublishBuildBuyTableEvent()
        {
            var evt = EventAggregator.GetEvent<VALVARIAPimsBuildBuyTableEvent>();
            evt.Publish(new VALVARIAPimsBuildBuyTableEventArgs());
        }

        private void PublishBuildCrdDistlTableEvent()
        {
            var evt = EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>();
            evt.Publish(new VALVARIAPimsBuildCrdDistlTableEventArgs());
        }

        /// <summary>
        /// Runs on the work thread started by RetrievePimsData. Any exception is shown as an error
        /// box instead of escaping the thread. The progress window is closed in the finally block
        /// whether the work succeeds or fails.
        /// </summary>
        private void RetrievePimsDataInWorkThread()
        {
            try
            {
                RetrievePimsDataProcess();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();       //Close the progress window
            }
        }

        //Get all PIMS data
        private void RetrievePimsDataProcess()
        {
            // The caller's cursor is saved so it can be put back afterwards, even if RefreshData
            // or a view model update throws.
            Cursor currentCursor = VALVARIAUtility.GetCurrentCursor();
            VALVARIAUtility.SetCurrentCursor(Cursors.Wait);
            try
            {
                // Refreshing the proxy data comes first, because the recut view models rebuild
                // their structure from it.
                AFAMPIMSServiceProxy.RefreshData();

                List<IValvariaViewModel> recutViewModels = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
                if (recutViewModels != null)
                {
                    // Only entries that are VALVARIAReCutViewModel instances are updated, and any
                    // other type is skipped. Old UI data is cleared before the structure is
                    // rebuilt, and the startup type is then marked as downloaded from PIMS.
                    recutViewModels.ForEach((iRecutVM) =>
                    {
                        VALVARIAReCutViewModel recutVM = iRecutVM as VALVARIAReCutViewModel;
                        if (recutVM != null)
                        {
                            recutVM.CleanOldUIData();
                            recutVM.UpdateAssayBuyCrdDistlStructure();
                            recutVM.StartupType = VALVARIAReCutStartupType.DownloadedFromPims;
                        }
                    });
                }

                // Publishing the Excel file info event is the last step and still happens under
                // the wait cursor.
                PublishUpdateExcelFileInfoEvent();
            }
            finally
            {
                VALVARIAUtility.SetCurrentCursor(currentCursor);
            }
        }

        private void PublishUpdateExcelFileInfoEvent()
        {
            var evt = EventAggregator.GetEvent<VALVARIAPimsUpdateExcelFileInfoEvent>();
            evt.Publish(new VALVARIAPimsUpdateExcelFileInfoEventArgs());
        }
    }
}
