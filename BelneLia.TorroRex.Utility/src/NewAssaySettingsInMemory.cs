using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// In Memory storage of user given new assay settings information
    /// </summary>
    public class NewAssaySettingsInMemory // Starting in memory - as simple as possible
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewAssaySettingsInMemory"/> class.
        /// </summary>
        public NewAssaySettingsInMemory()
        {
            // NoOfCuts and SelectedOpt start at 0 here, which SelectedOpt reads as Single.
            // EmptyData sets both to -1 instead.
            MultiDataList = new List<object>();
            SingleDataList = new List<object>();
        }

        /// <summary>
        /// Method to easily empty data.
        /// </summary>
        public void EmptyData()
        {
            // After a reset, -1 lies outside the 0/1 range of SelectedOpt, so neither methodology
            // counts as chosen.
            NoOfCuts = -1;
            SelectedFp = null;
            SelectedOpt = -1;
            // The lists are cleared in place, so anyone holding the same list objects sees them
            // emptied.
            MultiDataList.Clear();
            SingleDataList.Clear();
        }

        /// <summary>
        /// Variable to hold no. of cuts selected.
        /// </summary>
        public int NoOfCuts { get; set; }

        /// <summary>
        /// Holds the value denoting user choice between Single or Multiple Data values methodology.
        /// 0-Single, 1-Multiple Data Values
        /// </summary>
        public int SelectedOpt { get; set; }

        /// <summary>
        /// Variable to hold the selected feedstock properties file name(a single property file for both single and multiple data methodologies).
        /// </summary>
        public string SelectedFp { get; set; }

        /// <summary>
        /// List to hold info on feedstock properties available for multiple data values methodology.
        /// </summary>
        public List<object> MultiDataList { get; set; }

        /// <summary>
        /// List to hold info on feedstock properties available for single data value methodology.
        /// </summary>
        public List<object> SingleDataList { get; set; }
    }
}
