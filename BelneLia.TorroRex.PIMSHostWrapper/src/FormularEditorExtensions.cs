/*
 * Converts a formula editor's view-model independent-property dictionary into a string-to-string
 * dictionary through a shared utility, and returns null when the editor, its view model or that
 * dictionary is null.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class FormularEditorExtensions
  {
    public static Dictionary<String, String> GetIndependentPropertyList(this FormularEditor formulaEditor)
    {
      if (formulaEditor == null || formulaEditor.ViewModel == null)
        return null;
      if (formulaEditor.ViewModel.IndependentPropertyDic == null)
        return null;
      return VALVARIAPimsHostWrapperUtility.GetIndependentPropertyList(formulaEditor.ViewModel.IndependentPropertyDic);
    }
  }
}
