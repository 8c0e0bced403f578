/*
 * Builds, queries and deep-copies crudes together with their cuts and properties. Cut and property
 * lists are not changed in place: each add copies the current sequence into a new list, appends to
 * it and assigns it back. Clone creates new Crude, Cut and Property objects with freshly built
 * reference, cut and property lists, while string and number values are carried over.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    using PSCAssayContract;

    /// <summary>
    /// PSC Crude Extensions
    /// </summary>
    public static class PscCrudeExtensions
    {
        /// <summary>
        /// Add Psc Cut to Crude
        /// </summary>
        /// <param name="pscCrude"></param>
        /// <param name="pscCut"></param>
        public static void AddPscCut(this Crude pscCrude, Cut pscCut)
        {
            // A null Cuts is replaced first so the ToList copy below has a source. pscCrude itself
            // must not be null.
            if (pscCrude.Cuts == null)
            {
                pscCrude.Cuts = new List<Cut>();
            }

            // Copying and reassigning leaves any list previously read from Cuts unchanged. A null
            // pscCut is appended as is.
            List<Cut> cuts = pscCrude.Cuts.ToList();
            cuts.Add(pscCut);

            pscCrude.Cuts = cuts;
        }

        /// <summary>
        /// Get Properties for Crude
        /// </summary>
        /// <param name="pscCrude"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static List<Property> GetProperties(this Crude pscCrude, string propTag)
        {
            if (pscCrude == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            // Returns null only when there is no cut list. If cuts exist but none has the tag, the
            // result is an empty list, because cuts without a match are skipped.
            if (pscCrude.Cuts == null)
            {
                return null;
            }

            List<Property> props = new List<Property>();

            foreach (Cut cut in pscCrude.Cuts)
            {
                // FindProp maps propTag to its PIMS tag and returns only the first matching
                // property of the cut.
                Property prop = cut.FindProp(propTag);

                if (prop != null)
                {
                    props.Add(prop);
                }
            }

            return props;
        }

        /// <summary>
        /// Gets the loss fraction from the CutCrudes Tags/Name
        /// </summary>
        /// <param name="crude"></param>
        /// <param name="lossCutName"></param>
        /// <returns></returns>
        public static double GetLossFraction(this Crude crude, string lossCutName)
        {
            if (crude == null || crude.Cuts == null)
            {
                return double.NaN;
            }

            // Only the first cut with exactly this name is examined.
            Cut cut = crude.Cuts.FirstOrDefault(x => x.Name == lossCutName);

            if (cut == null || cut.Properties == null)
            {
                return double.NaN;
            }
            
            // VBAL takes precedence over WBAL, so a cut holding VBAL 0.02 and WBAL 0.03 returns
            // 0.02. With neither property present, the result is NaN, as for a missing crude or
            // cut.
            Property vallProp = cut.Properties.FirstOrDefault(x => x.Name == "VBAL");
            if (vallProp != null)
            {
                return vallProp.Value;
            }

            Property wbalProp = cut.Properties.FirstOrDefault(x => x.Name == "WBAL");
            if (wbalProp != null)
            {
                return wbalProp.Value;
            }
            
            return double.NaN;
        }

        /// <summary>
        /// Adds Crude Property to CruCut
        /// </summary>
        /// <param name="pscCrude"></param>
        /// <param name="pscProperty"></param>
        public static void AddPscProperty(this Crude pscCrude, Property pscProperty)
        {
            if (pscCrude == null || pscProperty == null)
            {
                return;
            }

            VALVARIAPimsHostWrapperUtility.AddPropertyToCrude(pscCrude, pscProperty);
        }

        /// <summary>
        /// Clone Psc Crude
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static Crude Clone(this Crude src)
        {
            // src, src.References and src.Cuts must be non-null, since they are enumerated without
            // checks.
            Crude dest = new Crude();

            dest.Basis = src.Basis;
            dest.Cost = src.Cost;
            dest.Group = src.Group;
            dest.Liquid = src.Liquid;
            dest.Name = src.Name;
            dest.Description = src.Description;
            List<string> refs = new List<string>();
            foreach (string s in src.References)
            {
                refs.Add(s);
            }

            dest.References = refs;
            foreach (Cut cut in src.Cuts)
            {
                Cut newCut = new Cut();
                // Each cut is copied into a new Cut before it is appended, so edits to the clone's
                // cuts leave the cuts of src untouched.
                cut.Clone(newCut);
                dest.AddPscCut(newCut);
            }

            // Runs after the cuts are added and copies the crude's own name, description,
            // references and properties onto dest.
            src.Clone(dest);
            return dest;
        }

        /// <summary>
        /// Clone Psc Properied Entity
        /// </summary>
        /// <param name="src"></param>
        /// <param name="target"></param>
        public static void Clone(this PropertiedEntityBase src, PropertiedEntityBase target)
        {
            // src.References, src.Properties and target.Properties must be non-null. Properties
            // are appended to whatever target already holds.
            target.Description = src.Description;
            target.Name = src.Name;
            List<string> refs = new List<string>();
            foreach (string s in src.References)
            {
                refs.Add(s);
            }

            target.References = refs;
            foreach (Property p in src.Properties)
            {
                Property newProp = new Property();
                p.Clone(newProp);
                target.AddPscProperty(newProp);
            }
        }

        /// <summary>
        /// Add Psc Property to Properited Entity
        /// </summary>
        /// <param name="src"></param>
        /// <param name="prop"></param>
        public static void AddPscProperty(this PropertiedEntityBase src, Property prop)
        {
            // Unlike AddPscCut, no empty list is created here, so Properties must already be
            // non-null.
            List<Property> properties = src.Properties.ToList();
            properties.Add(prop);
            src.Properties = properties;
        }

        /// <summary>
        /// Clone Psc Property
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        public static void Clone(this Property src, Property dest)
        {
            // Only Description, Name, StringValue, Value and References are copied. The new
            // reference list keeps dest independent of the list in src.
            dest.Description = src.Description;
            dest.Name = src.Name;
            dest.StringValue = src.StringValue;
            dest.Value = src.Value;
            List<string> refs = new List<string>();
            foreach (string s in src.References)
            {
                refs.Add(s);
            }

            dest.References = refs;
        }
    }
}
