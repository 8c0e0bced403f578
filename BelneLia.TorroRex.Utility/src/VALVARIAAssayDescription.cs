/*
 * Holds an assay's descriptive text as independent settable string properties, all null until
 * assigned; no member here validates, derives or links any of them.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAAssayDescription
    {
        #region Public properties

        public string Name { get; set; }

        public string LoadingSystem { get; set; }

        public string PimsTag { get; set; }

        public string OilField { get; set; }

        public string Country { get; set; }

        public string Region { get; set; }

        public string DataSourceName { get; set; }

        public string PageNumber { get; set; }

        public string DataSourceYear { get; set; }

        public string Notes { get; set; }


        #endregion
    }
}
