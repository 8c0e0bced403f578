/*
 * Declares the contracts through which the host wrapper's recut, evaluation, cut-crudes and
 * assay-change parts reach each other. The two recut services carry their view model, event
 * aggregator and Unity container as settable properties next to calculation and update entry
 * points. Some of these entry points are named for running in a work thread and some are not. The
 * other interfaces are narrow, with one to three members each.
 */
using BelneLia.TorroRex.GridControls;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System.Collections;
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public interface IValvariaCutCrudesWzdMapCrudes
    {
        void SetIsUnitEnabled(bool isUnitEnabled);
    }

    internal interface IValvariaPimsAssayRefreshData
    {
        bool IsRefreshDataEnabled { get; }
    }
    
    public interface IValvariaRecutPreviewUpdatePIMSTableService
    {
        VALVARIAReCutPreviewViewModel ViewModel { get; set; }
        IEventAggregator EventAggregator { get; set; }
        IUnityContainer UnityContainer { get; set; }
        void BuildBindingDataPreviewAndSetTable();
        DataTable BuildBindingDataPreview();
        /// <summary>
        /// Takes an IEnumerable rather than a List like the overloads beside it, so any sequence of
        /// assays can be passed.
        /// </summary>
        void ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(IEnumerable<Infrastructure.IValvariaAssay> assays);
        void CalculateOneAssayInWorkThead(List<Infrastructure.IValvariaAssay> assays);
        void CalculateMutipleAssaysInWorkThread(List<Infrastructure.IValvariaAssay> assays);
        void RecutInParallel(List<Infrastructure.IValvariaAssay> assays);
        void CalculateInWorkThread(List<Infrastructure.IValvariaAssay> assays);
        void Calculate(List<Infrastructure.IValvariaAssay> assays);
        /// <summary>
        /// Its single object parameter fits the ParameterizedThreadStart delegate, unlike the typed
        /// List overload of the same name.
        /// </summary>
        void CalculateInWorkThread(object args);
        void Calculate();
    }

    public interface IValvariaRecutUpdatePIMSTableService
    {
        // global data
        VALVARIAReCutViewModel ViewModel { get; set; }
        IEventAggregator EventAggregator { get; set; }
        IUnityContainer UnityContainer { get; set; }
        // Calculate preiview result in work thread
        void CalculatePreviewResults();
        void UpdateAssaysOnlyInWorkThread();
        void UpdateAssaysOnly();
        void UpdateActionOnAssaysUpdated();
        void UpdateAssays();
        void WaitForPimsDataRefreshed();
        void WaitForPimsDataRefreshedInWorkThread();
        void PromptNotUpdateCutPointsForExcludeUpdate();
    }

    public interface IValvariaUpdateAssaysForSce
    {
        bool UpdateAssaysForSce { get; set; }
    }

    public interface IValvariaResultsExit
    {
        void SetExitNormallyTrue();
    }

    /// <summary>
    /// Internal, so only code in this assembly can implement or call it. Its one member matches
    /// CalculatePreviewResults on the public recut update service.
    /// </summary>
    internal interface IValvariaRecutGeneratePreviewResults
    {
        void CalculatePreviewResults();
    }

    public interface IValvariaEvaluationExit
    {
        bool IsNormallyExiting { get; set; }
        void ExitEvalution();
    }

    public interface IValvariaCutCrudesSynchronize
    {
        void HandelSetupInfoChanged(string pimsCode, string assayName);
        void HandelBuyInfoChanged(Infrastructure.IValvariaCutCrudesBuyTable buyInfo);
    }

    internal interface IAssayChangeTarget
    {
        void Update(string oldTag, Infrastructure.IValvariaAssay assay);
    }

    public interface IEvaluationViewModel
    {
        /// <summary>
        /// gets the neccessary evaluation result summary informations.
        /// </summary>
        bool getPieChartDataSource(ref Dictionary<string, double> refCaseCrudeActivityDic, ref Dictionary<string, double> EvaCaseCrudeActivityDic);

        /// <summary>
        /// Get CurrentAssay AssayCode.
        /// </summary>
        string currentAssayPimsCode { get; }

        /// <summary>
        /// get ValvariaCase definition
        /// </summary>
        Infrastructure.IValvariaCase ValvariaCase { get; }
    }
}
