namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Specifies the CSS value type.
    /// </summary>
    internal enum CssValueType
    {
        /// <summary>
        /// A CSS inherit-value.
        /// </summary>
        Inherit = 0,

        /// <summary>
        /// A CSS primitive-value.
        /// </summary>
        PrimitiveValue = 1,

        /// <summary>
        /// A CSS value-list.
        /// </summary>
        ValueList = 2,

        /// <summary>
        /// A CSS custom Value (a collection of value-parts).
        /// </summary>
        Custom = 3,

        /// <summary>
        /// A property's initial value (HtmlCssPropertyResolver lets HTML attributes stand in for it).
        /// </summary>
        Default = 4,
    }
}
