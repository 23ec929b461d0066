/*
 * Lays out the group grid lines of a line axis for one dimension group level. The level's data
 * domain is widened by half a unit on each side and clamped to the scale's nice range. A line is
 * placed at each end unless a line already sits at that position. The line length is the tick
 * measurement plus the tallest remaining label row, capped to fit the axis rectangle.
 * _createGroupGridLineView maps each position through the scale model, and _getGroupGridLine
 * builds the rotated line from the tick mark style, the orientation and the side the labels are
 * on.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;

    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        private void _layoutGroupGridLineViews(IRender render, IRectangle rectangle, IRenderContext context, int startIndex, IDimensionValueGroup level)
        {
            // The line length starts from the tick measurement for the axis's own size.
            var results = _measureTicks(render, this._rectangle().size);
            // Only label rows from startIndex onward can lengthen the line; a start past the end
            // gives an empty list and leaves the tick measurement alone.
            var axisLabelHeightList = this._axisLabelHeightList.slice(startIndex);
            var lineLength = results;
            if (axisLabelHeightList.Count > 0)
            {
                // Tallest remaining label row, seeded with 0 so the result is never negative.
                var subLevelResults = axisLabelHeightList.reduce(
                    (seed, w) => Math.max(seed, w), 0d
                );
                var lineWidth = this._lineView != null ? this._lineView._getWidth() : 0;

                // Caps the extension so that it plus the axis line width fits across the axis
                // rectangle; e.g. height 40, line width 1 and tallest label 50 give 39.
                switch (this._orientation())
                {
                    case Orientation.Horizontal: subLevelResults = Math.min(this._rectangle().height - lineWidth, subLevelResults); break;
                    default: subLevelResults = Math.min(this._rectangle().width - lineWidth, subLevelResults); break;
                }

                // Math.max keeps a negative cap, from an axis line wider than the rectangle, from
                // shortening the line.
                lineLength += Math.max(0, subLevelResults);
            }

            var niceMin = this._scaleModel._scale.niceMin();
            var niceMax = this._scaleModel._scale.niceMax();
            // This list lives on the context and outlasts this call, so a position drawn for one
            // level is skipped by later levels.
            var tickPositions = context._tmpGroupGridLinePositions;
            var dataDomain = this._getDataDomain(level);
            // Without both bounds nothing can be placed, so no group lines are added.
            if (!dataDomain._min.HasValue || !dataDomain._max.HasValue)
            {
                return;
            }

            // The lower boundary sits half a unit before the smallest value: a min of 2 gives 1.5,
            // which is raised to niceMin if below it.
            var position = dataDomain._min.Value - 0.5;
            if (position < niceMin)
            {
                position = niceMin;
            }
            // Skipped when the clamped position lies past niceMax or a line is already recorded
            // there.
            if (position <= niceMax && tickPositions.indexOf(position) < 0)
            {
                // A null view adds nothing and leaves the position unrecorded, so a later level
                // may still try it.
                var groupGridLineView = _createGroupGridLineView(position, lineLength);
                if (groupGridLineView != null)
                {
                    _groupGridLineViews().push(groupGridLineView);
                    tickPositions.push(position);
                }
            }

            // The upper edge mirrors this: a max of 5 gives 5.5, which is lowered to niceMax if
            // above it.
            position = dataDomain._max.Value + 0.5;
            if (position > niceMax)
            {
                position = niceMax;
            }
            if (position >= niceMin && tickPositions.indexOf(position) < 0)
            {
                var groupGridLineView = _createGroupGridLineView(position, lineLength);
                if (groupGridLineView != null)
                {
                    _groupGridLineViews().push(groupGridLineView);
                    tickPositions.push(position);
                }
            }
        }

        protected virtual IAxisGroupGridLineView _createGroupGridLineView(double position, double height)
        {
            // A null result from the scale model means the position has no mapped coordinate, so
            // no view is made.
            var value = this._scaleModel._value(position);
            if (value == null)
            {
                return null;
            }

            return new _AxisGroupGridLineView(this, this._getGroupGridLine(value.Value, height));
        }

        private _RotatedLine _getGroupGridLine(double basePos, double height)
        {
            if (this._groupGrid() == TickMark.None)
            {
                return null;
            }

            // Labels set to Far override a Near axis position, so the line is built from the far
            // edge.
            var isNear = this._position() == AxisPosition.Near;
            if (this._labels() == AxisPosition.Far)
            {
                isNear = false;
            }

            if (this._orientation() == Orientation.Horizontal)
            {
                // The inner extent is the gap between the axis rectangle and the plot area on the
                // chosen side.
                var length = isNear
                    ? this._rectangle().top - this._plotRectangle.top
                    : this._plotRectangle.bottom - this._rectangle().bottom;
                // Outside uses only height, Inside only the plot-side length, and Cross both; the
                // near and far cases swap the order of these two extents.
                switch (this._groupGrid())
                {
                    case TickMark.Outside:
                        return isNear
                            ? new _RotatedLine(basePos, this._rectangle().top, height, 0, 0)
                            : new _RotatedLine(basePos, this._rectangle().bottom, 0, height, 0);
                    case TickMark.Inside:
                        return isNear
                            ? new _RotatedLine(basePos, this._rectangle().top, 0, length, 0)
                            : new _RotatedLine(basePos, this._rectangle().bottom, length, 0, 0);
                    case TickMark.Cross:
                        return isNear
                            ? new _RotatedLine(basePos, this._rectangle().top, height, length, 0)
                            : new _RotatedLine(basePos, this._rectangle().bottom, length, height, 0);
                }
            }
            else
            {
                // Vertical axes measure the gap horizontally and turn the line by PI/2.
                var length = isNear
                    ? this._plotRectangle.right - this._rectangle().right
                    : this._rectangle().left - this._plotRectangle.left;
                switch (this._groupGrid())
                {
                    case TickMark.Outside:
                        return isNear
                            ? new _RotatedLine(this._rectangle().right, basePos, height, 0, TypeScript.Math.PI / 2)
                            : new _RotatedLine(this._rectangle().left, basePos, 0, height, TypeScript.Math.PI / 2);
                    case TickMark.Inside:
                        return isNear
                            ? new _RotatedLine(this._rectangle().right, basePos, 0, length, TypeScript.Math.PI / 2)
                            : new _RotatedLine(this._rectangle().left, basePos, length, 0, TypeScript.Math.PI / 2);
                    case TickMark.Cross:
                        return isNear
                            ? new _RotatedLine(this._rectangle().right, basePos, height, length, TypeScript.Math.PI / 2)
                            : new _RotatedLine(this._rectangle().left, basePos, length, height, TypeScript.Math.PI / 2);
                }
            }
            // Any other tick mark value yields no line.
            return null;
        }

        /// <summary>
        /// Does nothing here; subclasses can override it to place a unit label.
        /// </summary>
        protected virtual void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }


        // layout title view
        protected void _layoutTitleView(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var titleView = this._titleView();
            // Without a title view there is nothing to lay out.
            if (titleView != null)
            {
                titleView._layout(render, rectangle, context);
            }
        }

        protected string _groupLabelFromValue(DataValueType value, IDataFieldDefinition fieldDefinition)
        {
            // Formats the group value with the default axis label builder, passing this axis and
            // the field definition.
            return _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(value, this, null, fieldDefinition);
        }
    }
}
