/*
 * Turns an assay table read from a file into engine cuts and properties. CreateEngineTable handles
 * every cut first and then every property. It hands each one to its own extension method, which
 * returns a separate status object, and it merges the messages of those that did not succeed.
 * CreatEngineCut checks one cut against the shared unit table. It uses GetLowerTemperature and
 * GetUpperTemperature to turn the bound texts into nullable doubles before it asks the engine
 * table for a new cut. The unit table is read twice for each cut: once to confirm the unit exists
 * and once to get the unit value that the bounds are stored in.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIAAssayTableExtensions
    {
        /// <summary>
        /// Creates engine cuts and properties from the table. Failures are collected as messages
        /// and do not stop the loop. The returned status is left as set by its own constructor,
        /// even when some entries failed.
        /// </summary>
        public static VALVARIAAssayTableCreationInformation CreateEngineTable(
            this VALVARIAAssayTable table,
            IValvariaPropertiesForCutsTable engineTable,
            IValvariaUnitTable unitTable,
            IValvariaPropertyList propertyList)
        {
            var info = new VALVARIAAssayTableCreationInformation();

            #region argument validation

            // propertyList is not checked here and is passed straight to the property creation.
            if (table == null || engineTable == null || unitTable == null)
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"There are no data.");
                return info;
            }

            #endregion

            #region Handle cut descriptions.

            // A cut that fails adds its messages and the loop goes on to the next cut. Property
            // creation still runs after all cuts, however many of them failed.
            foreach (var cut in table.CutList.Cuts)
            {
                var creationInfo = cut.CreatEngineCut(engineTable, unitTable);

                // Any status whose underlying value is not zero counts as a failure and has its
                // messages copied. When the status is zero, any messages on that entry are
                // dropped.
                if (creationInfo.Status != 0)
                {
                    info.Messages.AddRange(creationInfo.Messages);
                }
            }

            #endregion

            #region Handle cut property descriptions

            foreach (var property in table.PropertyList.Properties)
            {
                var creationInformation = property.CreateEngineProperty(engineTable, propertyList, unitTable);

                if (creationInformation.Status != 0)
                {
                    info.Messages.AddRange(creationInformation.Messages);
                }
            }

            #endregion

            return info;
        }
    }

    public static class VALVARIACutDescriptionInforamtionExtensions
    {
        /// <summary>
        /// Checks the name, unit, unit existence, IBP and FBP in that order, and stops at the first
        /// failure. The engine cut is created only after every check has passed.
        /// </summary>
        public static VALVARIAAssayTableCreationInformation CreatEngineCut(this VALVARIACutDescriptionInformation cut, IValvariaPropertiesForCutsTable egineTable, IValvariaUnitTable unitTable)
        {
            #region Indicator

            // These two strings come from the information type and are appended to failure
            // messages. The first is used for faults in the input data, and the second for a unit
            // the engine lacks.
            string inputFileCorrectionMessage = VALVARIAAssayTableCreationInformation.InputString;

            string correctionMessageCancelImport = VALVARIAAssayTableCreationInformation.CorrectString;

            #endregion

            // Each call builds its own result. Status is set to Successful only at the end, after
            // the engine cut exists.
            var info = new VALVARIAAssayTableCreationInformation();

            #region Argument validation

            if (cut == null || egineTable == null || unitTable == null)
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"No data to create cut.");
                return info;
            }

            // IsNullOrEmpty lets a name made only of spaces pass this check.
            if (string.IsNullOrEmpty(cut.Name))
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"There is at least one cut that doesn't have a name. {inputFileCorrectionMessage}");
                return info;
            }

            if (string.IsNullOrEmpty(cut.Unit))
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"Cut({cut.Name}) doesn't have a unit. {inputFileCorrectionMessage}");
                return info;
            }

            // Checking here lets the later FindDimension("Temperature").FindValue(cut.Unit) lookup
            // run only for a unit the engine reported as existing.
            if (!unitTable.Exists("Temperature", cut.Unit))
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"Temperature unit({cut.Unit}) for cut({cut.Name}) doesn't exit in engine. {correctionMessageCancelImport}");
                return info;
            }

            // The upper bound is parsed only once the lower one has parsed. The two values are
            // never compared, so an IBP of 350 with an FBP of 200 still passes.
            double? lt = cut.GetLowerTemperature();

            if (!lt.HasValue)
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"IBP of cut({cut.Name}) is not a valid number. Please correct it, save the BelneLia file and re-import it.");
                return info;
            }

            double? ut = cut.GetUpperTemperature();

            if (!ut.HasValue)
            {
                info.Status = VALVARIAAssayTableCreationStatus.Failed;
                info.Messages.Add($"FBP of cut({cut.Name}) is not a valid number. Please correct it, save the BelneLia file and re-import it.");
                return info;
            }


            #endregion

            var newEngineCut = egineTable.Cuts.CreateCut();

            newEngineCut.Name = cut.Name;

            // The unit is looked up in the engine's Temperature dimension. Both bounds are then
            // stored in the unit as given in the file.
            var tempUnitValue = unitTable.FindDimension("Temperature").FindValue(cut.Unit);

            // For example, an IBP text of "65" with the file's unit stores 65 in that unit, with
            // no conversion done here.
            newEngineCut.LowerTemperature.SetValueInUnits(lt.Value, tempUnitValue);

            newEngineCut.UpperTemperature.SetValueInUnits(ut.Value, tempUnitValue);

            info.Status = VALVARIAAssayTableCreationStatus.Successful;

            return info;
        }

        /// <summary>
        /// Returns null both when the cut is null and when its lower-temperature text parses to
        /// NaN, so a caller cannot tell the two cases apart.
        /// </summary>
        public static double? GetLowerTemperature(this VALVARIACutDescriptionInformation cut)
        {
            #region Argument validation

            if (cut == null)
            {
                return null;
            }

            #endregion

            // A text that ParseDoubleByGalvara turns into NaN becomes null, and the caller rejects it.
            double doubleData = cut.LowerTemperatureInString.ParseDoubleByGalvara();

            if (!Double.IsNaN(doubleData))
            {
                return doubleData;
            }

            return null;
        }

        public static double? GetUpperTemperature(this VALVARIACutDescriptionInformation cut)
        {
            #region Argument validation

            if (cut == null)
            {
                return null;
            }

            #endregion

            // Works the same way as GetLowerTemperature, but reads UpperTemperatureInString. Any
            // text that parses to NaN gives null, which CreatEngineCut reports as an invalid FBP.
            double doubleData = cut.UpperTemperatureInString.ParseDoubleByGalvara();

            if (!Double.IsNaN(doubleData))
            {
                return doubleData;
            }

            return null;
        }
    }
}
