/*
 * Translates molecular class names into display text and back, assigns each class to a group,
 * lists the segments that describe each class, and picks an image for some segments. The class is
 * itself a dictionary, filled in its constructor with 22 class-to-display pairs. The two lookup
 * methods build a fresh instance on every call, so nothing is shared between calls and no setup
 * order is needed. The other static methods are switch or if chains over the constants of
 * AFAMMCConstNames, plus some literals that hold the same text. Two mapping methods split the
 * grouped class names, such as P, S and M, and their segment names into per-class names and
 * class-segment pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A dictionary keyed by class name whose value is the text shown for that class; the static
    /// helpers below work on the same class-name strings.
    /// </summary>
    public class AFAMMCClassNameUtility : Dictionary<string,string>
    {
        /// <summary>
        /// Each key equals one of the class constants in AFAMMCConstNames. Add throws
        /// ArgumentException on a repeated key, so every key must stay unique. Values should stay
        /// unique too, because the reverse lookup returns the first pair whose value matches.
        /// </summary>
        public AFAMMCClassNameUtility()
        {
            this.Add("Paraffins [HC]", "Paraffins [HC]");
            this.Add("Naphthenes [HC]", "Naphthenes [HC]");
            this.Add("Aromatics [HC]", "Aromatics [HC]");
            this.Add("Olefins [HC]", "Olefins [HC]");
            this.Add("Mercaptans [S1]", "Mercaptans [S1]");
            this.Add("Thiophene/Sulfide [S1]", "Thiophene/Sulfide [S1]");
            this.Add("Thiophene/Sulfide [S2]", "Thiophene/Sulfide [S2]");
            // The key and the display text differ here, so both lookups matter: the class name
            // "Sulfoxide [SOx]" is shown as "Sulfoxides [S1Ox]". Slashes become hyphens in several
            // of the other values.
            this.Add("Sulfoxide [SOx]", "Sulfoxides [S1Ox]");
            this.Add("Sulfur/Oxygen [SOx]", "Sulfur-Oxygen [S1Ox]");
            this.Add("Neutral Nitrogen [N1]", "Neutral Nitrogen [N1]");
            this.Add("Neutral Nitrogen [N2]", "Neutral Nitrogen [N2]");
            this.Add("Neutral Nitrogen/Sulfur [N1S1]", "Neutral Nitrogen-Sulfur [N1S1]");
            this.Add("Neutral Nitrogen/Oxygen [N1Ox]", "Neutral Nitrogen-Oxygen [N1Ox]");
            this.Add("Basic Nitrogen [N1]", "Basic Nitrogen [N1]");
            this.Add("Basic Nitrogen [N2]", "Basic Nitrogen [N2]");
            this.Add("Basic Nitrogen/Sulfur [N1S1]", "Basic Nitrogen-Sulfur [N1S1]");
            this.Add("Basic Nitrogen/Oxygen [N1Ox]", "Basic Nitrogen-Oxygen [N1Ox]");
            this.Add("Phenols [O1]", "Phenols [O1]");
            this.Add("Paraffinic Acids [O2]", "Paraffinic acids [O2]");
            this.Add("Aromatic Acids [O2]", "Aromatic acids [O2]");
            this.Add("Nickel Porphyrins [Ni]", "Nickel porphyrins [Ni]");
            this.Add("Vanadium Porphyrins [VO]", "Vanadium porphyrins [VO]");

        }

        /// <summary>
        /// Returns the display text for a class name, or an empty string when the name is null,
        /// empty or not one of the 22 keys.
        /// </summary>
        public static string GetDisplayStringByClass(string classname)
        {
            if (string.IsNullOrEmpty(classname))
            {
                return string.Empty;
            }
            // A new dictionary is built and filled with all 22 pairs on each call; the result is
            // not cached.
            AFAMMCClassNameUtility namedict = new AFAMMCClassNameUtility();
            // The default comparer is ordinal and case-sensitive, so "paraffins [HC]" misses and
            // the method returns an empty string.
            if (namedict.ContainsKey(classname))
            {
                return namedict[classname];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverse of GetDisplayStringByClass: it maps display text back to its class name, or to
        /// an empty string when nothing matches.
        /// </summary>
        public static string GetClassNameByDisplayString(string displaystr) 
        {
            if (string.IsNullOrEmpty(displaystr))
            {
                return string.Empty;
            }
            AFAMMCClassNameUtility namedict = new AFAMMCClassNameUtility();
            // ContainsValue scans every value in turn. Example: "Sulfur-Oxygen [S1Ox]" is found,
            // and the key returned below is "Sulfur/Oxygen [SOx]".
            if (namedict.ContainsValue(displaystr))
            { 
                // ContainsValue has already succeeded, so FirstOrDefault finds a real pair and Key
                // is not the default null. With unique values, exactly one pair matches.
                return namedict.FirstOrDefault(p => string.Equals(displaystr, p.Value)).Key;
            }
            else
            {
                return string.Empty; 
            }
        }

        /// <summary>
        /// Returns the structure image for a segment name, or null when the segment has no image.
        /// </summary>
        public static ImageSource GetSegmentImage(string segname) 
        {
            if (string.IsNullOrEmpty(segname))
            {
                return null;
            }
            else
            {
                // These literals carry the same text as the segment constants in AFAMMCConstNames;
                // "Total carbon number" is the value of Methylene. The comparison is ordinal and
                // case-sensitive.
                if (segname.Equals("Total carbon number"))
                {
                    return ImageResources.CH2Structure;
                }
                else if (segname.Equals("One-branch methylene"))
                {
                    return ImageResources.CHStructure;
                }
                else if (segname.Equals("Two-branch methylene"))
                {
                    return ImageResources.CStructure;
                }
                else if (segname.Equals("Naphthenic side ring"))
                {
                    return ImageResources.N6Structure;
                }
                else if (segname.Equals("Mole fraction of 6CR"))
                {
                    // The mole-fraction segments have no image. They return the same null as an
                    // unknown name, so a caller cannot tell the two cases apart.
                    return null;
                }
                else if (segname.Equals("Mole fraction of 1S"))
                {
                    return null;
                }
                else if (segname.Equals("Aromatic side ring"))
                {
                    return ImageResources.A6Structure;
                }
                else
                {
                    // Any other name, including "Methylene (6CR)", gets no image.
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps a class name to its group label from AFAMMCConstNames. Nitrogen classes go to the
        /// basic or neutral group by their leading word, not by their bracketed formula.
        /// </summary>
        public static string GetGroupName(string classname) 
        {
            switch (classname)
            {
                case "Paraffins [HC]":
                case "Olefins [HC]":
                case "Naphthenes [HC]":
                case "Aromatics [HC]":
                    return AFAMMCConstNames.HydrocarbonsGroup;
                case "Mercaptans [S1]":
                case "Thiophene/Sulfide [S1]":
                case "Thiophene/Sulfide [S2]":
                case "Sulfoxide [SOx]":
                case "Sulfur/Oxygen [SOx]":
                    return AFAMMCConstNames.SulfurGroup;
                case "Basic Nitrogen [N1]":
                case "Basic Nitrogen [N2]":
                case "Basic Nitrogen/Sulfur [N1S1]":
                case "Basic Nitrogen/Oxygen [N1Ox]":
                    return AFAMMCConstNames.BasicNitrogenGroup;
                case "Neutral Nitrogen [N1]":
                case "Neutral Nitrogen [N2]":
                case "Neutral Nitrogen/Sulfur [N1S1]":
                case "Neutral Nitrogen/Oxygen [N1Ox]":
                    return AFAMMCConstNames.NeutralNitrogenGroup;
                case "Phenols [O1]":
                case "Paraffinic Acids [O2]":
                case "Aromatic Acids [O2]":
                    return AFAMMCConstNames.OxygenGroup;
                case "Nickel Porphyrins [Ni]":
                case "Vanadium Porphyrins [VO]":
                    return AFAMMCConstNames.PorphyrinGroup;
                default:
                    // A null or unlisted name falls through to here. This label is a literal, not
                    // one of the group constants.
                    return "Unknown molecules";
            }
        }


        /// <summary>
        /// This function is used to "unpack" old version feedstock's molecular classes to new classifications. 
        /// </summary>
        public static IList<string> MapV81ClassToV82Class(string classname)
        {
            // A new list is built on each call, so callers may change it.
            List<string> classnames = new List<string>();
            switch (classname)
            {
                // The grouped name P, S and M is split into two classes, Paraffins and Mercaptans.
                case AFAMMCConstNames.ClassP_S_AND_M:
                    classnames.Add(AFAMMCConstNames.ParaffinsClass);
                    classnames.Add(AFAMMCConstNames.MercaptansClass);
                    break;
                // N and SN maps to Naphthenes alone.
                case AFAMMCConstNames.ClassN_AND_SN:
                    classnames.Add(AFAMMCConstNames.NaphthenesClass);
                    break;
                default:
                    // Every other input passes through unchanged, including A, T, the per-class
                    // names and null. The result therefore always has one or two entries.
                    classnames.Add(classname);
                    break;
            }

            return classnames;
        }


        /// <summary>
        /// Maps a grouped class name and a segment name to a list of pairs. Each inner list holds
        /// two items, the per-class name first and the segment name second.
        /// </summary>
        public static IList<List<string>> MapV81SegmentToV82Segment(string classname, string segmentname) 
        {
            List<List<string>> mapresult = new List<List<string>>();
            // The static string.Equals accepts null on either side and compares ordinally, so null
            // inputs simply match nothing.
            if (string.Equals(classname, AFAMMCConstNames.ClassT) 
                && string.Equals(segmentname, AFAMMCConstNames.Methylene_6CR))
            {
                // The segment Methylene (6CR) of class T becomes the Methylene segment, "Total
                // carbon number", of the Thiophene/Sulfide [S1] class.
                mapresult.Add(new List<string>() { AFAMMCConstNames.ThiophenesClass, AFAMMCConstNames.Methylene });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassP_S_AND_M) 
                && string.Equals(segmentname, AFAMMCConstNames.Methylene))
            {
                // This branch adds two pairs, Paraffins and Mercaptans, both with the Methylene
                // segment. It is the only branch that yields more than one pair, and it matches
                // the class split in MapV81ClassToV82Class.
                mapresult.Add(new List<string>() { AFAMMCConstNames.ParaffinsClass, AFAMMCConstNames.Methylene });
                mapresult.Add(new List<string>() { AFAMMCConstNames.MercaptansClass, AFAMMCConstNames.Methylene});
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassP_S_AND_M) 
                && string.Equals(segmentname, AFAMMCConstNames.One_branch_Methylene))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.ParaffinsClass, AFAMMCConstNames.One_branch_Methylene });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassP_S_AND_M)
                && string.Equals(segmentname, AFAMMCConstNames.Two_branch_Methylene))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.ParaffinsClass, AFAMMCConstNames.Two_branch_Methylene });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassN_AND_SN) 
                && string.Equals(segmentname, AFAMMCConstNames.Naphthenic_Side_Ring))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.NaphthenesClass, AFAMMCConstNames.Naphthenic_Side_Ring });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassN_AND_SN)
                && string.Equals(segmentname, AFAMMCConstNames.Methylene_6CR))
            {
                // Example: ("N and SN", "Methylene (6CR)") returns one pair, ["Naphthenes [HC]",
                // "Total carbon number"].
                mapresult.Add(new List<string>() { AFAMMCConstNames.NaphthenesClass, AFAMMCConstNames.Methylene });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassN_AND_SN)
                && string.Equals(segmentname, AFAMMCConstNames.Mole_Fraction_Of_6CR))
            { 
                mapresult.Add(new List<string>() { AFAMMCConstNames.NaphthenesClass, AFAMMCConstNames.Mole_Fraction_Of_6CR });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassA)
               && string.Equals(segmentname, AFAMMCConstNames.Aromatic_Side_Ring))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.AromaticsClass, AFAMMCConstNames.Aromatic_Side_Ring });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassA)
                && string.Equals(segmentname, AFAMMCConstNames.Naphthenic_Side_Ring))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.AromaticsClass, AFAMMCConstNames.Naphthenic_Side_Ring });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassA) 
                && string.Equals(segmentname, AFAMMCConstNames.Methylene))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.AromaticsClass, AFAMMCConstNames.Methylene });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassT)
               && string.Equals(segmentname, AFAMMCConstNames.Aromatic_Side_Ring))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.ThiophenesClass, AFAMMCConstNames.Aromatic_Side_Ring });
            }
            else if (string.Equals(classname, AFAMMCConstNames.ClassT)
               && string.Equals(segmentname, AFAMMCConstNames.Naphthenic_Side_Ring))
            {
                mapresult.Add(new List<string>() { AFAMMCConstNames.ThiophenesClass, AFAMMCConstNames.Naphthenic_Side_Ring });
            }
            // An unmatched combination returns an empty list, not null. Examples are any
            // ClassMetal input, or P, S and M with Naphthenic side ring.
            return mapresult;
        }


        /// <summary>
        /// Return a list of segment name for a class. 
        /// </summary>
        public static IList<string> GetSegmentName(string classname)
        {
            // The case labels mix literals and constants that hold the same text. C# rejects two
            // case labels with the same value, so each class can appear only once here.
            switch (classname)
            {
                case "Paraffins [HC]":
                    // Each call returns a new list, so callers may change the result without
                    // affecting later calls.
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.One_branch_Methylene, AFAMMCConstNames.Two_branch_Methylene };
                case "Naphthenes [HC]":
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_Of_6CR };
                case "Aromatics [HC]":
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, AFAMMCConstNames.Naphthenic_Side_Ring };
                // Olefins share the Paraffins segment set.
                case AFAMMCConstNames.OlefinClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.One_branch_Methylene, AFAMMCConstNames.Two_branch_Methylene };
                case AFAMMCConstNames.MercaptansClass:
                    // Mercaptans has the longest list, five segments: the three methylene segments
                    // plus both side-ring segments.
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.One_branch_Methylene,
                                              AFAMMCConstNames.Two_branch_Methylene, AFAMMCConstNames.Aromatic_Side_Ring, AFAMMCConstNames.Naphthenic_Side_Ring };
                case AFAMMCConstNames.ThiophenesClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, AFAMMCConstNames.Naphthenic_Side_Ring};
                case AFAMMCConstNames.ThiophenesSulfideS2Class:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_S2_PNS};
                case AFAMMCConstNames.SulfoxideClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_SO_SO2};
                case AFAMMCConstNames.SulfurOxygenSOxClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_SA_ST};
                // The N1 and N2 neutral nitrogen classes share one three-segment list.
                case AFAMMCConstNames.NeutralNitrogenClass:
                case AFAMMCConstNames.NeutralNitrogenN2Class:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, AFAMMCConstNames.Naphthenic_Side_Ring};
                case AFAMMCConstNames.NeutralNitrogenSulfurN1S1Class:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring,
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_NNS_ST};
                case AFAMMCConstNames.NeutralNitrogenOxygenN1OxClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring,
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_NNO_NO2};
                case AFAMMCConstNames.BasicNitrogenClass:
                case AFAMMCConstNames.BasicNitrogenN2Class:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring};
                case AFAMMCConstNames.BasicNitrogenSulfurN1S1Class:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_BNS_ST};
                case AFAMMCConstNames.BasicNitrogenOxygenN1OxClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_NO_NO2};
                case AFAMMCConstNames.ParaffinicAcidsClass:
                    // Paraffinic acids are described by the Methylene segment alone.
                    return new List<string> {AFAMMCConstNames.Methylene};
                case AFAMMCConstNames.PhenolsClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, AFAMMCConstNames.Naphthenic_Side_Ring};
                case AFAMMCConstNames.AromaticAcidsClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring, AFAMMCConstNames.Mole_Fraction_AA_NA };
                case AFAMMCConstNames.VanadiumOxidePorphyrinClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring};
                case AFAMMCConstNames.NickelPorphyrinClass:
                    return new List<string> { AFAMMCConstNames.Methylene, AFAMMCConstNames.Aromatic_Side_Ring, 
                                              AFAMMCConstNames.Naphthenic_Side_Ring};
                default:
                    // An unlisted or null class name gets an empty list rather than null, so
                    // callers can enumerate the result without a check.
                    return new List<string>();
            }
        }

    }
}
