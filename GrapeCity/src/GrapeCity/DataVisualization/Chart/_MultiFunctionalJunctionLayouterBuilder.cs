/*
 * Picks a junction layouter by the shape's runtime type: plain label shapes and bubbles each get
 * their own layouter, and any other shape gets null. The _LabelShape test runs first, so a shape
 * matching both gets the plain layouter.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalJunctionLayouterBuilder
    {
        public static IJunctionLayouter _build(IMultiFunctionalDataLabelOption option, IShapePrototype shape)
        {
            if (shape is _LabelShape)
            {
                return new _MultiFunctionalJunctionLayouter(option, shape as _LabelShape);
            }
            else if(shape is _BubbleLabel)
            {
                return new _MultiFunctionalBubbleJunctionLayouter(option, shape as _BubbleLabel);
            }
            return null;
        }
    }
}
