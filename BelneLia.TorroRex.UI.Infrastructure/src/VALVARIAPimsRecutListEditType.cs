/*
 * Lists recut list edit kinds; the first ten members are numbered 0 to 9 explicitly.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
        public enum VALVARIAPimsRecutListEditType
        {
            AddItem = 0,
            ActiveList = 1,
            ActiveItem = 2,
            RemoveItem = 3,
            DeactiveList = 4,
            DeactiveItem = 5,
            UpdateAllPimsCrudes = 6,
            NotUpdateAllPimsCrudes = 7,
            UserSetupWizad = 8,
            InformScreenRefresh = 9,
            /// <summary>
            /// These members are numbered implicitly from 10 onward: Add is 10, Update is 11, and
            /// so on up to MoveFromCutCrudesBuyListToActiveRecutList at 22.
            /// </summary>
            Add, Update, ChangeNeeded, ChangeUnneeded, ChangePropertyCode, CrudeDeleted, EditAssay, PropertyDetailChanged,
            PublishNextStep, ReloadRemapData, RemapCrude, SavePimsRecutResultNeeded, MoveFromCutCrudesBuyListToActiveRecutList,
            /// <summary>
            /// Alias for UserSetupWizad, so both names equal 8.
            /// </summary>
            UserSetupWizard = UserSetupWizad,
        }
}
