/*
 * Stores one assay table as three lists (cuts, property instances, and the values for each cut and
 * property pair) and flattens them into a DataTable for display. Show lays the result out in the
 * same grid the input summary sheet uses: four fixed descriptor columns, then one column per cut,
 * with a heading row, three cut rows and one row per property. Cut columns are placed through
 * ValvariaBelneLiaFormat.InputSummary.CutStartColIndex, so the fixed columns and that offset must
 * change together.
 */
using System;
using System.Data;


namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAAssayTable
    {
        private VALVARIACutDescriptionInformationList _cutList = new VALVARIACutDescriptionInformationList();

        private VALVARIAPropertyInstanceInformationList _propertyList = new VALVARIAPropertyInstanceInformationList();

        private VALVARIACutPropertyValueList _valueList = new VALVARIACutPropertyValueList();

        public VALVARIACutDescriptionInformationList CutList { get => _cutList; }

        public VALVARIAPropertyInstanceInformationList PropertyList { get => _propertyList; }

        public VALVARIACutPropertyValueList ValueList { get => _valueList; }


        /// <summary>
        /// Builds the grid in a fixed row order: heading, cut names, initial boiling point, final
        /// boiling point, then properties. This puts the rows at InputSummary's CutNameRowIndex
        /// (1), IBPRowIndex (2), FBPRowIndex (3) and PropertyStartRowIndex (4). A new DataTable is
        /// built on every call.
        /// </summary>
        public DataTable Show()
        {
            #region Create DataTable

            DataTable dt = new DataTable();

            string pName = "Property Name";
            string pUnit = "Property Unit";
            string pValue = "Parameter Value";
            string pPUnit = "Parameter Unit";

            dt.Columns.Add(pName);
            dt.Columns.Add(pUnit);
            dt.Columns.Add(pValue);
            dt.Columns.Add(pPUnit);

            #region Add columns for cuts

            // Cut columns are added without names, so DataTable names them itself and they are
            // reached only by position.
            foreach (var cut in CutList.Cuts)
            {
                dt.Columns.Add();
            }

            #endregion

            #region Create headings

            var dr_heading = dt.NewRow();
            dr_heading[pName] = pName;
            dr_heading[pUnit] = pUnit;
            dr_heading[pValue] = pValue;
            dr_heading[pPUnit] = pPUnit;

            dt.Rows.Add(dr_heading);

            // Created blank and filled with the cut names in the loop below, so each cut's name
            // sits above its two temperatures.
            var dr_ibpflags = dt.NewRow();

            dt.Rows.Add(dr_ibpflags);

            var dr_ibp = dt.NewRow();

            dr_ibp[pName] = "Initial Boiling Point";

            dt.Rows.Add(dr_ibp);

            var dr_fbp = dt.NewRow();

            dr_fbp[pName] = "Final Boiling Point";

            dt.Rows.Add(dr_fbp);

            foreach (var cutDes in CutList.Cuts)
            {
                int index = CutList.IndexOf(cutDes);

                var cutName = cutDes.Name;
                var ibp = cutDes.LowerTemperatureInString;
                var fbp = cutDes.UpperTemperatureInString;

                // A cut's position in CutList picks its column: with the fixed offset of 4, the
                // first cut lands in column 4 and the third in column 6.
                dr_ibpflags[ValvariaBelneLiaFormat.InputSummary.CutStartColIndex + index] = cutName;
                dr_ibp[ValvariaBelneLiaFormat.InputSummary.CutStartColIndex + index] = ibp;
                dr_fbp[ValvariaBelneLiaFormat.InputSummary.CutStartColIndex + index] = fbp;
            }

            #endregion

            #endregion

            #region Handle with values

            foreach (VALVARIAPropertyInstanceInformation propInstanceDes in PropertyList.Properties)
            {
                var dr = dt.NewRow();

                dr[pName] = propInstanceDes.PropertyName;
                dr[pUnit] = propInstanceDes.PropertyUnit;
                dr[pValue] = propInstanceDes.ParameterValue;
                dr[pPUnit] = propInstanceDes.ParameterUnit;

                foreach (VALVARIACutDescriptionInformation cutDes in CutList.Cuts)
                {
                    int index = CutList.IndexOf(cutDes);

                    // The cell stays empty when no value was ever created for this cut and
                    // property pair.
                    var cutValue = ValueList.Find(cutDes, propInstanceDes);

                    if (cutValue != null)
                    {
                        double? value = cutValue.CutPropertyValue;

                        dr[ValvariaBelneLiaFormat.InputSummary.CutStartColIndex + index] = value;
                    }
                }

                dt.Rows.Add(dr);
            }

            #endregion

            return dt;
        }
    }
}
