/*
 * Checks assays flagged for molecular characterization and warns or asks the user through message
 * boxes. checkMolecularCharacterizationProfile forces its flag off and returns at once, so the
 * assay filtering, the per-assay CheckPropertyError scan and the message selection after that
 * return do not run. CheckPropertyError averages each listed property's absolute regression errors
 * over the cuts, rescales the average by two standard deviations and compares it against a
 * tolerance from the lookup tables. ConfirmCharacterizeLibraryAssayWithMC lists edited or
 * characterized library assays and returns the user's OK or Cancel choice.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BelneLia.TorroRex.Utility
{
    public class MCUtility
    {

        /// <summary>
        /// Check the molecular characterization profiles for the assays.
        /// </summary>
        /// <param name="assayList">Assays to check</param>
        /// <param name="showMessage">Whether show out message box for error details.</param>
        public static void checkMolecularCharacterizationProfile(List<IValvariaAssay> assayList, bool showMessage = true)
        {
            // 7.2 US62355 - No need to check Molecular Characterization Profile.
            showMessage = false;
            // showMessage was just set to false, so every call returns here whatever the caller
            // passed.
            if (!showMessage)
            {
                return;
            }
            // Collects only molecular characterization assays whose status is neither Edited nor
            // Characterized.
            var checkMCAssays = new List<IValvariaAssay>();
            foreach (var assay in assayList)
            {
                // Molecular Characterization assay without "Edited" and "Characterized" status.
                if (assay.MolecularCharacterization &&
                    assay.Description.Status != ValvariaAssayStatus.Edited &&
                    assay.Description.Status != ValvariaAssayStatus.Characterized)
                {
                    checkMCAssays.Add(assay);
                }
            }

            if (checkMCAssays.Count == 0)
            {
                return;
            }

            string errorString = string.Empty;

            // The first collected assay's regression flag picks the message wording for the whole
            // batch.
            var enableRegression = checkMCAssays.First().MolChar.EnableRegression;
            int errorNumber = 0;
            foreach (var assay in checkMCAssays)
            {
                if (!string.IsNullOrEmpty(CheckPropertyError(assay)))
                {
                    errorNumber++;
                    // CheckPropertyError returns a newline followed by the assay name, so
                    // errorString ends up with one failing assay name per line.
                    errorString += CheckPropertyError(assay);
                }
            }

            if (showMessage && errorNumber > 0)
            {
                // The short single-assay message is used only when exactly one assay was passed in
                // and it failed; otherwise the name list is appended to the text.
                if (assayList.Count == 1 && errorNumber == 1)
                {
                    if (enableRegression)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_SingleAssayRegressBadResults,
                            VALVARIAShellResource.Shell_ProductName + " - " +
                            VALVARIABasicScreensResource.Title_BadRegressionProfile);
                    }
                    else
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_SingleAssayEvaluateBadResults,
                            VALVARIAShellResource.Shell_ProductName + " - " +
                            VALVARIABasicScreensResource.Title_BadCurrentProfile);
                    }
                }
                else
                {
                    if (enableRegression)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_MultipleAssayRegressBadResults + Environment.NewLine + errorString,
                            VALVARIAShellResource.Shell_ProductName + " - " +
                            VALVARIABasicScreensResource.Title_BadRegressionProfile);
                    }
                    else
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_MultipleAssayEvaluateBadResults + Environment.NewLine + errorString,
                            VALVARIAShellResource.Shell_ProductName + " - " +
                            VALVARIABasicScreensResource.Title_BadCurrentProfile);
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Returns a newline plus the assay name at the first checked property whose average error
        /// is over its limit, or an empty string when none is.
        /// </summary>
        private static string CheckPropertyError(IValvariaAssay assay)
        {
            // The loop runs over the count of RegressionExp cuts and reads the cut at the same
            // index from RegressionErr.
            var cutCount = assay.RegressionExp.Cuts.Length;

            foreach (var keyValPair in assay.MolChar.ListRegData)
            {
                if (!IsCheckMCProperty(keyValPair.Key))
                {
                    continue;
                }

                // The regression data key is matched to a property instance by exact,
                // case-sensitive name; keys with no match are skipped.
                var mcRegProperty = assay.RegressionExp.Properties.PropertyInstances.FirstOrDefault(p => string.Equals(p.Property.Name, keyValPair.Key));
                if (mcRegProperty == null)
                {
                    continue;
                }

                var actualCutNumber = 0;
                var errorTotal = 0.0;
                for (var i = 0; i < cutCount; i++)
                {
                    var cut = assay.RegressionErr.Cuts[i];
                    var errorPropertyValue = assay.RegressionErr[cut, mcRegProperty];
                    // Missing or non-Data error values are left out of both the total and the cut
                    // count used for the average.
                    if (errorPropertyValue == null || errorPropertyValue.VType != ValvariaValueType.Data)
                    {
                        continue;
                    }

                    actualCutNumber++;
                    errorTotal += Math.Abs(errorPropertyValue.ValueSI);
                }

                // Example for StdLiquidDensity: absolute errors totalling 8 over 4 cuts with
                // MCRegStdDev 0.5 give 8 × 0.5 / 0.1 = 40, an average of 10.
                errorTotal = errorTotal * keyValPair.Value.MCRegStdDev / GetErrorCheckStdDeviation(keyValPair.Key);
                var factor = 10;
                // With fine tuning the limit is the tolerance itself; otherwise it is ten times
                // the tolerance.
                if (assay.MCFineTune)
                {
                    factor = 1;
                }
                var ave = errorTotal / actualCutNumber;
                // Continuing the example: the tolerance is 7, so 10 fails against 7 when
                // MCFineTune is set but passes against 70 when it is not.
                if (ave > factor * GetPropertyErrorTolerance(keyValPair.Key))
                {
                    return Environment.NewLine + assay.Name;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the per-property error tolerance; the 0 default is not reached from
        /// CheckPropertyError because IsCheckMCProperty filters the names first.
        /// </summary>
        private static double GetPropertyErrorTolerance(string propertyName)
        {
            switch (propertyName)
            {
                case "StdLiquidDensity":
                    return 7;

                case "CutYieldByMol":
                case "CutYieldByVol":
                case "CutYieldByWt":
                    return 5;

                case "BasicNitrogenByWt":
                    return 30;

                case "NitrogenByWt":
                    return 20;

                case "SulfurByWt":
                    return 5;

                case "TotalAcidNumber":
                    return 30;

                case "ParaffinsByVol":
                case "ParaffinsByWt":
                case "NaphthenesByVol":
                case "NaphthenesByWt":
                case "AromByVol":
                case "AromByWt":
                    return 50;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives the divisor that rescales the error total; names not listed divide by 1 and leave
        /// the total unchanged.
        /// </summary>
        private static double GetErrorCheckStdDeviation(string propertyName)
        {
            switch (propertyName)
            {
                case "StdLiquidDensity":
                    return 0.1;

                case "CutYieldByMol":
                case "CutYieldByVol":
                case "CutYieldByWt":
                    return 1;

                case "BasicNitrogenByWt":
                case "NitrogenByWt":
                    return 3;

                case "SulfurByWt":
                    return 1;

                case "TotalAcidNumber":
                    return 3;

                case "ParaffinsByVol":
                case "ParaffinsByWt":
                case "NaphthenesByVol":
                case "NaphthenesByWt":
                case "AromByVol":
                case "AromByWt":
                    return 3;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Lists the same fourteen property names that both lookup tables handle.
        /// </summary>
        private static bool IsCheckMCProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "StdLiquidDensity":
                case "CutYieldByMol":
                case "CutYieldByVol":
                case "CutYieldByWt":
                case "BasicNitrogenByWt":
                case "NitrogenByWt":
                case "SulfurByWt":
                case "TotalAcidNumber":
                case "ParaffinsByVol":
                case "ParaffinsByWt":
                case "NaphthenesByVol":
                case "NaphthenesByWt":
                case "AromByVol":
                case "AromByWt":
                    return true;

                default:
                    return false;
            }
        }
        
        public static bool ConfirmCharacterizeLibraryAssayWithMC(List<IValvariaAssay> Assays)
        {
            var pendingAssays = new List<IValvariaAssay>();
            foreach (var assay in Assays)
            {
                // Only library assays that are editable input and flagged for molecular
                // characterization are considered.
                if (assay.IsFromLibrary && assay.IsEditInput && assay.MolecularCharacterization)
                {
                    if (assay.Description.Status == ValvariaAssayStatus.Edited || assay.Description.Status == ValvariaAssayStatus.Characterized)
                    {
                        pendingAssays.Add(assay);
                    }
                }
            }

            // With nothing pending, the method returns true without showing a dialog.
            if (pendingAssays.Count == 0)
                return true;

            // Starting with a newline and prefixing each name with another puts a blank line after
            // the message, then one name per line.
            var assayNames = Environment.NewLine;
            foreach (var assay in pendingAssays)
            {
                assayNames += Environment.NewLine + assay.Name;
            }

            // Only OK returns true; Cancel or closing the dialog returns false.
            if (MessageBox.Show(VALVARIABasicScreensResource.Msg_ConfirmCharacterizeLibraryAssayWithMC + assayNames, VALVARIAShellResource.Shell_ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)

                return true;
            else
                return false;
        }
        #endregion
    }
}
