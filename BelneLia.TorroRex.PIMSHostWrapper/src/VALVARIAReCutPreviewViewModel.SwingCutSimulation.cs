/*
 * Derives a swing cut's properties by differencing property tables, and moves neighbouring cut
 * boundaries over the swing cut's temperature range. SCDSimulation_CalcSwingCutProperty finds the
 * swing cut in CutCrudeObject. It then finds the two simulation-type cuts whose temperature
 * boundaries touch it within 0.1 and reads their yields and properties from tablePrevious and
 * tableSwingDown. From these it writes the swing cut's values and the lower neighbour's values
 * into tableBase. SCDSimulation_SwingUpDown edits NewIBP/NewFBP on the shared
 * CutCrudeObject.CutInfoList in place, and the Get/Set pair copies those temperatures out to
 * dictionaries and back so they can be restored afterwards.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Calculate Swing Cut properies using SCD technology;
        /// </summary>
        /// <param name="swingcutname">the name of swing cut</param>
        /// <param name="TheTower">the whole tower that includes swing cut</param>
        /// <param name="tableBase">the property table with whole tower cut temp without swing cut properties</param>
        /// <param name="tableSwingDown">the property table with swing cut's lower cut temp only</param>
        /// <param name="tablePrevious">the property table which swing cut's IBP, FBP equal to the closed neibourhood's temp. Thus the yield of all cuts are clear.</param>
        public void SCDSimulation_CalcSwingCutProperty(string swingcutname, IValvariaCutCrudesTower TheTower, IValvariaPropertiesForCutsTable tableBase, IValvariaPropertiesForCutsTable tableSwingDown, IValvariaPropertiesForCutsTable tablePrevious)
        {
            // The -1 and -999.0 start values mean "not found"; if several entries share the swing
            // code, the last one wins. swingupperT takes the swing cut's NewIBP and swinglowerT
            // its NewFBP.
            int swingcutindex = -1;
            double swingupperT = -999.0;
            double swinglowerT = -999.0;
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                if (cutinfo.PIMSCutCode.Equals(swingcutname))
                {
                    swingcutindex = i;
                    swingupperT = cutinfo.NewIBP;
                    swinglowerT = cutinfo.NewFBP;
                }
            }

            if (swingcutindex < 0)
                return;

            // idxNeibourPoint becomes the cut whose NewFBP meets the swing's NewIBP, and
            // idxNeibourPointAdjacent the cut whose NewIBP meets the swing's NewFBP. Both must
            // also appear in the tower's cut list as SimulationCut cuts.
            int idxNeibourPoint = -1;
            int idxNeibourPointAdjacent = -1;

            IValvariaCutCrudesTowerCutList cutlist = TheTower.CutList;
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                bool isFoundType2 = false;
                // Matches by name against the tower's cuts and keeps only those whose type
                // GetCalculationCutType maps to SimulationCut.
                for( int j = 0; j < cutlist.Cuts.Count(); j++ ) {
                    if (cutlist.Cuts.ElementAt(j).Name.Equals(cutinfo.PIMSCutCode) && VALVARIAReCutFractionationViewModel.GetCalculationCutType(cutlist.Cuts.ElementAt(j).Type) == VALVARIACutCrudesTowerCutType.SimulationCut )
                    {
                        // found in cutlist and SCD
                        isFoundType2 = true;

                    }
                }
                if (isFoundType2)
                {
                    // Boundaries are compared within 0.1 instead of exactly because temperatures
                    // are doubles. With a swing cut of 180–200, a cut ending at 180.05 becomes the
                    // lower neighbour and one starting at 200 the upper neighbour; later matches
                    // overwrite earlier ones.
                    if (Math.Abs(cutinfo.NewFBP - swingupperT) < 0.1)
                    {
                        idxNeibourPoint = i;
                    }
                    if (Math.Abs(cutinfo.NewIBP - swinglowerT) < 0.1)
                    {
                        idxNeibourPointAdjacent = i;
                    }
                }
            }
            if (idxNeibourPoint < 0 || idxNeibourPointAdjacent < 0)
                return;

            // Row positions of the two neighbours in tablePrevious. Because of the else-if, a row
            // matching the first name is never also taken as the second, so both neighbours need
            // different names to be found.
            int propIdxNeibourPoint = -1;
            int propIdxNeibourPointAdjacent = -1;
            for (int i = 0; i < tablePrevious.Cuts.Cuts.Count(); i++)
            {
                IValvariaCutDescription cut = tablePrevious.Cuts.Cuts.ElementAt(i);
                if (cut.Name.Equals(CutCrudeObject.CutInfoList.ElementAt(idxNeibourPoint).PIMSCutCode))
                {
                    propIdxNeibourPoint = i;
                }
                else if (cut.Name.Equals(CutCrudeObject.CutInfoList.ElementAt(idxNeibourPointAdjacent).PIMSCutCode))
                {
                    propIdxNeibourPointAdjacent = i;
                }

            }
            if (propIdxNeibourPoint < 0 || propIdxNeibourPointAdjacent < 0)
                return;

            // The neighbours are looked up again in tableSwingDown, since its rows need not be in
            // the same order as tablePrevious.
            int indexNeibourPoint = -1;
            int indexNeibourPointAdjacent = -1;
            for (int i = 0; i < tableSwingDown.Cuts.Cuts.Count(); i++)
            {
                IValvariaCutDescription cut = tableSwingDown.Cuts.Cuts.ElementAt(i);
                if (cut.Name.Equals(CutCrudeObject.CutInfoList.ElementAt(idxNeibourPoint).PIMSCutCode))
                {
                    indexNeibourPoint = i;
                }
                else if (cut.Name.Equals(CutCrudeObject.CutInfoList.ElementAt(idxNeibourPointAdjacent).PIMSCutCode))
                {
                    indexNeibourPointAdjacent = i;
                }
            }
            if (indexNeibourPoint < 0 || indexNeibourPointAdjacent < 0)
                return;

            double cutyield_neighbor = -1.0;
            double cutyield_neighboradjacent = -1.0;
            double cutyield_neighbor_swing = -1.0;
            double cutyield_neighboradjacent_swing = -1.0;

            // Column of the yield property; if both the weight and the volume yield are present,
            // whichever comes later wins. This column index from tablePrevious is also used on
            // tableSwingDown, so the property columns of the tables must line up.
            int cutyield_idx = -1;
            for (int i = 0; i < tablePrevious.Properties.PropertyInstances.Count(); i++)
            {
                IValvariaPropertyInstance prop = tablePrevious.Properties.PropertyInstances.ElementAt(i);
                if (prop.Property.Name.Equals("CutYieldByWt"))
                {
                    cutyield_idx = i;
                }
                else if (prop.Property.Name.Equals("CutYieldByVol"))
                {
                    cutyield_idx = i;
                }
            }

            // Only SingleValue cells are read; any other cell leaves -1.0, which the check below
            // treats as missing.
            if (tablePrevious[propIdxNeibourPoint, cutyield_idx] != null && tablePrevious[propIdxNeibourPoint, cutyield_idx].VType == ValvariaValueType.SingleValue)
            {
                cutyield_neighbor = tablePrevious[propIdxNeibourPoint, cutyield_idx].ValueSI;
            }
            if (tablePrevious[propIdxNeibourPointAdjacent, cutyield_idx] != null && tablePrevious[propIdxNeibourPointAdjacent, cutyield_idx].VType == ValvariaValueType.SingleValue)
            {
                cutyield_neighboradjacent = tablePrevious[propIdxNeibourPointAdjacent, cutyield_idx].ValueSI;
            }
            if (tableSwingDown[indexNeibourPoint, cutyield_idx] != null && tableSwingDown[indexNeibourPoint, cutyield_idx].VType == ValvariaValueType.SingleValue)
            {
                cutyield_neighbor_swing = tableSwingDown[indexNeibourPoint, cutyield_idx].ValueSI;
            }
            if (tableSwingDown[indexNeibourPointAdjacent, cutyield_idx] != null && tableSwingDown[indexNeibourPointAdjacent, cutyield_idx].VType == ValvariaValueType.SingleValue)
            {
                cutyield_neighboradjacent_swing = tableSwingDown[indexNeibourPointAdjacent, cutyield_idx].ValueSI;
            }
            // Any missing or negative yield aborts before the swing cut row is added to tableBase.
            if (cutyield_neighbor < 0 || cutyield_neighboradjacent < 0 || cutyield_neighbor_swing < 0 || cutyield_neighboradjacent_swing < 0)
            {
                return;
            }

            // Adds the swing cut row to tableBase, with LowerTemperature set to the swing's NewIBP
            // and UpperTemperature to its NewFBP. Its position is then read back with IndexOf.
            IValvariaCutDescription newCut = tableBase.Cuts.CreateCut();
            newCut.Name = swingcutname;
            newCut.LowerTemperature.SetValueSI(swingupperT, false);
            newCut.UpperTemperature.SetValueSI(swinglowerT, false);
            int swingcutidx = tableBase.Cuts.IndexOf(newCut);

            if (swingcutidx < 0)
                return;


            if (PimsTable == null)
                return;

            // Each property's mode starts at 2. The default options map can override it, and the
            // user options map is checked after that, so a user setting wins. Keys are mapped to
            // property names through GetPropertyInstanceInformation, and the first matching key in
            // each map is taken.
            Dictionary<string, int> defaultProperty = PimsTable.GetDefaultSwingCutOption();
            Dictionary<string, int> userProperty = CutCrudeObject.UserPropertySwingCutOption;
            for (int i = 0; i < tablePrevious.Properties.PropertyInstances.Count(); i++)
            {
                IValvariaPropertyInstance prop = tablePrevious.Properties.PropertyInstances.ElementAt(i);

                int indexProp = tablePrevious.Properties.IndexOf(prop);
                if (indexProp < 0)
                    continue;

                int proposition = 2;
                foreach (string key in defaultProperty.Keys)
                {
                    VALVARIAPropertyInstanceInformation info = GetPropertyInstanceInformation(key);
                    if (info != null)
                    {
                        if (string.Equals(info.PropertyName, prop.Property.Name))
                        {
                            proposition = defaultProperty[key];
                            break;

                        }
                    }
                }
                foreach (string key in userProperty.Keys)
                {
                    VALVARIAPropertyInstanceInformation info = GetPropertyInstanceInformation(key);
                    if (info != null)
                    {
                        if (string.Equals(info.PropertyName, prop.Property.Name))
                        {
                            proposition = userProperty[key];
                            break;
                        }
                    }
                }

                // -999.0 marks a missing value. If any of the four values is missing or not a
                // SingleValue, the property is skipped and tableBase is left unchanged for it; a
                // real value of exactly -999.0 is skipped the same way.
                double neighbor_prop = -999.0;
                if (tablePrevious[propIdxNeibourPoint, indexProp] != null && tablePrevious[propIdxNeibourPoint, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    neighbor_prop = tablePrevious[propIdxNeibourPoint, indexProp].ValueSI;
                }
                double neighboradjacent_prop = -999.0;
                if (tablePrevious[propIdxNeibourPointAdjacent, indexProp] != null && tablePrevious[propIdxNeibourPointAdjacent, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    neighboradjacent_prop = tablePrevious[propIdxNeibourPointAdjacent, indexProp].ValueSI;
                }

                double neighbor_prop_swing = -999.0;
                if (tableSwingDown[indexNeibourPoint, indexProp] != null && tableSwingDown[indexNeibourPoint, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    neighbor_prop_swing = tableSwingDown[indexNeibourPoint, indexProp].ValueSI;
                }

                double neighboradjacent_prop_swing = -999.0;
                if (tableSwingDown[indexNeibourPointAdjacent, indexProp] != null && tableSwingDown[indexNeibourPointAdjacent, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    neighboradjacent_prop_swing = tableSwingDown[indexNeibourPointAdjacent, indexProp].ValueSI;
                }
                if (neighbor_prop == -999.0 || neighboradjacent_prop == -999.0 || neighbor_prop_swing == -999.0 || neighboradjacent_prop_swing == -999.0)
                {
                    continue;
                }

                double swingcutprop = -999.0;
                // Viscosities are turned into index form before blending and turned back
                // afterwards, so the mixing is linear in the index. neighbor_prop_swing is
                // converted back too because it is written to tableBase below.
                if (prop.Property.Name.Contains("KinematicViscosity"))
                {
                    neighbor_prop = ConvertViscosityToViscIndex(neighbor_prop);
                    neighbor_prop_swing = ConvertViscosityToViscIndex(neighbor_prop_swing);
                    neighboradjacent_prop_swing = ConvertViscosityToViscIndex(neighboradjacent_prop_swing);
                    neighboradjacent_prop = ConvertViscosityToViscIndex(neighboradjacent_prop);
                }
                // Takes the lower neighbour's smaller share out of its larger share: (P_n*Y_n -
                // P_ns*Y_ns)/(Y_n - Y_ns). With Y_n=20, P_n=0.85, Y_ns=15, P_ns=0.83 this gives
                // (17 - 12.45)/5 = 0.91. If the yields are equal, the division is skipped and
                // -999.0 stays as the value.
                if (proposition == 0) // Mass weighted balance 
                {
                    double demon = cutyield_neighbor - cutyield_neighbor_swing;
                    double num = neighbor_prop * cutyield_neighbor - neighbor_prop_swing * cutyield_neighbor_swing;
                    if( demon != 0 )
                        swingcutprop = num / demon;
                    // In the yield row the "property" values are the yields themselves, so the
                    // swing yield is a plain difference, e.g. 20 - 15 = 5.
                    if (prop.Property.Name.Contains("CutYield"))
                    {
                        swingcutprop = neighbor_prop - neighbor_prop_swing;
                    }
                    if (prop.Property.Name.Contains("KinematicViscosity"))
                    {
                        swingcutprop = ConvertViscIndexToViscosity(swingcutprop);
                        neighbor_prop_swing = ConvertViscIndexToViscosity(neighbor_prop_swing);
                    }

                }
                else if (proposition == 1) // reverse mass weighted balance
                {
                    // Uses the upper neighbour: (P_a*Y_as - P_as*Y_a)/(Y_as - Y_a). With Y_a=10,
                    // Y_as=16, P_a=0.90, P_as=0.88 this gives (14.4 - 8.8)/6 ≈ 0.933. A zero
                    // denominator leaves -999.0.
                    double demon = cutyield_neighboradjacent_swing - cutyield_neighboradjacent;
                    double num = neighboradjacent_prop * cutyield_neighboradjacent_swing - neighboradjacent_prop_swing * cutyield_neighboradjacent;
                    if (demon != 0)
                        swingcutprop = num / demon;
                    if (prop.Property.Name.Contains("CutYield"))
                    {
                        // Yield from the upper side, e.g. 16 - 10 = 6.
                        swingcutprop = neighboradjacent_prop_swing - neighboradjacent_prop;
                    }
                    if (prop.Property.Name.Contains("KinematicViscosity"))
                    {
                        swingcutprop = ConvertViscIndexToViscosity(swingcutprop);
                        neighbor_prop_swing = ConvertViscIndexToViscosity(neighbor_prop_swing);
                    }

                }
                else // neighbor reverse average
                {
                    // Any mode value other than 0 or 1 lands here. The mode 0 and mode 1 results
                    // are computed and averaged, and if either denominator is zero, swingcutprop
                    // stays -999.0.
                    double wt1prop0 = -999.0;
                    double wt1demon = cutyield_neighbor - cutyield_neighbor_swing;
                    double wt1num = neighbor_prop * cutyield_neighbor - neighbor_prop_swing * cutyield_neighbor_swing;
                    if (wt1demon != 0)
                        wt1prop0 = wt1num / wt1demon;

                    double wt2prop0 = -999.0;
                    double wt2demon = cutyield_neighboradjacent_swing - cutyield_neighboradjacent;
                    double wt2num = neighboradjacent_prop * cutyield_neighboradjacent_swing - neighboradjacent_prop_swing * cutyield_neighboradjacent;
                    if (wt2demon != 0)
                        wt2prop0 = wt2num / wt2demon;

                    if (wt1prop0 != -999.0 && wt2prop0 != -999.0)
                        swingcutprop = (wt1prop0 + wt2prop0) / 2.0;
                    if (prop.Property.Name.Contains("CutYield"))
                    {
                        // The averaged yield difference; with the examples above, (5 + 6)/2 = 5.5.
                        swingcutprop = ((neighbor_prop - neighbor_prop_swing) + (neighboradjacent_prop_swing - neighboradjacent_prop)) / 2.0;
                    }
                    if (prop.Property.Name.Contains("KinematicViscosity"))
                    {
                        swingcutprop = ConvertViscIndexToViscosity(swingcutprop);
                        neighbor_prop_swing = ConvertViscIndexToViscosity(neighbor_prop_swing);
                    }
                }

                // Writes only into an empty cell or a SingleValue cell; cells of any other value
                // type are left as they are.
                if (tableBase[swingcutidx, indexProp] == null)
                {
                    tableBase.CreateAt(swingcutidx, indexProp).SetValueSI(swingcutprop, false);
                }
                else if (tableBase[swingcutidx, indexProp] != null && tableBase[swingcutidx, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    tableBase[swingcutidx, indexProp].SetValueSI(swingcutprop, false);
                }


                // The lower neighbour's row in tableBase gets its value from tableSwingDown. The
                // row index comes from tablePrevious, so tableBase must list that neighbour at the
                // same row.
                if (tableBase[propIdxNeibourPoint, indexProp] == null)
                {
                    tableBase.CreateAt(propIdxNeibourPoint, indexProp).SetValueSI(neighbor_prop_swing, false);
                }
                else if (tableBase[propIdxNeibourPoint, indexProp] != null && tableBase[propIdxNeibourPoint, indexProp].VType == ValvariaValueType.SingleValue)
                {
                    tableBase[propIdxNeibourPoint, indexProp].SetValueSI(neighbor_prop_swing, false);
                }
            }
        }

        /// <summary>
        /// Copies each cut's NewIBP/NewFBP into the dictionaries, keyed by PIMSCutCode. Codes
        /// already in cutIBP are skipped, so the first entry per code wins and an earlier snapshot
        /// is not overwritten. Only cutIBP is checked, so if cutFBP holds a code that cutIBP lacks,
        /// Add throws ArgumentException.
        /// </summary>
        public void SCDSimulation_GetCutCrudeObjectCutTemp(Dictionary<string, double> cutIBP, Dictionary<string, double> cutFBP)
        {
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                string cutname = cutinfo.PIMSCutCode;
                double newIBP = cutinfo.NewIBP;
                double newFBP = cutinfo.NewFBP;
                if (!cutIBP.ContainsKey(cutname))
                {
                    cutIBP.Add(cutname, newIBP);
                    cutFBP.Add(cutname, newFBP);
                }
            }
        }
        /// <summary>
        /// Writes saved temperatures back to each cut whose code is in cutIBP; cuts that aren't
        /// listed keep their current values. cutFBP must hold every key that cutIBP has, or its
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public void SCDSimulation_SetCutCrudeObjectCutTemp(Dictionary<string, double> cutIBP, Dictionary<string, double> cutFBP)
        {
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                string cutname = cutinfo.PIMSCutCode;

                if (cutIBP.ContainsKey(cutname))
                {
                    double newIBP = cutIBP[cutname];
                    double newFBP = cutFBP[cutname];
                    cutinfo.NewFBP = newFBP;
                    cutinfo.NewIBP = newIBP;
                }
            }

        }


        /// <summary>
        /// Moves one neighbour's boundary over the swing cut's range by editing NewIBP/NewFBP on
        /// CutCrudeObject in place; the swing cut entry itself is not changed.
        /// </summary>
        public void SCDSimulation_SwingUpDown(string swingcutname, string UPorDOWN)
        {
            if (CutCrudeObject == null)
            {
                return;
            }

            double swingupperT = -999.0;
            double swinglowerT = -999.0;
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                if (cutinfo.PIMSCutCode == swingcutname)
                {
                    swingupperT = cutinfo.NewIBP;
                    swinglowerT = cutinfo.NewFBP;
                }
            }

            // The -999.0 start values mean no cut has this code; a real temperature of exactly
            // -999.0 also ends the method here.
            if (swingupperT == -999.0 || swinglowerT == -999.0)
            {
                return;
            }

            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                IValvariaCutCrudesCutInfo cutinfo = CutCrudeObject.CutInfoList.ElementAt(i);
                // "UP" is matched exactly and case-sensitively, and any other string changes
                // nothing. Unlike SCDSimulation_CalcSwingCutProperty there is no SimulationCut
                // filter, so every cut meeting the boundary is moved. With a swing cut of 180–200,
                // a cut of 150–180 becomes 150–200.
                if (UPorDOWN.Equals("UP"))
                {
                    if (Math.Abs(cutinfo.NewFBP - swingupperT) < 0.1)
                    {
                        cutinfo.NewFBP = swinglowerT;
                    }
                }
                else if( UPorDOWN.Equals("DOWN" ))
                {
                    // "DOWN" makes the cut above take over the range: with a swing cut of 180–200,
                    // a cut of 200–250 becomes 180–250.
                    if (Math.Abs(cutinfo.NewIBP - swinglowerT) < 0.1)
                    {
                        cutinfo.NewIBP = swingupperT;
                    }
                }
            }

        }
    }
}
