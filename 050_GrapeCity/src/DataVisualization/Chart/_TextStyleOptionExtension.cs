/*
 * Overlays the text style properties that src actually sets onto des through des's setter methods,
 * leaving des's other properties as they were. Nullable value properties are copied only when they
 * hold a value, and reference properties only when non-null. Nothing happens if either argument is
 * null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the _TextStyleOptionExtension.
    /// </summary>
    public class _TextStyleOptionExtension
    {
        /// <summary>
        /// Performs _mergeToInternalTextStyleOption operation.
        /// </summary>
        public static void _mergeToInternalTextStyleOption(IInternalTextStyleOption des, ITextStyleOption src)
        {
            double? opacity = default(double?);
            FontStyle? fontStyle = default(FontStyle?);
            bool? decorationFlag = default(bool?);
            TextOverflow? overflow = default(TextOverflow?);
            TextWritingMode? writingMode = default(TextWritingMode?);
            HAlign? alignment = default(HAlign?);
            if (des == null)
            {
                return;
            }
            if (src == null)
            {
                return;
            }
            opacity = src.opacity;
            if (opacity.HasValue)
            {
                des._setOpacity(src.opacity);
            }
            if (src.color != null)
            {
                des._setColor(src.color);
            }
            if (src.fontFamily != null)
            {
                des._setFontFamily(src.fontFamily);
            }
            if (src.fontSize != null)
            {
                des._setFontSize(src.fontSize);
            }
            if (src.fontWeight != null)
            {
                des._setFontWeight(src.fontWeight);
            }
            fontStyle = src.fontStyle;
            if (fontStyle.HasValue)
            {
                des._setFontStyle(src.fontStyle);
            }
            // A textDecoration object is copied only if at least one of lineThrough, overline or
            // underline has a value, and false counts as a value. A decoration with all three
            // unset is ignored, and des keeps its current one.
            if (src.textDecoration != null)
            {
                decorationFlag = src.textDecoration.lineThrough;
                if (!decorationFlag.HasValue)
                {
                    decorationFlag = src.textDecoration.overline;
                }
                if (!decorationFlag.HasValue)
                {
                    decorationFlag = src.textDecoration.underline;
                }
                if (decorationFlag.HasValue)
                {
                    // des receives the result of _cloneOf rather than src's own decoration object.
                    des._setTextDecoration(_TextDecorationOptionCloneMarker._textDecorationOptionCloneMarker._cloneOf(src.textDecoration));
                }
            }
            // overflow, writingMode and alignment follow the same rule: an unset value keeps
            // whatever des already had.
            overflow = src.overflow;
            if (overflow.HasValue)
            {
                des._setOverflow(src.overflow);
            }
            writingMode = src.writingMode;
            if (writingMode.HasValue)
            {
                des._setWritingMode(src.writingMode);
            }
            alignment = src.alignment;
            if (alignment.HasValue)
            {
                des._setAlignment(src.alignment);
            }
        }
    }
}
