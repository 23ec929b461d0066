/*
 * Decides whether two style objects describe the same appearance by checking them property by
 * property and stopping at the first difference. Font, opacity, stroke, text-decoration and
 * writing-mode properties are compared directly, while fill and stroke colors go through the color
 * comparer's shared instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _StyleEqualityComparer: IEqualityComparer<IStyle>
    {
        /// <summary>
        /// The class declares no instance fields, so this single shared instance can serve every
        /// caller.
        /// </summary>
        public static readonly _StyleEqualityComparer _styleEqualityComparer = new _StyleEqualityComparer();
        public bool _equalsWith(IStyle a, IStyle b)
        {
            // Same reference, including both being null, counts as equal without reading any
            // property.
            if (a == b)
                return true;
            // Only one side can be null here, so a null style never equals a non-null one.
            if (a == null)
                return false;
            if (b == null)
                return false;
            if (a.fontFamily != b.fontFamily)
                return false;
            if (a.fontSize != b.fontSize)
                return false;
            if (a.fontStyle != b.fontStyle)
                return false;
            if (a.fontWeight != b.fontWeight)
                return false;
            // Fill and stroke use the color comparer instead of a direct inequality check.
            if (!_ColorEqualityComparer._colorEqualityComparer._equalsWith(a.fill, b.fill))
                return false;
            if (a.fillOpacity != b.fillOpacity)
                return false;
            if (!_ColorEqualityComparer._colorEqualityComparer._equalsWith(a.stroke, b.stroke))
                return false;
            if (a.strokeOpacity != b.strokeOpacity)
                return false;
            if (a.strokeWidth != b.strokeWidth)
                return false;
            if (a.strokeDasharray != b.strokeDasharray)
                return false;
            if (a.scalingStroke != b.scalingStroke)
                return false;
            if (a.textFill != b.textFill)
                return false;
            if (a.textOpacity != b.textOpacity)
                return false;
            if (a.textUnderline != b.textUnderline)
                return false;
            if (a.textOverline != b.textOverline)
                return false;
            if (a.textLineThrough != b.textLineThrough)
                return false;
            if (a.textWritingMode != b.textWritingMode)
                return false;

            // Reached only when every compared property matched.
            return true;
        }
    }
}
