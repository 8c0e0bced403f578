using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A bound grid column with a check state for its header (null when only some rows are
    /// checked); a change of IsChecked is announced through PropertyChanged.
    /// </summary>
    public class VALVARIADataColumnWithSetting : BindingDataColumn
    {
        private bool? _isChecked;

        public VALVARIADataColumnWithSetting(string bindingPath)
            : base(bindingPath)
        {
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
    }
}
