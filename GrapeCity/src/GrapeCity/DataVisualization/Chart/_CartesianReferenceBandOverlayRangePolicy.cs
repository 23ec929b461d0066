/*
 * Reports the span a reference band covers on its axis. The band's start and end come from the
 * overlay view and are sorted into min and max. The option's axis decides whether they fill the X
 * or the Y fields of the result. Each bound is set only when it lies inside the optional window
 * passed for that axis, so a field can stay unset.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _CartesianReferenceBandOverlayRangePolicy : IOverlayRangePolicy
    {
        public _CartesianReferenceBandOverlayRangePolicy(IReferenceBandCartesianOverlayView overlayView)
        {
            _overlayView = overlayView;
        }
        private readonly IReferenceBandCartesianOverlayView _overlayView;
        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null)
        {
            var r = new _OverlayRange();
            var option = (this._overlayView)._referenceBandOverlayDefinition()._option;
            // Sorting makes the order of the bounds irrelevant: start 8 and end 3 give max 8 and
            // min 3.
            var max = Math.Max((this._overlayView)._start(), (this._overlayView)._end());
            var min = Math.Min((this._overlayView)._start(), (this._overlayView)._end());
            // Every axis value other than X fills the Y fields and is checked against the Y
            // window.
            if (option.axis == AxisType.X)
            {
                if (this.isValidValueRange(max, startX, endX))
                {
                    r.maxX = max;
                }
                if (this.isValidValueRange(min, startX, endX))
                {
                    r.minX = min;
                }
            }
            else
            {
                if (this.isValidValueRange(max, startY, endY))
                {
                    r.maxY = max;
                }
                if (this.isValidValueRange(min, startY, endY))
                {
                    r.minY = min;
                }
            }

            return r;
        }

        private bool isValidValueRange(double value, double? min, double? max)
        {
            // A null limit is open, and both limits are inclusive: with a window of 0 to 10, the
            // value 10 passes and 10.5 fails.
            if (min != null && value < min) return false;
            if (max != null && value > max) return false;
            return true;
        }
    }
}
