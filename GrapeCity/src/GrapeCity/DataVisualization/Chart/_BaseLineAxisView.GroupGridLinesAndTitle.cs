/*
 * Lays out an axis's group grid lines, which mark where each dimension-value group starts and ends
 * along the scale, and lays out its title view. LayoutGroupGridLines works out how long a line
 * must be and which data positions bound a group. It then calls _createGroupGridLineView, which
 * maps each position to a coordinate, and CreateRotatedLine, which builds the line from the
 * group-grid tick-mark mode, orientation and label side. A position list kept on the render
 * context is shared across calls so that a boundary is drawn only once.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Adds up to two lines for one group: one at the group's lower edge and one at its upper
        /// edge. Each line is made long enough to cross the tick area and every label row from this
        /// level outward.
        /// </summary>
        private void LayoutGroupGridLines(IRender render, IRectangle rectangle, IRenderContext context, int level, IDimensionValueGroup group)
        {
            double lineHeight = _measureTicks(render, _rectangle().size);
            // Takes the label heights from this level to the end of the list, so lines for outer
            // groups pass through the rows of inner labels.
            System.Collections.Generic.List<double> labelHeights = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<double>(_axisLabelHeightList, level);
            if (labelHeights.Count > 0)
            {
                // The addition delegate is created once and cached on AxisCallbacks, so later
                // calls reuse it.
                System.Func<double, double, double> sum = AxisCallbacks.SumOperator;
                if (sum == null)
                {
                    sum = new System.Func<double, double, double>(AxisCallbacks.Instance.AddValues);
                    AxisCallbacks.SumOperator = sum;
                }

                double labelsHeight = GrapeCity.DataVisualization.TypeScript.ArrayExtension.reduce<double>(labelHeights, sum, 0d);
                double lineWidth = _lineView != null ? _lineView._getWidth() : 0d;
                // The summed label height is capped at the axis rectangle's thickness minus the
                // axis line width. For example, rows of 20 and 15 in a 30-high horizontal axis
                // with a 1-wide line give 29, not 35.
                if (_orientation() == Orientation.Horizontal)
                {
                    labelsHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(_rectangle().height - lineWidth, labelsHeight);
                }
                else
                {
                    labelsHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(_rectangle().width - lineWidth, labelsHeight);
                }

                // Max with 0 keeps a rectangle thinner than the line width from shortening the
                // tick length.
                lineHeight += GrapeCity.DataVisualization.TypeScript.Math.Max(0d, labelsHeight);
            }

            double niceMin = _scaleModel._scale.niceMin();
            double niceMax = _scaleModel._scale.niceMax();
            // This list is owned by the context and kept across groups. Two groups that share a
            // boundary would otherwise each add a line there.
            System.Collections.Generic.List<double> positions = context._tmpGroupGridLinePositions;
            IDataDomain domain = GetGroupDataDomain(group);
            // A group without both bounds gets no lines.
            if (!domain._min.HasValue || !domain._max.HasValue)
            {
                return;
            }

            // Group boundaries fall half a unit outside the outer values. A group over values 2 to
            // 4 gets lines at 1.5 and 4.5. A group starting at 0 with niceMin 0 is clamped from
            // -0.5 to 0.
            double position = domain._min.Value - 0.5;
            if (position < niceMin)
            {
                position = niceMin;
            }

            // A position is recorded only when a line is actually created. A failed creation
            // therefore leaves the spot free for a later group.
            if (position <= niceMax && GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<double>(positions, position) < 0)
            {
                IAxisGroupGridLineView startLine = _createGroupGridLineView(position, lineHeight);
                if (startLine != null)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IAxisGroupGridLineView>(_groupGridLineViews(), new IAxisGroupGridLineView[] { startLine });
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(positions, new double[] { position });
                }
            }

            position = domain._max.Value + 0.5;
            if (position > niceMax)
            {
                position = niceMax;
            }

            // Mirrors the start check. The clamped end is dropped if it falls below niceMin or if
            // a line already exists there.
            if (position < niceMin || GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<double>(positions, position) >= 0)
            {
                return;
            }

            IAxisGroupGridLineView endLine = _createGroupGridLineView(position, lineHeight);
            if (endLine != null)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IAxisGroupGridLineView>(_groupGridLineViews(), new IAxisGroupGridLineView[] { endLine });
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(positions, new double[] { position });
            }
        }

        /// <summary>
        /// Returns null when the scale cannot map the position to a value, or when the current
        /// group-grid setting yields no line.
        /// </summary>
        protected virtual IAxisGroupGridLineView _createGroupGridLineView(double position, double height)
        {
            System.Nullable<double> value = _scaleModel._value(new System.Nullable<double>(position));
            if (value.HasValue)
            {
                _RotatedLine line = CreateRotatedLine(value.Value, height);
                if (line != null)
                {
                    return new _AxisGroupGridLineView(this, line);
                }
            }

            return null;
        }

        /// <summary>
        /// Anchors the line on the axis rectangle's edge. It is the top or bottom for a horizontal
        /// axis, and the right or left at PI/2 for a vertical one. Any group-grid value other than
        /// Outside, Inside or Cross, including None, returns null.
        /// </summary>
        private _RotatedLine CreateRotatedLine(double position, double length)
        {
            if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.None)
            {
                return null;
            }

            bool horizontal = _orientation() == Orientation.Horizontal;
            bool near = _position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;
            // Labels placed on the Far side override a Near axis position, so the line is anchored
            // on the far edge.
            System.Nullable<GrapeCity.DataVisualization.Options.AxisPosition> labels = _labels();
            if (labels == GrapeCity.DataVisualization.Options.AxisPosition.Far)
            {
                near = false;
            }

            _RotatedLine line = null;
            // The outside extent is the full computed height. The inside extent is the gap between
            // the axis rectangle edge and the matching plot rectangle edge.
            double outside = length;
            if (horizontal)
            {
                double inside = near ? _rectangle().top - _plotRectangle.top : _plotRectangle.bottom - _rectangle().bottom;
                if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Outside)
                {
                    // Near and far anchors pass the same two extents in swapped argument order, so
                    // the outside part lies on the opposite side of the anchor in each case.
                    line = near
                        ? new _RotatedLine(position, _rectangle().top, outside, 0d, 0d)
                        : new _RotatedLine(position, _rectangle().bottom, 0d, outside, 0d);
                }
                else if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Inside)
                {
                    line = near
                        ? new _RotatedLine(position, _rectangle().top, 0d, inside, 0d)
                        : new _RotatedLine(position, _rectangle().bottom, inside, 0d, 0d);
                }
                else if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Cross)
                {
                    line = near
                        ? new _RotatedLine(position, _rectangle().top, outside, inside, 0d)
                        : new _RotatedLine(position, _rectangle().bottom, inside, outside, 0d);
                }
            }
            else
            {
                double inside = near ? _plotRectangle.right - _rectangle().right : _rectangle().left - _plotRectangle.left;
                if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Outside)
                {
                    line = near
                        ? new _RotatedLine(_rectangle().right, position, outside, 0d, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d)
                        : new _RotatedLine(_rectangle().left, position, 0d, outside, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d);
                }
                else if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Inside)
                {
                    line = near
                        ? new _RotatedLine(_rectangle().right, position, 0d, inside, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d)
                        : new _RotatedLine(_rectangle().left, position, inside, 0d, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d);
                }
                else if (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Cross)
                {
                    line = near
                        ? new _RotatedLine(_rectangle().right, position, outside, inside, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d)
                        : new _RotatedLine(_rectangle().left, position, inside, outside, GrapeCity.DataVisualization.TypeScript.Math.PI / 2d);
                }
            }

            return line;
        }

        /// <summary>
        /// Lays out nothing here; subclasses may override it to lay out a unit label.
        /// </summary>
        protected virtual void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }

        /// <summary>
        /// Does nothing when the axis has no title view.
        /// </summary>
        protected void _layoutTitleView(IRender render, IRectangle rectangle, IRenderContext context)
        {
            IAxisTitleView titleView = _titleView();
            if (titleView != null)
            {
                titleView._layout(render, rectangle, context);
            }
        }

        /// <summary>
        /// Formats a group value with the default axis label builder, passing this axis and the
        /// field definition. The third argument is null.
        /// </summary>
        protected string _groupLabelFromValue(GrapeCity.DataVisualization.Options.DataValueType value, IDataFieldDefinition fieldDefinition)
        {
            return _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(value, this, null, fieldDefinition);
        }
    }
}
