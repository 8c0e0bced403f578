/*
 * Supplies the display texts for whether an Excel formula is used and converts them to and from
 * the engine's use-type values. Yes, Yes* and No correspond to Yes, StarredYes and No. Converting
 * back, any text that is not recognised becomes No, while an engine value that is not recognised
 * becomes an empty string. A fixed list of three property codes is created on first access and
 * cached.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
   public class VALVARIAPimsPropertyMapSupport
   {
      public static string TextExcelFormula { get { return VALVARIABasicScreensResource.TextExcelFormula; } }
      public static string TextExcelFormulaStar { get { return VALVARIABasicScreensResource.TextExcelFormulaStar; } }
      public static string Yes { get { return "Yes"; } }
      public static string YesStar { get { return "Yes*"; } }
      public static string No { get { return "No"; } }

      /// <summary>
      /// Filled on the first read of BalPropCodes, and the same list instance is returned after
      /// that.
      /// </summary>
      private static List<string> _balPropCodes;

      public static IEnumerable<string> BalPropCodes
      {
         get
         {
            if(_balPropCodes == null)
            {

               _balPropCodes = new List<string> { "VBAL", "WBAL", "DBAL" };
            }
            return _balPropCodes;
         }
      }

      /// <summary>
      /// Example: StarredYes gives "Yes*". A value outside the three cases gives an empty string,
      /// which GetEngineExcelFormulaUsedInPimsFromUI turns back into No.
      /// </summary>
      public static string GetUIExcelFormulaUsedInPimsFromEngine(VALVARIACutCrudesPropertyExcelFormulaUseType type)
      {
         switch(type)
         {
            case VALVARIACutCrudesPropertyExcelFormulaUseType.Yes:
               return Yes; 
            case VALVARIACutCrudesPropertyExcelFormulaUseType.StarredYes:
               return YesStar;
            case VALVARIACutCrudesPropertyExcelFormulaUseType.No:
               return No;
            default:
               return string.Empty;
         }

      }
      /// <summary>
      /// Strings are compared exactly, case included, so "yes" or "Yes " falls through to No. Each
      /// of the three display texts round-trips to its own value.
      /// </summary>
      public static VALVARIACutCrudesPropertyExcelFormulaUseType GetEngineExcelFormulaUsedInPimsFromUI(string uiExcelFormulaUsedInPIMS)
      {
         if(uiExcelFormulaUsedInPIMS == Yes)
         {
            return VALVARIACutCrudesPropertyExcelFormulaUseType.Yes;
         }
         else if (uiExcelFormulaUsedInPIMS == YesStar)
         {
            return VALVARIACutCrudesPropertyExcelFormulaUseType.StarredYes;
         }
         else if (uiExcelFormulaUsedInPIMS == No)
         {
            return VALVARIACutCrudesPropertyExcelFormulaUseType.No;
         }
         else
         {
            return VALVARIACutCrudesPropertyExcelFormulaUseType.No;
         }
      }

      public static string ExcelFormulaSigh { get { return "Formula"; } }
   }

}
