namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Defines the custom image alignments that are not part of the RDL report.
    /// </summary>
    internal enum ImageAlignment
    {
        /// <summary>
        /// The image is aligned at the default location.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The image is aligned at the center.
        /// </summary>
        Center = 1,

        /// <summary>
        /// The image is aligned to the right.
        /// </summary>
        Right = 2,

        /// <summary>
        /// The image is aligned at the middle.
        /// </summary>
        Middle = 3,

        /// <summary>
        /// The image is aligned at the bottom.
        /// </summary>
        Bottom = 4
    }
}
