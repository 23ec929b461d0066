/*
 * Lays out, draws and hit-tests one bar of an XY cartesian bar plot whose extent spans a
 * minimum-to-maximum value range on both axes. Layout maps the X and Y domain ranges to pixel
 * positions through the axis scale models and builds a rectangle, swapping its dimensions when the
 * axes are swapped. It then shifts the rectangle by offsets, stores it and adds the point to the
 * plot's visual views. Containment, the sampled outline, visibility and data labels all read that
 * stored rectangle. Stroke width is chosen from the selection and hover styles in a fixed
 * precedence.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BarXyCartesianPointView : _BaseBarCartesianPointView, IBarXyCartesianPointView
    {
        /// <summary>
        /// Obtained with an `as` cast, so it is null when the supplied layout object lacks this
        /// interface; it is only consulted for bars whose Y range has zero height.
        /// </summary>
        private readonly IBarRectangleDataPointViewLayout _barRectangleDataPointViewLayout;
        /// <summary>
        /// When set, overrides the group's X offset; it is a fraction of the bar width, not a pixel
        /// distance.
        /// </summary>
        private Nullable<double> _xOffset;
        /// <summary>
        /// When set, overrides the group's Y offset; unlike the X offset, the value is added as-is
        /// without scaling.
        /// </summary>
        private Nullable<double> _yOffset;

        public _BarXyCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder) :
            base(ownerView, data, index, pointStyleBuilder)
        {
            _barRectangleDataPointViewLayout = pointViewLayout as IBarRectangleDataPointViewLayout;
        }

        public Nullable<double> xOffset
        {
            get
            {
                return _xOffset;
            }

            set
            {
                _xOffset = value;
            }
        }

        public Nullable<double> yOffset
        {
            get
            {
                return _yOffset;
            }

            set
            {
                _yOffset = value;
            }
        }

        /// <summary>
        /// Returns false when no rectangle has been stored, so a point that was never laid out is
        /// never hit.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            IRectangle rectangle = this._rectangle();
            if (rectangle != null)
            {
                return rectangle.contains(point);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Base drawing runs first, then the bar itself is drawn by the point renderer of the
        /// owning bar plot view.
        /// </summary>
        public override void _draw(IRender render, IRenderContext context)
        {
            base._draw(render, context);

            ((_getPlotView() as IBarCartesianPlotView)._getBarPointViewRender())._render(this, render, context);
        }

        /// <summary>
        /// The first request for either coordinate list runs _buildPath, which fills both the X and
        /// Y lists from the current rectangle.
        /// </summary>
        public override List<double> _getXs()
        {
            if (_xs == null)
            {
                _buildPath();
            }
            return _xs;
        }

        public override List<double> _getYs()
        {
            if (_ys == null)
            {
                _buildPath();
            }
            return _ys;
        }

        /// <summary>
        /// Later assignments win. The base style width applies first. When anything in the plot
        /// area is selected, a selected point takes its selected style and then the API selection
        /// style, and an unselected point takes the unselected style. A hover stroke width from the
        /// plot config overrides all of these.
        /// </summary>
        public IStrokeWidthOption _getStrokeWidth(IRenderContext context)
        {
            IStrokeWidthOption dataStrokeWidth = _getStyleStrokeWidth();

            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected())
                {
                    IStrokeWidthOption lineWidthCandidate = _getSelectedStyleStrokeWidth();
                    if (lineWidthCandidate != null)
                    {
                        dataStrokeWidth = lineWidthCandidate;
                    }
                    IDataPointStyleOption selectionStyleCandidate = context.apiSelectedStyle;
                    if (selectionStyleCandidate != null && selectionStyleCandidate.strokeWidth != null)
                    {
                        dataStrokeWidth = selectionStyleCandidate.strokeWidth;
                    }
                }
                else
                {
                    IStrokeWidthOption selectionStrokeWidthCandidate = _getUnselectedStyleStrokeWidth();
                    if (selectionStrokeWidthCandidate != null)
                    {
                        dataStrokeWidth = selectionStrokeWidthCandidate;
                    }
                }
            }

            if (_isHover() && _getDefinition()._plotConfigOption.hoverStyle.strokeWidth != null)
            {
                dataStrokeWidth = _getDefinition()._plotConfigOption.hoverStyle.strokeWidth;
            }

            return dataStrokeWidth;
        }

        /// <summary>
        /// When the border-radius options yield a rounded rectangle path, the rounded outline is
        /// sampled. Otherwise the plain rectangle is sampled; both use 200 points.
        /// </summary>
        private void _buildPath()
        {
            IBorderRadiusOption borderRadiusOption = this._getDefinition()._dvConfigOption.bar.borderRadius;
            IPolyline polyline = null;
            if (_PathUtility._buildRectangleWithBorderRadius(_rectangle().left, _rectangle().top, _rectangle().width, _rectangle().height, borderRadiusOption) != null)
            {
                polyline = _BorderRadiusExtension._createPtsFromBorderRadiusRect(_rectangle().left, _rectangle().top, _rectangle().width, _rectangle().height, borderRadiusOption, 200);
            }
            else
            {
                polyline = _Util.createPtsFromRect(_rectangle(), 200);
            }
            _setXs(polyline.InterpolatedXs);
            _setYs(polyline.InterpolatedYs);
        }
      
        /// <summary>
        /// Runs after the base layout. A bar with any endpoint the axes cannot map is hidden, and
        /// its rectangle stays unchanged.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            _BarXyCartesianPointView barRectPointView = this;
            IDataDomain valuesX = barRectPointView._getXDomainValues(null);
            IDataDomain valuesY = barRectPointView._getYDomainValues();

            // get view
            ICartesianGroupView seriesGroupView = barRectPointView._getCartesianGroupView();


            IAxisView axisViewX = seriesGroupView._xAxisView();
            IAxisView axisViewY = seriesGroupView._yAxisView();

            // transform value to position
            Nullable<double> xPos1 = axisViewX._scaleModel._value(valuesX._min);
            Nullable<double> xPos2 = axisViewX._scaleModel._value(valuesX._max);
            Nullable<double> yPos1 = axisViewY._scaleModel._value(valuesY._min);
            Nullable<double> yPos2 = axisViewY._scaleModel._value(valuesY._max);

            // A null or NaN position from any scale model means the bar cannot be placed, so it is
            // marked invisible and the method returns early.
            if (xPos1 == null || xPos2 == null || yPos1 == null || yPos2 == null || isNaN(xPos1) || isNaN(xPos2) || isNaN(yPos1) || isNaN(yPos2))
            {
                _visible = false;
                return;
            }

            // Records the X midpoint of the domain range; for example, min 2 and max 4 give 2 + (4
            // - 2) / 2 = 3.
            if (valuesX._min != null && valuesX._max != null)
            {
                double minX = _NativeExtension._toNonNullNumber(valuesX._min, 0);
                double maxX = _NativeExtension._toNonNullNumber(valuesX._max, 0);
                _setXPos(minX + (maxX - minX) / 2);
            }

            // Taking min and max keeps the width and height non-negative whichever direction each
            // axis scale runs.
            double left = TypeScript.Math.min(new Nullable<double>[] { xPos1, xPos2 });
            double right = TypeScript.Math.max(new Nullable<double>[] { xPos1, xPos2 });
            double top = TypeScript.Math.min(new Nullable<double>[] { yPos1, yPos2 });
            double bottom = TypeScript.Math.max(new Nullable<double>[] { yPos1, yPos2 });

            double width = right - left;
            // Width is clamped to at least one pixel so very narrow ranges still show; height is
            // not clamped here.
            if (width < 1)
            {
                width = 1;
            }
            double height = bottom - top;

            IRectangle output;
            // With swapped axes, the Y-axis positions become the horizontal extent and the X-axis
            // positions the vertical one.
            if (_swapAxes())
            {
                output = new Rect(top, left, height, width);
            }
            else
            {
                output = new Rect(left, top, width, height);
            }

            // A zero-length Y range would give a flat bar, so the point layout gives it a visible
            // size in the current axis orientation.
            if (valuesY._max == valuesY._min && valuesY._min != null && height < 1)
            {
                output = this._barRectangleDataPointViewLayout.layout(output, _swapAxes());
            }

            // The X offset is scaled by the bar width, so an offset of 0.5 with width 20 shifts
            // the bar by 10. With swapped axes the two shifts trade screen directions.
            double deltaX = _getLeftOffset(seriesGroupView, width);
            double deltaY = _getTopOffset(seriesGroupView);
            double offsetX = _swapAxes() ? deltaY : deltaX;
            double offsetY = _swapAxes() ? deltaX : deltaY;
            output.offset(offsetX, offsetY);
            _updateRectangle(output);
            // Registration in the plot's visual views happens only after a successful layout.
            seriesGroupView._getCartesianPlotView()._visualViews.push(new IView[] { this });
            _visible = true;
        }

        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[]
            {
                new _BarPointViewRectangleAttachmentAgent(this),
            });
        }

        /// <summary>
        /// Returns null when the point has no data label content, so no label view is created.
        /// </summary>
        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            IDataLabelContent dataLabel = _dataLabel();
            if (dataLabel != null)
            {
                return new _CartesianBarDataLabelView(this, dataLabel, option);
            }
            return null;
        }

        /// <summary>
        /// A point whose value lies outside the axis range is hidden only when its rectangle does
        /// not intersect the plot area; otherwise the base rules decide.
        /// </summary>
        public override bool _isVisible()
        {
            if (this.valueIsOutOfAxesRange)
            {
                IRectangle rectangle = _rectangle();
                IRectangle _plotAreaRect = _getCartesianPlotView()._rectangle();
                if (!rectangle.intersectsWith(_plotAreaRect))
                {
                    return false;
                }
            }
            return base._isVisible();
        }

        private double _getLeftOffset(ICartesianGroupView groupView, double width)
        {
            // The point's own offset takes precedence over the group's; a missing or NaN offset
            // becomes 0, so no shift is applied.
            Nullable<double> offset = xOffset.HasValue ? xOffset : groupView._getXOffset();
            if (!offset.HasValue || isNaN(offset))
            {
                offset = 0;
            }
            return offset.Value * width;
        }

        private double _getTopOffset(ICartesianGroupView groupView)
        {
            Nullable<double> offset = yOffset.HasValue ? yOffset : groupView._getYOffset();
            if (!offset.HasValue || isNaN(offset))
            {
                offset = 0;
            }
            return offset.Value;
        }

        /// <summary>
        /// The background shape is built once on first request and cached afterwards.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                ___backgroundShape = _buildCartesianBackgroundShape();
            }
            return ___backgroundShape;
        }

    }
}
