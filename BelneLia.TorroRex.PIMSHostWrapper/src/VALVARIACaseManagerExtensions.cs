/*
 * Reports a file as in use when opening it for read and write throws an IOException; a stream that
 * does open is closed at once.
 */
using System;
using System.IO;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIACaseManagerExtensions
  {
    public static Boolean IsFileInUse(this IValvariaCaseManager cm, String fileName)
    {
      return IsFileInUse(fileName);
    }

    static Boolean IsFileInUse(String fileName)
    {
      FileStream fs = null;
      try
      {
        fs = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
      }
      catch (IOException)
      {
        // FileNotFoundException derives from IOException, so a missing file also reports true.
        return true;
      }
      finally
      {
        if (fs != null)
          fs.Close();
      }
      return false;
    }
  }
}
