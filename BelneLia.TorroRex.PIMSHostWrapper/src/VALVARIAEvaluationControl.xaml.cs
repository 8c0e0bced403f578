using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The spot crude evaluation screen's content: the find crude, setup and results tabs over an
    /// VALVARIAEvaluationViewModel (the DataContext).
    /// </summary>
    public partial class VALVARIAEvaluationControl : UserControl
    {
        public VALVARIAEvaluationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the find crude grid when the screen closes.
        /// </summary>
        public void Closing()
        {
            FindCrudeControl.Closing();
        }
    }
}
