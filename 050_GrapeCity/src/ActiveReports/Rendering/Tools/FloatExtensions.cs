namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Provides extensions of the <see cref="float"/> structure.
    /// </summary>
    public static class FloatExtensions
    {
        /// <summary>
        /// Converts a float value from points to twips.
        /// </summary>
        /// <param name="val">The point value.</param>
        /// <returns>The twips value.</returns>
        public static float FromPointsToTwips(this float val) => val * 20;

        /// <summary>
        /// Converts a float value from pixels to twips.
        /// </summary>
        /// <param name="val">The pixel value.</param>
        /// <returns>The twips value.</returns>
        public static float FromPixelToTwips(this float val) => val * 15;
    }
}
