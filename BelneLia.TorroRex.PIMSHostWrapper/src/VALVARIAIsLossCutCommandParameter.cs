namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Windows;

    /// <summary>
    /// This class is a command parameter of the IsLossCommand
    /// </summary>
    public class VALVARIAIsLossCutCommandParameter
    {
        /// <summary>
        /// The cut code is fixed here; IsLossCut can be set later by whoever handles the command.
        /// </summary>
        public VALVARIAIsLossCutCommandParameter(string cutCode)
        {
            CutCode = cutCode;
        }

        /// <summary>
        /// A private parameterless constructor, so code outside this class has to supply a cut
        /// code.
        /// </summary>
        private VALVARIAIsLossCutCommandParameter()
        {

        }

        /// <summary>
        /// Gets the cut code
        /// </summary>
        public string CutCode
        {
            get;
            private set;
        }

        public bool IsLossCut
        {
            get;
            set;
        }
    }
}
