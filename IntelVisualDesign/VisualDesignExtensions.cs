namespace System.Helper.VisualDesign
{
    public static class VisualDesignExtensions
    {
        /// <summary>Layout sizes are equal when they differ by less than a thousandth of a pixel.</summary>
        public static bool IsEqualTo(this double value, double other)
        {
            return Math.Abs(value - other) < 0.001;
        }
    }
}
