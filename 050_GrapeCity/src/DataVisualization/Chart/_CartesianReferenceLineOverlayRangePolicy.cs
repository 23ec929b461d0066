/*
 * Finds the lowest and highest values among a reference-line overlay's items along the axis the
 * overlay is bound to, counting only items inside the given window. The result fills only the
 * minimum and maximum fields of that axis. The fields of the other axis are left unset.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianReferenceLineOverlayRangePolicy : IOverlayRangePolicy
    {
        private readonly IReferenceLineCartesianOverlayView _overlayView;

        public _CartesianReferenceLineOverlayRangePolicy(IReferenceLineCartesianOverlayView overlayView)
        {
            _overlayView = overlayView;
        }

        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null)
        {
            _OverlayRange ret = new _OverlayRange();
            double? maxValue = null;
            double? minValue = null;
            List<ICartesianOverlayItemView> itemViews = _overlayView._itemViews();
            // This flag picks which pair of window bounds filters the values and which pair of
            // result fields is written.
            bool isXAxis = _overlayView._referenceLineOverlayDefinition()._option.axis == AxisType.X;
            foreach (var itemView in itemViews)
            {
                // A null value skips both range checks below and goes on to the min/max step.
                double? value = (itemView as IReferenceLineCartesianOverlayItemView)._value();
                if (isXAxis && value.HasValue && !this._isInRange(value.Value, startX, endX))
                {
                    continue;
                }
                if (!isXAxis && value.HasValue && !this._isInRange(value.Value, startY, endY))
                {
                    continue;
                }
                // The first accepted item sets both bounds. Later items widen them. For example,
                // with a window of 0 to 10 and values 3, 12 and 7, the 12 is skipped, leaving a
                // minimum of 3 and a maximum of 7.
                if (!maxValue.HasValue)
                {
                    maxValue = minValue = value;
                }
                else
                {
                    maxValue = Math.max(new double?[] { maxValue, value });
                    minValue = Math.min(new double?[] { minValue, value });
                }
            }
            if (isXAxis)
            {
                ret.maxX = maxValue;
                ret.minX = minValue;
            }
            else
            {
                ret.maxY = maxValue;
                ret.minY = minValue;
            }
            return ret;
        }

        /// <summary>
        /// A null bound makes its comparison false under C# lifted operators, so a missing min or
        /// max leaves that side open. With min null, a value of -5 passes.
        /// </summary>
        private bool _isInRange(double value, double? min, double? max)
        {
            if (value < min)
            {
                return false;
            }
            if (value > max)
            {
                return false;
            }
            return true;
        }
    }
}
