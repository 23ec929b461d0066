/*
 * Computes extra pixel padding at each end of the x and y axes so that the symbols of points near
 * the edges fit inside the plot when it uses Cartesian axes and Fit clipping. It first neutralizes
 * the x domain padding and both axes' reversed flags, flipping the ranges when axes are swapped.
 * It then walks every point to find the symbol that reaches furthest past each range end, and
 * solves for the padding that pulls those symbols back inside. Finally it raises the scales' range
 * padding to the result.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, ICartesianPlotModel, IPlotModel where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView {
        /// <summary>
        /// Takes no arguments and returns nothing; its whole lasting effect is on the x and y scale
        /// models. It reads each scale's current range and value range, so the padding it derives
        /// is only as current as those values.
        /// </summary>
        protected virtual void _analysisFitRangePadding() {
            // For non-Cartesian axis modes, and for any clipping mode other than Fit, the method
            // returns before touching any scale setting.
            if (this._getAxisMode() != GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                return;
            }
            if (this._getClippingMode() != GrapeCity.DataVisualization.Options.ClippingMode.Fit) {
                return;
            }
            var xAxis = this._xAxisView();
            var yAxis = this._yAxisView();
            // The original x domain padding and both reversed flags are saved here so they can be
            // written back at the end.
            var orgDomainPadding = xAxis._scaleModel._getDomainPadding();
            var orgXReversed = xAxis._scaleModel._getReversed();
            var orgYReversed = yAxis._scaleModel._getReversed();
            // Positions measured in the loop are taken with no x domain padding and with both
            // scales unreversed, so distances are to range[0] and range[1] in their stored order.
            xAxis._scaleModel._setDomainPadding(new List<double> { 0d, 0d });
            xAxis._scaleModel._setReversed(false);
            yAxis._scaleModel._setReversed(false);
            var xRange = xAxis._scaleModel._getRange();
            var yRange = yAxis._scaleModel._getRange();
            // These copies are taken before the possible in-place reverse below. The last two
            // statements restore the ranges from them.
            var orgXRange = TypeScript.ArrayExtension.slice<double>(xRange);
            var orgYRange = TypeScript.ArrayExtension.slice<double>(yRange);
            // With swapped axes both range arrays are flipped in place and written back. Start and
            // end in the distance checks below then refer to the flipped order.
            if (this._swapAxes()) {
                TypeScript.ArrayExtension.reverse<double>(xRange);
                TypeScript.ArrayExtension.reverse<double>(yRange);
                xAxis._scaleModel._setRange(xRange);
                yAxis._scaleModel._setRange(yRange);
            }
            var xValueRange = xAxis._scaleModel._scale._valueRange();
            var yValueRange = yAxis._scaleModel._scale._valueRange();
            // A missing min or max counts as 0. The spans are in data units and turn a value
            // offset into a fraction of the pixel span.
            var xMax = xValueRange._max ?? 0d;
            var xMin = xValueRange._min ?? 0d;
            var yMax = yValueRange._max ?? 0d;
            var yMin = yValueRange._min ?? 0d;
            var xSpan = xMax - xMin;
            var ySpan = yMax - yMin;
            var xPaddingStart = 0d;
            var xPaddingEnd = 0d;
            var yPaddingStart = 0d;
            var yPaddingEnd = 0d;
            // NaN marks that no overflowing point has been found. These stay NaN unless the
            // matching overflow below becomes positive, and they are read only when that overflow
            // is nonzero.
            var xStartValueOffset = double.NaN;
            var xEndValueOffset = double.NaN;
            var yStartValueOffset = double.NaN;
            var yEndValueOffset = double.NaN;
            var xStartSymbolRadius = double.NaN;
            var xEndSymbolRadius = double.NaN;
            var yStartSymbolRadius = double.NaN;
            var yEndSymbolRadius = double.NaN;
            // Each overflow holds the largest amount, in pixels, by which any symbol reaches past
            // that range end. Starting at 0 means only symbols that actually cross the end are
            // recorded.
            var xStartOverflow = 0d;
            var xEndOverflow = 0d;
            var yStartOverflow = 0d;
            var yEndOverflow = 0d;
            foreach (var groupView in this._groupViews) {
                foreach (var seriesView in groupView._getCartesianSeriesViews()) {
                    foreach (var pointView in seriesView._getCartesianPointViews()) {
                        // Points flagged as outside the axes range never drive padding.
                        if (pointView.valueIsOutOfAxesRange) {
                            continue;
                        }
                        var size = pointView.size;
                        var symbolSize = pointView._getStyleSymbolSize();
                        // The style symbol size is scaled by the point's own size when it has one.
                        // For example, symbol size 10 and size 2 give a diameter of 20 and a
                        // radius of 10.
                        var symbolDiameter = size.HasValue ? symbolSize * size.Value : symbolSize;
                        var symbolRadius = symbolDiameter * 0.5;
                        // A zero-length x range is skipped, since no pixel distance along it can
                        // be measured.
                        if (TypeScript.ArrayExtension.@get<double>(xRange, 0) != TypeScript.ArrayExtension.@get<double>(xRange, 1)) {
                            var xValue = groupView._getXScaleValue(pointView) ?? 0d;
                            var xPosition = xAxis._scaleModel._value(xValue) ?? 0d;
                            var xStartDistance = xPosition - TypeScript.ArrayExtension.@get<double>(xRange, 0);
                            var xEndDistance = TypeScript.ArrayExtension.@get<double>(xRange, 1) - xPosition;
                            // Overflow is the radius minus the distance to the end; a radius of 10
                            // at 4 pixels from range[0] overflows by 6. Only the largest overflow
                            // per end is kept, together with that point's value offset from the
                            // minimum and its radius.
                            if (symbolRadius - xStartDistance > xStartOverflow) {
                                xStartValueOffset = xValue - xMin;
                                xStartSymbolRadius = symbolRadius;
                                xStartOverflow = symbolRadius - xStartDistance;
                            }
                            if (symbolRadius - xEndDistance > xEndOverflow) {
                                // The end offset is measured back from xMax, so it is 0 for a
                                // point at the maximum.
                                xEndValueOffset = xMax - xValue;
                                xEndSymbolRadius = symbolRadius;
                                xEndOverflow = symbolRadius - xEndDistance;
                            }
                        }
                        if (TypeScript.ArrayExtension.@get<double>(yRange, 0) != TypeScript.ArrayExtension.@get<double>(yRange, 1)) {
                            // When a point has both a display value and a previous value, the
                            // larger one is used. When only the previous value is present, it is
                            // used as is.
                            var displayValue = pointView._getDisplayValue();
                            double? yValue = null;
                            if (displayValue.previous.HasValue) {
                                yValue = displayValue.previous.Value;
                            }
                            if (displayValue.value.HasValue) {
                                yValue = TypeScript.Math.max(new double?[] { displayValue.value.Value, yValue });
                            }
                            var yPosition = yAxis._scaleModel._value(yValue) ?? 0d;
                            var yValueOrZero = yValue ?? 0d;
                            // The y distances take the opposite sign to x: a point is inside when
                            // its position is below range[0] and above range[1].
                            var yStartDistance = TypeScript.ArrayExtension.@get<double>(yRange, 0) - yPosition;
                            var yEndDistance = yPosition - TypeScript.ArrayExtension.@get<double>(yRange, 1);
                            if (symbolRadius - yStartDistance > yStartOverflow) {
                                yStartValueOffset = yValueOrZero - yMin;
                                yStartSymbolRadius = symbolRadius;
                                yStartOverflow = symbolRadius - yStartDistance;
                            }
                            if (symbolRadius - yEndDistance > yEndOverflow) {
                                yEndValueOffset = yMax - yValueOrZero;
                                yEndSymbolRadius = symbolRadius;
                                yEndOverflow = symbolRadius - yEndDistance;
                            }
                        }
                    }
                }
            }
            // When both ends overflow, the paddings depend on each other, because padding one end
            // shrinks the pixel space and moves the other symbol. They are therefore solved
            // together.
            if (xStartOverflow != 0d && xEndOverflow != 0d) {
                var xPixelSpan = TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(xRange, 1) - TypeScript.ArrayExtension.@get<double>(xRange, 0));
                if (xStartValueOffset + xEndValueOffset != xSpan) {
                    // This solves two equations, with P the pixel span, S the value span and a, b
                    // the start and end offsets. The start symbol's distance ps + (P − ps −
                    // pe)·a/S must equal its radius, and the end symbol's distance pe + (P − ps −
                    // pe)·b/S must equal its. The denominator equals S·(S − a − b). For example, P
                    // = 400, S = 100, a = b = 5 and both radii 30 give about 11.11 at each end,
                    // since 11.11 + 377.78·0.05 = 30.
                    var xDenominator = (xSpan - xStartValueOffset) * (xSpan - xEndValueOffset) - xStartValueOffset * xEndValueOffset;
                    var startPadding = (xSpan * xStartSymbolRadius * (xSpan - xEndValueOffset) - (xPixelSpan * (xSpan - xEndValueOffset) - xSpan * xEndSymbolRadius + xPixelSpan * xEndValueOffset) * xStartValueOffset) / xDenominator;
                    // A negative result means the symbol already fits at that end, so padding only
                    // ever grows from 0.
                    if (startPadding > xPaddingStart) {
                        xPaddingStart = startPadding;
                    }
                    var endPadding = (xSpan * xEndSymbolRadius * (xSpan - xStartValueOffset) - (xPixelSpan * (xSpan - xStartValueOffset) - xSpan * xStartSymbolRadius + xPixelSpan * xStartValueOffset) * xEndValueOffset) / xDenominator;
                    if (endPadding > xPaddingEnd) {
                        xPaddingEnd = endPadding;
                    }
                } else {
                    // Offsets that sum to the span mean both records come from the same value, so
                    // each padding is simply that symbol's radius.
                    xPaddingStart = xStartSymbolRadius;
                    xPaddingEnd = xEndSymbolRadius;
                }
            } else if (xStartOverflow != 0d) {
                // With only one end overflowing, padding is the radius minus the symbol's current
                // pixel distance from that end, P·a/S. For example, radius 30, P = 400, S = 100
                // and a = 5 give 30 − 20 = 10.
                var startPadding = xStartSymbolRadius - TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(xRange, 1) - TypeScript.ArrayExtension.@get<double>(xRange, 0)) * xStartValueOffset / xSpan;
                if (startPadding > xPaddingStart) {
                    xPaddingStart = startPadding;
                }
            } else if (xEndOverflow != 0d) {
                var endPadding = xEndSymbolRadius - TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(xRange, 1) - TypeScript.ArrayExtension.@get<double>(xRange, 0)) * xEndValueOffset / xSpan;
                if (endPadding > xPaddingEnd) {
                    xPaddingEnd = endPadding;
                }
            }
            if (yStartOverflow != 0d && yEndOverflow != 0d) {
                // The y block mirrors the x block, with the pixel span taken from range[0] −
                // range[1].
                var yPixelSpan = TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(yRange, 0) - TypeScript.ArrayExtension.@get<double>(yRange, 1));
                if (yStartValueOffset + yEndValueOffset != ySpan) {
                    var yDenominator = (ySpan - yStartValueOffset) * (ySpan - yEndValueOffset) - yStartValueOffset * yEndValueOffset;
                    var startPadding = (ySpan * yStartSymbolRadius * (ySpan - yEndValueOffset) - (yPixelSpan * (ySpan - yEndValueOffset) - ySpan * yEndSymbolRadius + yPixelSpan * yEndValueOffset) * yStartValueOffset) / yDenominator;
                    if (startPadding > yPaddingStart) {
                        yPaddingStart = startPadding;
                    }
                    var endPadding = (ySpan * yEndSymbolRadius * (ySpan - yStartValueOffset) - (yPixelSpan * (ySpan - yStartValueOffset) - ySpan * yStartSymbolRadius + yPixelSpan * yStartValueOffset) * yEndValueOffset) / yDenominator;
                    if (endPadding > yPaddingEnd) {
                        yPaddingEnd = endPadding;
                    }
                } else {
                    yPaddingStart = yStartSymbolRadius;
                    yPaddingEnd = yEndSymbolRadius;
                }
            } else if (yStartOverflow != 0d) {
                var startPadding = yStartSymbolRadius - TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(yRange, 0) - TypeScript.ArrayExtension.@get<double>(yRange, 1)) * yStartValueOffset / ySpan;
                if (startPadding > yPaddingStart) {
                    yPaddingStart = startPadding;
                }
            } else if (yEndOverflow != 0d) {
                var endPadding = yEndSymbolRadius - TypeScript.Math.abs(TypeScript.ArrayExtension.@get<double>(yRange, 0) - TypeScript.ArrayExtension.@get<double>(yRange, 1)) * yEndValueOffset / ySpan;
                if (endPadding > yPaddingEnd) {
                    yPaddingEnd = endPadding;
                }
            }
            // Computed paddings are merged into the scale's existing range padding, raising an end
            // only when the new value is larger. When the scale has no range padding, null is
            // written back and the computed values are dropped.
            var xRangePadding = xAxis._scaleModel._getRangePadding();
            if (xRangePadding != null) {
                if (xPaddingStart > TypeScript.ArrayExtension.@get<double>(xRangePadding, 0)) {
                    TypeScript.ArrayExtension.@set<double>(xRangePadding, 0, xPaddingStart);
                }
                if (xPaddingEnd > TypeScript.ArrayExtension.@get<double>(xRangePadding, 1)) {
                    TypeScript.ArrayExtension.@set<double>(xRangePadding, 1, xPaddingEnd);
                }
            }
            xAxis._scaleModel._setRangePadding(xRangePadding);
            var yRangePadding = yAxis._scaleModel._getRangePadding();
            if (yRangePadding != null) {
                if (yPaddingStart > TypeScript.ArrayExtension.@get<double>(yRangePadding, 0)) {
                    TypeScript.ArrayExtension.@set<double>(yRangePadding, 0, yPaddingStart);
                }
                if (yPaddingEnd > TypeScript.ArrayExtension.@get<double>(yRangePadding, 1)) {
                    TypeScript.ArrayExtension.@set<double>(yRangePadding, 1, yPaddingEnd);
                }
            }
            yAxis._scaleModel._setRangePadding(yRangePadding);
            // The saved domain padding, reversed flags and unswapped ranges are restored. Of the
            // settings changed here, only range padding keeps its new value.
            xAxis._scaleModel._setDomainPadding(orgDomainPadding);
            xAxis._scaleModel._setReversed(orgXReversed);
            yAxis._scaleModel._setReversed(orgYReversed);
            xAxis._scaleModel._setRange(orgXRange);
            yAxis._scaleModel._setRange(orgYRange);
        }
    }
}
