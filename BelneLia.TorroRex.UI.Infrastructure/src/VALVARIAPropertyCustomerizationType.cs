/*
 * Lists property customization kinds; the first six members are numbered 0 to 5 explicitly.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
        public enum VALVARIAPropertyCustomerizationType
        {
            AddNewProperty = 0,
            UpdateIndependentPropertyOfProperty = 1,
            AddnewMethod = 2,
            UpdateIndependentPropertyOfMethod = 3,
            RemoveProperty = 4,
            RemoveMethod = 5,
            /// <summary>
            /// From here values continue implicitly: PropertyAdded is 6, and so on up to
            /// RemovePropertyFromFormula at 10.
            /// </summary>
            PropertyAdded,
            PropertyUpdate,
            NameChanged,
            AddPropertyToFormula,
            RemovePropertyFromFormula
        }
}
