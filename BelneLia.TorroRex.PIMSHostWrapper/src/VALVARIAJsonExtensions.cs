/*
 * Writes a JsonObject's text to a file, replacing any existing one; a null object or an empty path
 * writes nothing.
 */
using System;
using System.IO;
using System.Json;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public static class VALVARIAJsonExtensions
  {
    public static void Save(this JsonObject jo, String path)
    {
      if (jo == null || String.IsNullOrEmpty(path))
        return;
      // FileMode.CreateNew throws if the file exists, so the file is deleted first.
      if (File.Exists(path))
        File.Delete(path);
      using (var fs = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite))
      {
        var sw = new StreamWriter(fs);
        sw.Write(jo.ToString());
        sw.Flush();
        sw.Close();
        fs.Close();
      }
    }
  }
}
