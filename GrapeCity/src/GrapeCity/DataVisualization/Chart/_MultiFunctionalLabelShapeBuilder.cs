/*
 * Creates the label shape named by the option's shape setting and gives it the label text plus the
 * option's text and background styles.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalLabelShapeBuilder
    {
        public static ILabelShapePrototype _build(IDataLabelContent content, IMultiFunctionalDataLabelOption option)
        {
            // Balloons get no junction layouter here.
            if (option.shape == DataLabelShapeType.Balloon)
            {
                return new _BalloonLabel(content.text)
                {
                    textStyle = option.textStyle,
                    backgroundStyle = option.style,
                };
            }
            else if (option.shape == DataLabelShapeType.Bubble)
            {
                var obj = new _BubbleLabel(content.text);
                obj.textStyle = option.textStyle;
                obj.backgroundStyle = option.style;
                // The layouter receives this same object, so it measures this bubble and sets its
                // pointer side.
                obj.junctionLayouter = _MultiFunctionalJunctionLayouterBuilder._build(option, obj);
                return obj;
            }
            // Any shape setting other than Balloon or Bubble falls back to a plain label shape.
            var obj_ = new _LabelShape(content.text);
            obj_.junctionLayouter = _MultiFunctionalJunctionLayouterBuilder._build(option, obj_);
            obj_.textStyle = option.textStyle;
            obj_.backgroundStyle = option.style;
            return obj_;
        }
    }
}
