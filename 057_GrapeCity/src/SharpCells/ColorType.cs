namespace GrapeCity.SharpCells
{
    /// <summary>
    /// Represents the color type
    /// </summary>
    internal enum ColorType
    {
        /// <summary>
        /// Color models for chart and shape colors; Scheme refers to a theme color.
        /// </summary>
        Cms = 0,
        Cmyk = 1,
        Ink = 2,
        Mixed = 3,
        Rgb = 4,
        Scheme = 5,
    }
}
