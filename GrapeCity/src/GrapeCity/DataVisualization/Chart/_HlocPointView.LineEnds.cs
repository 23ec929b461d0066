/*
 * Gets and sets the six end points that describe one bar: the two stem ends and the start and end
 * of the open and close ticks. Each setter stores clone() of a non-null argument, or null when
 * given null. Each getter returns the stored field itself, with no clone. The backing fields other
 * than the stem start are declared with the class's other fields.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    partial class _HlocPointView
    {
        /// <summary>
        /// _layoutContent sets this directly to the smallest mapped vertical pixel value of the
        /// bar; it stays null until such a layout runs.
        /// </summary>
        private IPoint __highLowStart;

        public IPoint _highLowStart()
        {
            return __highLowStart;
        }
        /// <summary>
        /// Passing null clears the point, so _draw skips the stem and _refresh leaves the point out
        /// of the bounds and hit areas.
        /// </summary>
        public void _setHighLowStart(IPoint value)
        {
            if (value == null)
            {
                __highLowStart = null;
                return;
            }
            __highLowStart = value.clone();
        }
        public IPoint _highLowEnd()
        {
            return __highLowEnd;
        }
        public void _setHighLowEnd(IPoint value)
        {
            if (value == null)
            {
                __highLowEnd = null;
                return;
            }
            __highLowEnd = value.clone();
        }
        public IPoint _openStart()
        {
            return __openStart;
        }
        public void _setOpenStart(IPoint value)
        {
            if (value == null)
            {
                __openStart = null;
                return;
            }
            __openStart = value.clone();
        }
        public IPoint _openEnd()
        {
            return __openEnd;
        }
        public void _setOpenEnd(IPoint value)
        {
            if (value == null)
            {
                __openEnd = null;
                return;
            }
            __openEnd = value.clone();
        }
        public IPoint _closeStart()
        {
            return __closeStart;
        }
        public void _setCloseStart(IPoint value)
        {
            if (value == null)
            {
                __closeStart = null;
                return;
            }
            __closeStart = value.clone();
        }
        public IPoint _closeEnd()
        {
            return __closeEnd;
        }
        public void _setCloseEnd(IPoint value)
        {
            if (value == null)
            {
                __closeEnd = null;
                return;
            }
            __closeEnd = value.clone();
        }
    }
}
