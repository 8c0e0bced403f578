/*
 * Declares a routed composite presentation event whose payload carries a branch name, an Excel
 * view model and an ExcelChangedType value.
 */
using System;

using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsExcelChangedEvent : RoutedCompositePresentationEvent<VALVARIAPimsExcelChangedEventArgs> { }

    public class VALVARIAPimsExcelChangedEventArgs : EventArgs
    {
        public string BranchName { get; set; }
        public VALVARIAPimsAssayBranchExcelViewModel excelVm { get; set; }
        public ExcelChangedType option { get; set; }
    }
}
