namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Specifies the unit or kind of a CSS primitive value.
    /// Written from its callers (the formatted-text layout and CSS value classes, which name these
    /// members); the numbers follow the DOM Level 2 Style constants, and Rems, which that list lacks,
    /// comes after them. No caller stores or compares the numbers.
    /// </summary>
    internal enum CssPrimitiveType
    {
        /// <summary>
        /// A plain number.
        /// </summary>
        Number = 1,

        /// <summary>
        /// A percentage.
        /// </summary>
        Percentage = 2,

        /// <summary>
        /// A length in ems (the font size of the element).
        /// </summary>
        Ems = 3,

        /// <summary>
        /// A length in exs (the x-height of the element's font).
        /// </summary>
        Exs = 4,

        /// <summary>
        /// A length in pixels.
        /// </summary>
        Px = 5,

        /// <summary>
        /// A length in centimeters.
        /// </summary>
        Cm = 6,

        /// <summary>
        /// A length in millimeters.
        /// </summary>
        Mm = 7,

        /// <summary>
        /// A length in inches.
        /// </summary>
        In = 8,

        /// <summary>
        /// A length in points.
        /// </summary>
        Pt = 9,

        /// <summary>
        /// A length in picas.
        /// </summary>
        Pc = 10,

        /// <summary>
        /// A string.
        /// </summary>
        String = 19,

        /// <summary>
        /// An identifier.
        /// </summary>
        Ident = 21,

        /// <summary>
        /// An RGB color.
        /// </summary>
        RgbColor = 25,

        /// <summary>
        /// A length in rems (the font size of the root element).
        /// </summary>
        Rems = 26,
    }
}
