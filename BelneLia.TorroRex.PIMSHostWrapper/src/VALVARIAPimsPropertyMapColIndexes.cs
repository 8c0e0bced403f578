/*
 * Column positions 0 to 4 for PimsPropertyCode, PimsPropertyDescription, AamPropertyName,
 * ExcelFormulaUsedInPims and PreserveFormula, exposed as static getters.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsPropertyMapColIndexes
    {
        public static int PimsPropertyCode { get { return 0; } }
        public static int PimsPropertyDescription { get { return 1; } }
        public static int AamPropertyName { get { return 2; } }
        public static int ExcelFormulaUsedInPims { get { return 3; } }
        public static int PreserveFormula { get { return 4; } }
    }
}
