/*
 * Contract with one parameterless call that generates assay download data.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaExternalAssayDownloadManager
    {
        void GenerateAssayDownloadData();
    }
}
