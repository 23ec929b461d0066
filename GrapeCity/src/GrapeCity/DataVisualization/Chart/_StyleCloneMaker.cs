/*
 * Builds a new _Style that copies every IStyle property from another style, using one shared
 * instance that keeps no state.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _StyleCloneMaker : ICloneMaker<IStyle>
    {
        /// <summary>
        /// One shared instance is enough because the class has no fields, so any caller can reuse
        /// it.
        /// </summary>
        public readonly static _StyleCloneMaker _styleCloneMaker = new _StyleCloneMaker();

        /// <summary>
        /// A null argument throws NullReferenceException on the first property read.
        /// </summary>
        public IStyle _cloneOf(IStyle other)
        {
            // The copy is shallow: fill and stroke get the same IColor objects the source returns,
            // so changing one of those colors affects both styles.
            return new _Style()
            {
                fillOpacity = other.fillOpacity,
                fill = other.fill,
                strokeOpacity = other.strokeOpacity,
                stroke = other.stroke,
                strokeWidth = other.strokeWidth,
                strokeDasharray = other.strokeDasharray,
                scalingStroke = other.scalingStroke,
                fontFamily = other.fontFamily,
                fontSize = other.fontSize,
                fontWeight = other.fontWeight,
                fontStyle = other.fontStyle,
                textOpacity = other.textOpacity,
                textFill = other.textFill,
                textOverline = other.textOverline,
                textLineThrough = other.textLineThrough,
                textUnderline = other.textUnderline,
                textWritingMode = other.textWritingMode
            };
        }
    }

}
