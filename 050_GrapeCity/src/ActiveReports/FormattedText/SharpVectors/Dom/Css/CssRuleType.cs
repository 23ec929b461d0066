namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Determines the rule type.
    /// </summary>
    internal enum CssRuleType
    {
        /// <summary>
        /// Any rule type.
        /// </summary>
        UnknownRule = 0,

        /// <summary>
        /// Style rule.
        /// </summary>
        StyleRule = 1,

        /// <summary>
        /// Character set rule.
        /// </summary>
        CharsetRule = 2,

        /// <summary>
        /// Import rule.
        /// </summary>
        ImportRule = 3,

        /// <summary>
        /// Media rule.
        /// </summary>
        MediaRule = 4,

        /// <summary>
        /// Font face rule.
        /// </summary>
        FontFaceRule = 5,

        /// <summary>
        /// Page rule.
        /// </summary>
        PageRule = 6
    }
}
