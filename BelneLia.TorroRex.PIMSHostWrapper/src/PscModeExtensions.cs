/*
 * Gathers properties across a mode's crudes and appends crudes to a mode. GetProperties is the
 * middle step between the assay-level and crude-level lookups and concatenates each crude's
 * matches in crude order. AddPscCrude copies the crude list, appends to it and reassigns it,
 * creating the list first if it is absent.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    using PSCAssayContract;

    /// <summary>
    /// PSC Mode extension
    /// </summary>
    public static class PscModeExtensions
    {
        /// <summary>
        /// Get Properties of PSC
        /// </summary>
        /// <param name="pscMode"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static List<Property> GetProperties(this Mode pscMode, string propTag)
        {
            List<Property> props = new List<Property>();

            if (pscMode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            // A missing crude list gives null, which the assay-level caller skips.
            if (pscMode.Crudes == null)
            {
                return null;
            }

            foreach (Crude crude in pscMode.Crudes)
            {
                // A null crude, or a crude without a cut list, returns null here and contributes
                // nothing.
                List<Property> crudeProperties = crude.GetProperties(propTag);
                crudeProperties?.ForEach(p =>
                {
                    props.Add(p);
                });
            }

            return props;
        }

        /// <summary>
        /// Add Psc Crude to Mode
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="crude"></param>
        public static void AddPscCrude(this Mode mode, Crude crude)
        {
            // A null mode or crude is ignored, so no null entry is added here.
            if (mode == null || crude == null)
            {
                return;
            }

            if (mode.Crudes == null)
            {
                mode.Crudes = new List<Crude>();
            }

            List<Crude> crudes = mode.Crudes.ToList();
            crudes.Add(crude);

            mode.Crudes = crudes;
        }
    }
}
