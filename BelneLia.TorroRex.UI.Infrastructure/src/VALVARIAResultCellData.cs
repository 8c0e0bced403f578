/*
 * Holds two cell values as strings and round-trips them through a small JSON object. ToString
 * writes each value as a number when it parses as a double and as an empty string otherwise,
 * returning an empty string only when both are null; TryParse reads that JSON back, keeping only
 * values that parse as doubles.
 */
using System.Json; 

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAResultCellData
    {
        public string MainValue { get; set; }
        public string MinorValue { get; set; }

        public override string ToString()
        {
            JsonObject writeObj = new JsonObject();
            double resuleC1 = 0.0, resuleC2 = 0.0;
            // Example: '2.5' is written as the number 2.5, while 'abc' or null is written as an
            // empty string.
            if (double.TryParse(MainValue, out resuleC1))
            {
                writeObj.Add("MainValue", resuleC1);
            }
            else
            {
                writeObj.Add("MainValue", string.Empty);
            }
            if (double.TryParse(MinorValue, out resuleC2))
            {
                writeObj.Add("MinorValue", resuleC2);
            }
            else
            {
                writeObj.Add("MinorValue", string.Empty);
            }
            // Both-null is checked after building, so one null value still yields JSON, e.g.
            // MainValue '3' and MinorValue null give MainValue 3 with MinorValue empty.
            if (MainValue == null && MinorValue == null)
            {
                return string.Empty;
            }
            else
            {
                return writeObj.ToString();
            }
        }

        public static VALVARIAResultCellData TryParse(string str)
        {
            JsonObject readObj = null;
            try
            {
                readObj = JsonObject.Parse(str) as JsonObject;
            }
            catch
            {
                readObj = null;
            }
            if (readObj != null)
            {
                VALVARIAResultCellData readcell = new VALVARIAResultCellData();
                double d;
                // A value is kept only if it reads as a string that parses as a double, so the
                // empty strings ToString writes come back as null.
                if (readObj.ContainsKey("MainValue") && readObj["MainValue"].ReadAs(typeof(string)) != null
                    && double.TryParse(readObj["MainValue"].ReadAs(typeof(string)).ToString(), out d))
                {
                    readcell.MainValue = readObj["MainValue"].ReadAs(typeof(string)).ToString();
                }

                if (readObj.ContainsKey("MinorValue") && readObj["MinorValue"].ReadAs(typeof(string)) != null
                    && double.TryParse(readObj["MinorValue"].ReadAs(typeof(string)).ToString(), out d))
                {
                    readcell.MinorValue = readObj["MinorValue"].ReadAs(typeof(string)).ToString();
                }
                return readcell;
            }
            else
            {
                // Non-object JSON and invalid JSON text both give null.
                return null;
            }
        }
    }
}
