/*
 * Holds a cut's name, unit and lower and upper temperatures, all as plain strings, and compares
 * two cuts field by field. Nothing here parses the temperatures into numbers.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIACutDescriptionInformation
    {
        /// <summary>
        /// Only Name is set here, so Unit and both temperature strings stay null until they are
        /// assigned.
        /// </summary>
        public VALVARIACutDescriptionInformation(string name)
        {
            this.Name = name;
        }

        public VALVARIACutDescriptionInformation(string name, string unit, string lt, string ut)
        {
            this.Name = name;
            this.Unit = unit;
            this.LowerTemperatureInString = lt;
            this.UpperTemperatureInString = ut;
        }

        public string Name
        {
            get;
            set;
        }

        public string Unit
        {
            get;
            set;
        }

        public string LowerTemperatureInString
        {
            get;
            set;
        }

        public string UpperTemperatureInString
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true only when all four strings match by value, ordinally and case-sensitively.
        /// Two nulls count as equal, so a name-only cut matches another name-only cut with the same
        /// name. A null argument throws at the first comparison.
        /// </summary>
        public bool Equals(VALVARIACutDescriptionInformation cut)
        {
            if (cut.Name != this.Name)
            {
                return false;
            }

            if (cut.Unit != this.Unit)
            {
                return false;
            }

            if (cut.LowerTemperatureInString != this.LowerTemperatureInString)
            {
                return false;
            }

            if (cut.UpperTemperatureInString != this.UpperTemperatureInString)
            {
                return false;
            }

            return true;
        }
    }
}
