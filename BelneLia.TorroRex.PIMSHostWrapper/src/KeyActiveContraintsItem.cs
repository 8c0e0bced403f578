namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One key active constraint of the planning model on the results tab: its active bound and
    /// marginal value in the reference case and in the evaluation case. NaN marks a value the case
    /// does not have.
    /// </summary>
    public class KeyActiveContraintsItem
    {
        public KeyActiveContraintsItem(string name, string description, double refActiveBound, double refMarginal, double evaActiveBound, double evaMarginal)
        {
            Name = name;
            Description = description;
            RefActiveBound = refActiveBound;
            RefMarginal = refMarginal;
            EvaActiveBound = evaActiveBound;
            EvaMarginal = evaMarginal;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public double RefActiveBound { get; private set; }

        public double RefMarginal { get; private set; }

        public double EvaActiveBound { get; private set; }

        public double EvaMarginal { get; private set; }

        /// <summary>
        /// True when the reference case holds the constraint at its upper bound (positive
        /// marginal value), false at its lower bound (negative), null when it has no marginal.
        /// </summary>
        public bool? IsRefUpArrow
        {
            get { return GetArrow(RefMarginal); }
        }

        /// <summary>
        /// The same for the evaluation case.
        /// </summary>
        public bool? IsEvaUpArrow
        {
            get { return GetArrow(EvaMarginal); }
        }

        private static bool? GetArrow(double marginal)
        {
            if (double.IsNaN(marginal) || marginal == 0)
            {
                return null;
            }

            return marginal > 0;
        }
    }
}
