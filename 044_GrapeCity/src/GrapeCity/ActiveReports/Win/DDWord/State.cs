namespace GrapeCity.ActiveReports.Win.DDWord
{
    /// <summary>
    /// State
    /// </summary>
    internal enum State
    {
        /// <summary>
        /// Initial
        /// </summary>
        Initial,
        /// <summary>
        /// Markup
        /// </summary>
        Markup,
        /// <summary>
        /// EndTag
        /// </summary>
        EndTag,
        /// <summary>
        /// Attr
        /// </summary>
        Attr,
        /// <summary>
        /// AttrValue
        /// </summary>
        AttrValue,
        /// <summary>
        /// Text
        /// </summary>
        Text,
        /// <summary>
        /// PartialTag
        /// </summary>
        PartialTag,
        /// <summary>
        /// AutoClose
        /// </summary>
        AutoClose,
        /// <summary>
        /// CData
        /// </summary>
        CData,
        /// <summary>
        /// PartialText
        /// </summary>
        PartialText,
        /// <summary>
        /// PseudoStartTag
        /// </summary>
        PseudoStartTag,
        /// <summary>
        /// Eof
        /// </summary>
        Eof,
    }
}
