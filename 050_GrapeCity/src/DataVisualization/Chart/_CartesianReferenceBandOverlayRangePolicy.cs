/*
 * Works out the part of the value range that a reference band covers for the overlay view it is
 * given. The band's start and end are read from the view and ordered, so the maximum and minimum
 * are correct even when end is below start. They are reported as Y bounds by default, or as X
 * bounds when the band's axis is X. Each bound is set only if it lies inside the optional window
 * the caller passes.
 */
using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianReferenceBandOverlayRangePolicy: IOverlayRangePolicy
    {
        public IOverlayRange getOverlayRange(double? startX=null, double? endX=null, double? startY=null, double? endY=null)
        {
            var range = new _OverlayRange();

            var referenceBand = _overlayView._referenceBandOverlayDefinition()._option;

            // For example, start 40 and end 10 give max 40 and min 10.
            var startEndMax = TypeScript.Math.max(_overlayView._start(), _overlayView._end());
            var startEndMin = TypeScript.Math.min(_overlayView._start(), _overlayView._end());

            // Any axis other than X falls to the default case and is treated as Y.
            switch (referenceBand.axis)
            {
                default:
                    // With window startY 0 and endY 30 and a band from 10 to 40, only minY is set
                    // to 10, and maxY stays unset.
                    if (this._checkValue(startEndMax, startY, endY))
                    {
                        range.maxY = startEndMax;
                    }

                    if (this._checkValue(startEndMin, startY, endY))
                    {
                        range.minY = startEndMin;
                    }

                    break;
                case ReferenceBandAxis.X:
                    if (this._checkValue(startEndMax, startX, endX))
                    {
                        range.maxX = startEndMax;
                    }

                    if (this._checkValue(startEndMin, startX, endX))
                    {
                        range.minX = startEndMin;
                    }

                    break;
            }

            return range;
        }

        public _CartesianReferenceBandOverlayRangePolicy(IReferenceBandCartesianOverlayView overlayView)
        {
            _overlayView = overlayView;
        }

        /// <summary>
        /// A null limit leaves that side open, and the bounds are inclusive, so a value equal to
        /// min or max passes.
        /// </summary>
        private Boolean _checkValue(double value, double? min, double? max)
        {
            if (min != null && value < min)
            {
                return false;
            }

            if(max != null && value > max)
            {
                return false;
            }

            return true;
        }

        private readonly IReferenceBandCartesianOverlayView _overlayView;
    }
}
