/*
 * Holds one yes-or-no choice linking a tower to a loss cut; the cut name is fixed at construction
 * while the tower name is set afterwards.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Whether the products of one tower are recut into one loss cut.
    /// </summary>
    public class VALVARIATowerLossCutSelection : NotifiableObject
    {
        private bool _isSelected;

        public VALVARIATowerLossCutSelection(string cutName)
        {
            CutName = cutName;
        }

        public string CutName { get; private set; }

        public string TowerName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Equal assignments are skipped, so a change notice is raised only when the choice
                // actually flips.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
    }
}
