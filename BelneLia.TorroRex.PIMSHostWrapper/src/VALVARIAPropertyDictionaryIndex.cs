namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Explains the Property information index.
    /// </summary>
    public static class VALVARIAPropertyDictionaryIndex
    {
        /// <summary>
        /// Property Desription
        /// </summary>
        public static int Description = 0;

        /// <summary>
        /// Property Name
        /// </summary>
        public static int PropertyName = 1;

        /// <summary>
        /// Property Unit
        /// </summary>
        public static int PropertyUnit = 2;

        /// <summary>
        /// ParameterValue
        /// </summary>
        public static int ParameterValue = 3;

        /// <summary>
        /// Parameter Unit
        /// </summary>
        public static int ParameterUnit = 4;

        /// <summary>
        /// Digit
        /// </summary>
        public static int Digit = 5;

        /// <summary>
        /// Accuracy
        /// </summary>
        public static int Accuracy = 6;
    }
}
