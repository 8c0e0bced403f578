namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Each value has the form "(*.ext)|*.ext", a label and a pattern joined by a pipe, as file
    /// dialog Filter strings expect. Several can be joined with another "|".
    /// </summary>
    public class FileFilter
    {

        //Json file type
        public const string JsonFile = "(*.json)" + "|" + "*.json";

        //Excel file type
        public const string ExcelFile = "(*.xlsx)" + "|" + "*.xlsx";

        //CSV file type
        public const string CSVFile = "(*.csv)" + "|" + "*.csv";

        //XML file type
        public const string XMLFile = "(*.xml)" + "|" + "*.xml";


        //INP file type
        public const string INPFile = "(*.inp)" + "|" + "*.inp";


    }
}
