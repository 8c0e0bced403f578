namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Reserved numbers shared with the assay engine. IBP, FBP, C5 and PC stand for named cut
    /// points instead of temperatures, FEMPTY marks a cut point that is not set and PimsEmptyValue
    /// marks a missing value in the planning model.
    /// </summary>
    public static class VALVARIAPreDefineValue
    {
        /// <summary>
        /// Tolerance for comparing numbers read back from the engine.
        /// </summary>
        public const double TOL = 1.0e-4;

        public const double TenTimesTOL = 10 * TOL;

        /// <summary>
        /// Initial boiling point: below any real temperature.
        /// </summary>
        public const double IBP = -9999.0;

        /// <summary>
        /// Final boiling point: above any real temperature.
        /// </summary>
        public const double FBP = 9999.0;

        /// <summary>
        /// The end of the C5 light ends.
        /// </summary>
        public const double C5 = -2000.0;

        /// <summary>
        /// The end of the pure components: a cut starting here starts at the highest pure
        /// component boiling point.
        /// </summary>
        public const double PC = -1000.0;

        /// <summary>
        /// A cut point that is not set.
        /// </summary>
        public const double FEMPTY = -32767.0;

        /// <summary>
        /// A value the planning model leaves empty.
        /// </summary>
        public const double PimsEmptyValue = 1.0e30;

        /// <summary>
        /// Width of a data column in the grids.
        /// </summary>
        public const double DataColumnWidth = 80;
    }
}
