namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Specifies the priority of the CSS property.
    /// </summary>
    internal enum PropertyPriority
    {
        /// <summary>
        /// A CSS none priority.
        /// </summary>
        None = 0,

        /// <summary>
        /// A CSS important priority.
        /// </summary>
        Important = 1,
    }
}
