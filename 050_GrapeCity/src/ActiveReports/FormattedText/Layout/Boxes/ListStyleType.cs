namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the styles of list item markers.
    /// </summary>
    internal enum ListStyleType
    {
        /// <summary>
        /// No marker.
        /// </summary>
        None = 0,

        /// <summary>
        /// Circle marker.
        /// </summary>
        Circle = 1,

        /// <summary>
        /// Square marker.
        /// </summary>
        Square = 2,

        /// <summary>
        /// Disc marker.
        /// </summary>
        Disc = 3,

        /// <summary>
        /// Decimal numbers.
        /// </summary>
        Decimal = 4,

        /// <summary>
        /// Decimal numbers padded by initial zeros.
        /// </summary>
        DecimalLeadingZero = 5,

        /// <summary>
        /// Uppercase latin letters.
        /// </summary>
        UpperLatin = 6,

        /// <summary>
        /// Lowercase latin letters.
        /// </summary>
        LowerLatin = 7,

        /// <summary>
        /// Lowercase greek letters.
        /// </summary>
        LowerGreek = 8,

        /// <summary>
        /// Armenian numbering.
        /// </summary>
        Armenian = 9,

        /// <summary>
        /// Georgian numbering.
        /// </summary>
        Georgian = 10,

        /// <summary>
        /// Uppercase roman numerals.
        /// </summary>
        UpperRoman = 11,

        /// <summary>
        /// Lowercase roman numerals.
        /// </summary>
        LowerRoman = 12,
    }
}
