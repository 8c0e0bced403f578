/*
 * Keeps an assay table's cuts in insertion order. A cut is matched by its name, unit and both
 * temperature strings, compared ordinally, and its list position doubles as its column order in a
 * displayed table.
 */
using System.Collections.Generic;
using System.Linq;


using System;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIACutDescriptionInformationList
    {
        private List<VALVARIACutDescriptionInformation> _cuts = new List<VALVARIACutDescriptionInformation>();

        public IEnumerable<VALVARIACutDescriptionInformation> Cuts { get => _cuts; }

        public VALVARIACutDescriptionInformation Find(string name, string unit, string lt, string ut)
        {
            return _cuts.FirstOrDefault(x => x.Name == name && x.Unit == unit && x.LowerTemperatureInString == lt && x.UpperTemperatureInString == ut);
        }

        /// <summary>
        /// Returns the stored cut when all four strings match, so repeated calls with the same
        /// arguments keep a single entry; only a new combination is appended.
        /// </summary>
        public VALVARIACutDescriptionInformation CreateCut(string name, string unit, string lt, string ut)
        {
            var cut = Find(name, unit, lt, ut);

            if (cut != null)
            {
                return cut;
            }

            var newCut = new VALVARIACutDescriptionInformation(name, unit, lt, ut);

            _cuts.Add(newCut);

            return newCut;
        }

        public void Remove(string name, string unit, string lt, string ut)
        {
            var cut = Find(name, unit, lt, ut);

            if (cut != null)
            {
                _cuts.Remove(cut);
            }
        }

        /// <summary>
        /// Gives the position in the list, or -1 when absent, using the cut type's own equality.
        /// </summary>
        public int IndexOf(VALVARIACutDescriptionInformation cdi)
        {
            return _cuts.IndexOf(cdi);
        }
    }
}
