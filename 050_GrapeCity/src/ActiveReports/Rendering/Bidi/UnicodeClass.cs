namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Stores bidirectional classes of Unicode characters as defined by the Unicode algorithm. 
    /// </summary>
    public enum UnicodeClass : byte
    {
        /// <summary>
        /// Left-to-Right
        /// </summary>
        LeftToRight,
        /// <summary>
        /// Left-to-Right Embedding
        /// </summary>
        EmbedLtr,
        /// <summary>
        /// Left-to-Right Override
        /// </summary>
        OverrideLtr,
        /// <summary>
        /// Right-to-Left
        /// </summary>
        RightToLeft,
        /// <summary>
        /// Right-to-Left Arabic
        /// </summary>
        ArabicLetter,
        /// <summary>
        /// Right-to-Left Embedding
        /// </summary>
        EmbedRtl,
        /// <summary>
        /// Right-to-Left Override
        /// </summary>
        OverrideRtl,
        /// <summary>
        /// Pop directional format
        /// </summary>
        Pop,
        /// <summary>
        /// European Number
        /// </summary>
        EuropeanNumber,
        /// <summary>
        /// European Number Separator
        /// </summary>
        EuropeanSeparator,
        /// <summary>
        /// European Number Terminator
        /// </summary>
        EuropeanTerminator,
        /// <summary>
        /// Arabic Number
        /// </summary>
        ArabicNumber,
        /// <summary>
        /// Common Number Separator
        /// </summary>
        CommonSeparator,
        /// <summary>
        /// Non-spacing Mark
        /// </summary>
        NonSpacingMark,
        /// <summary>
        /// Boundary Neutral
        /// </summary>
        BoundaryNeutral,
        /// <summary>
        /// Paragraph Separator
        /// </summary>
        ParagraphSeparator,
        /// <summary>
        /// Segment Separator
        /// </summary>
        SegmentSeparator,
        /// <summary>
        /// Whitespace
        /// </summary>
        WhiteSpace,
        /// <summary>
        /// Other Neutrals
        /// </summary>
        OtherNeutral
    }
}
