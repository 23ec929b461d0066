/*
 * Bundles the options that a text layout step reads: alignment, justification, wrapping, spacing,
 * direction, rotation, orientation, clipping and tab stops. The constructor's defaults give left-
 * and top-aligned, word-wrapped, multi-line horizontal text with EnableKinsoku on and no extra
 * spacing or rotation. Padding, TabStops, ClipStart and ClipHeight have no parameter and are set
 * through their properties afterward.
 */
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
    public struct TextLayoutParams
    {
        public TextAlignment HorizontalAlignment;
        public VerticalTextAlignment VerticalAlignment;
        public PaddingEx Padding { get; set; }
        public TextJustify TextJustify { get; set; }
        public WrapMode WrapMode { get; set; }
        public bool EnableKinsoku { get; set; }
        public float CharacterSpacing { get; set; }
        public float LineSpacing { get; set; }
        public bool IsRtl { get; set; }
        public bool MultiLine { get; set; }
        public float TextAngle { get; set; }
        public bool IsVertical { get; set; }
        public float ClipStart { get; set; }
        public float ClipHeight { get; set; }
        public TabStopsItem.TabStop[] TabStops { get; set; }

        /// <summary>
        /// default(TextLayoutParams) and array elements skip this constructor, so every member
        /// there is zero, false or null, for example EnableKinsoku false and MultiLine false rather
        /// than true.
        /// </summary>
        public TextLayoutParams(
            TextAlignment horizontalAlignment = TextAlignment.Left,
            VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top,
            TextJustify textJustify = TextJustify.Auto,
            WrapMode wrapMode = WrapMode.WordWrap,
            bool enableKinsoku = true,
            float characterSpacing = 0.0f,
            float lineSpacing = 0.0f,
            bool isRtl = false,
            float textAngle = 0.0f,
            bool isVertical = false,
            bool multiLine = true
            )
        {
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            TextJustify = textJustify;
            WrapMode = wrapMode;
            EnableKinsoku = enableKinsoku;
            CharacterSpacing = characterSpacing;
            LineSpacing = lineSpacing;
            IsRtl = isRtl;
            TextAngle = textAngle;
            IsVertical = isVertical;
            MultiLine = multiLine;
            // Whatever the arguments, Padding starts as PaddingEx.Empty, TabStops as null, and
            // there is no clipping.
            Padding = PaddingEx.Empty;
            TabStops = null;
            ClipStart = 0;
            ClipHeight = 0;
        }
    }
}
