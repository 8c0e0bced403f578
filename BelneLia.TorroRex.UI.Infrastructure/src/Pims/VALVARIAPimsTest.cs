namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// PIMS data classes test
    /// </summary>
    /// <remarks>
    /// Can reference Pims object and create a list.
    /// </remarks>
    public class VALVARIAPimsTest
    {
        public void Test()
        {
            // The typed list subclass accepts only its own item type through Add.
            var list = new VALVARIAPimsAssayExcelFileList();
            var file = new VALVARIAPimsAssayExcelFile();
            // An item with every member at its default is accepted.
            list.Add(file);
        }
    }
}
