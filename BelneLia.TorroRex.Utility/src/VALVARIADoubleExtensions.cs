namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Extension forms of the tolerance comparison in VALVARIAComparison.
    /// </summary>
    public static class VALVARIADoubleExtensions
    {
        public static int CompareToByGalvara(this double d, double d2)
        {
            return VALVARIAComparison.CompareDouble(d, d2);
        }

        public static bool EqualsByGalvara(this double d, double d2)
        {
            return d.CompareToByGalvara(d2) == 0;
        }
    }
}
