using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One row of the tower loss-cut grid: a loss cut, its old and new loss fraction, and one
    /// selection per tower saying which tower recuts into this loss.
    /// </summary>
    public class VALVARIATowerLossCut : NotifiableObject
    {
        private double? _newFraction;
        private List<VALVARIATowerLossCutSelection> _selections = new List<VALVARIATowerLossCutSelection>();

        public string LossCode { get; set; }

        public string LossDescription { get; set; }

        public double? OldFraction { get; set; }

        public double? NewFraction
        {
            get { return _newFraction; }
            set
            {
                _newFraction = value;
                NotifyPropertyChanged("NewFraction");
            }
        }

        /// <summary>
        /// One entry per tower, in tower order; the grid binds "Selections[i]".
        /// </summary>
        public List<VALVARIATowerLossCutSelection> Selections
        {
            get { return _selections; }
        }

        /// <summary>
        /// Bound by the blank columns of the grid.
        /// </summary>
        public string EmptyString
        {
            get { return string.Empty; }
        }
    }
}
