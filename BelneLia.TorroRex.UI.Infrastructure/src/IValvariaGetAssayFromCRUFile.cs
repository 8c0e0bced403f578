namespace BelneLia.TorroRex.UI.Infrastructure
{
    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// Imports assays from a CRU file into a case.
    /// </summary>
    public interface IValvariaGetAssayFromCRUFile
    {
        /// <summary>
        /// Get assays from cru file
        /// </summary>
        /// <param name="valvariaCase">the case receiving the assays</param>
        /// <param name="fileName">the cru file</param>
        void GetAssaysFromCRU(IValvariaCase valvariaCase, string fileName);
    }
}
