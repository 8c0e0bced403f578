/*
 * Lists crude map update kinds, numbered 0 to 14 in declaration order, with None at 0.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAPimsCrudeMapUpdateType { None = 0, AssayNameAndAssayStatusChanged, AssayStatusChangedOnly, CrudeMapItemAdded, CrudeMapItemRemoved, PIMSTagChanged,
        CrudeRemapped, CrudeUpdated, CrudeCodeCreated, CrudeCodeDeleted, CrudeTagChange, ResetMap, PimsAssaysExisting, AddNewMap, AssayNameChanged,
        /// <summary>
        /// These names are aliases, each equal to the member it is assigned from, so comparisons
        /// and switch cases treat the two names as one value.
        /// </summary>
        NoneAction = None, AssayNameAndAssayStatusChange = AssayNameAndAssayStatusChanged, AssayPIMSTagChanged = PIMSTagChanged,
        AddedToCrudeMap = CrudeMapItemAdded, RemovedFromCrudeMap = CrudeMapItemRemoved }
}
