/*
 * Joins strings into one readable list using localized comma and "and" texts; null or empty input
 * gives an empty string.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIAListExtensions
  {
    public static string GetTextWithComma(this List<string> elements)
    {
      if (elements == null || elements.Count == 0)
        return string.Empty;
      var message = new StringBuilder();
      elements.ToList().ForEach(x =>
      {
        message.Append(x);
        // For ["A","B","C"] the result is "A", a space and the comma text, then "B", the and-text
        // padded by spaces, then "C"; matching is by value, so an element equal to the
        // second-to-last also gets the and-text.
        if (elements.Count > 1 && x == elements.ElementAt(elements.Count - 2))
          message.Append(" " + VALVARIAPimsWrapperResource.TextAnd + " ");
        else if (x != elements.Last())
          message.Append(" " + VALVARIAPimsWrapperResource.TextComma);
      });
      return message.ToString();
    }
  }
}
