/*
 * Carries one edited table cell: its row and column position, new value, tag and table name.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIATableEditData
    {
        public int RowIndex { get; set; }
        public int ColIndex { get; set; }
        public string Value { get; set; }
        public string Tag { get; set; }
        public string TableName { get; set; }
    }
}
