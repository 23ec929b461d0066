/*
 * Lays out one line axis of a chart. `_layoutContent` stores the axis rectangle and returns early
 * when the context has no plot content rectangle. Otherwise it clears the per-pass grid line, tick
 * and group grid line lists and lays out the line, ticks, labels, group grid lines, group labels,
 * grid lines, unit label and title in a fixed order. It then handles overlapping labels and
 * margins. `_layoutGroupLabelViews` stacks the levels of group labels outward from an offset line,
 * and each level pushes the next one further out by its thickest rotated label plus padding.
 * `_scaleModel` maps label values to positions throughout, so its scale is refreshed before any
 * child layout runs.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Places each level of group labels in its own band beside the axis, moving outward from
        /// the edge chosen by `isNear` and the orientation.
        /// </summary>
        protected virtual void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The transform opened here is restored after the loop. The text style is applied
            // first and the label style second, so measurement below uses the render state left by
            // both.
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, _textStyle());
            _OptionUtility._applyTextStyleOption(render, _labelStyle());
            var isNear = _isNear();
            var isHorizontal = _orientation() == Orientation.Horizontal;
            var defaultLabelPadding = _definition._getDefaultLabelPadding();
            var angles = _groupLabelAngles();
            // The starting line for the first band is the rectangle edge on the axis side.
            // Horizontal near starts at the top and later grows downward. Vertical near starts at
            // the right and later grows leftward.
            var offset = 0d;
            if (isHorizontal)
            {
                offset = isNear ? rectangle.top : rectangle.bottom;
            }
            else
            {
                offset = isNear ? rectangle.right : rectangle.left;
            }
            var availableSize = rectangle.size;
            var groupLabelViews = _groupLabelViews();
            // Levels are taken from the last to the first, so the last level sits next to the axis
            // and earlier ones sit further out.
            for (var i = groupLabelViews.Count - 1; i >= 0; i--)
            {
                var labels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<System.Collections.Generic.List<IAxisGroupLabelView>>(groupLabelViews, i);
                double angle = 0;
                // A missing or null angle entry for level `i` leaves the angle at 0.
                if (angles.Count > i)
                {
                    var groupAngle = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double?>(angles, i);
                    if (groupAngle.HasValue)
                    {
                        angle = groupAngle.Value;
                    }
                }
                // Degrees to radians, for example 90 becomes π/2.
                var radians = angle * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
                var start = _scaleModel._scale.niceMin();
                var end = _scaleModel._scale.niceMax();
                // Labels whose value lies outside the scale's nice range are hidden. Labels inside
                // the range are not set visible here.
                foreach (var label in labels)
                {
                    var value = (double)label.value;
                    if (value < start || value > end)
                    {
                        label._visible = false;
                    }
                }

                // The level thickness is the largest extent of a rotated label measured across the
                // axis, plus padding. Horizontal, width 40, height 10 and padding 5 give 15 at 0°
                // and 45 at 90°. A vertical axis swaps sin and cos, so it gives 45 at 0°.
                double maxLabelSize = 0;
                foreach (var label in labels)
                {
                    // The overflow limit depends on `availableSize`, which shrinks after every
                    // level. Outer levels therefore measure against less room.
                    var overflowSize = _labelsOverflowSize(render, availableSize, label, labels.Count, angle);
                    var size = label._measure(render, overflowSize).Size;
                    if (isHorizontal)
                    {
                        maxLabelSize = GrapeCity.DataVisualization.TypeScript.Math.Max(size.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radians)) + size.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radians)) + defaultLabelPadding, maxLabelSize);
                    }
                    else
                    {
                        maxLabelSize = GrapeCity.DataVisualization.TypeScript.Math.Max(size.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radians)) + size.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radians)) + defaultLabelPadding, maxLabelSize);
                    }
                }

                foreach (var label in labels)
                {
                    // Uses the measurement stored by the `_measure` call in the loop above.
                    var labelSize = label._textView()._getMeasureInfo().Size;
                    var value = (double)label.value;
                    if (isHorizontal)
                    {
                        // The label is still laid out after it is hidden, so its rectangle and
                        // text location are always set.
                        var x = _scaleModel._value(value);
                        // An unmappable value hides the label; a null x is then laid out as NaN,
                        // the same as a NaN x.
                        if (!x.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x))
                        {
                            label._visible = false;
                        }
                        // Near labels hang below the offset line from their top connecting point.
                        // Far labels stand above it from their bottom connecting point.
                        if (isNear)
                        {
                            var location = new Point(x ?? double.NaN, offset + defaultLabelPadding);
                            label._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(location, labelSize, radians));
                            label._setTextLocation(location);
                            label._setTextAngle(angle);
                            label._layout(render, GetHorizontalLabelRect(location, labelSize, angle), context);
                        }
                        else
                        {
                            var location = new Point(x ?? double.NaN, offset - defaultLabelPadding);
                            label._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(location, labelSize, radians));
                            label._setTextLocation(location);
                            label._setTextAngle(angle);
                            label._layout(render, GetBottomSideLabelRect(location, labelSize, angle), context);
                        }
                    }
                    else
                    {
                        var y = _scaleModel._value(value);
                        if (!y.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(y))
                        {
                            label._visible = false;
                        }
                        // On a vertical axis the anchor x depends on the label alignment within
                        // the band. Near bands extend left of the offset. With offset 100,
                        // maxLabelSize 30 and padding 5, Left gives 65, Center gives 80, and Right
                        // or any other alignment gives 95.
                        var alignment = _getDefinition()._option.labelAlignment;
                        var location = new Point(0, y ?? double.NaN);
                        if (isNear)
                        {
                            if (alignment == GrapeCity.DataVisualization.Options.HAlign.Left)
                            {
                                location.x = offset - maxLabelSize - defaultLabelPadding;
                            }
                            else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Center)
                            {
                                location.x = offset - maxLabelSize / 2 - defaultLabelPadding;
                            }
                            else
                            {
                                location.x = offset - defaultLabelPadding;
                            }
                        }
                        else
                        {
                            if (alignment == GrapeCity.DataVisualization.Options.HAlign.Right)
                            {
                                location.x = offset + maxLabelSize + defaultLabelPadding;
                            }
                            else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Center)
                            {
                                location.x = offset + maxLabelSize / 2 + defaultLabelPadding;
                            }
                            else
                            {
                                location.x = offset + defaultLabelPadding;
                            }
                        }
                        label._setTextLocation(location);
                        label._setTextAngle(angle);
                        // The shape follows the alignment. Left grows rightward from the anchor,
                        // Center is centred on it, and Right grows leftward. Any other alignment
                        // grows away from the offset line: leftward on the near side, rightward on
                        // the far side.
                        if (alignment == GrapeCity.DataVisualization.Options.HAlign.Left)
                        {
                            label._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(location, labelSize, radians));
                            label._layout(render, GetTopSideLabelRect(location, labelSize, angle), context);
                        }
                        else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Center)
                        {
                            label._setRotatedRectangle(new _RectangleShape(location.x, location.y, labelSize.width, labelSize.height, radians));
                            label._layout(render, new Rect(location.x - labelSize.width / 2, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                        }
                        else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Right)
                        {
                            label._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(location, labelSize, radians));
                            label._layout(render, GetLeftSideLabelRect(location, labelSize, angle), context);
                        }
                        else if (isNear)
                        {
                            label._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(location, labelSize, radians));
                            label._layout(render, GetLeftSideLabelRect(location, labelSize, angle), context);
                        }
                        else
                        {
                            label._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(location, labelSize, radians));
                            label._layout(render, GetTopSideLabelRect(location, labelSize, angle), context);
                        }
                    }
                }

                // Moves past this level before the next one. The offset advances by maxLabelSize,
                // which already holds one padding, plus one more padding. The available size
                // shrinks by maxLabelSize only.
                if (isHorizontal)
                {
                    availableSize.height -= maxLabelSize;
                    if (isNear)
                    {
                        offset += maxLabelSize + defaultLabelPadding;
                    }
                    else
                    {
                        offset -= maxLabelSize + defaultLabelPadding;
                    }
                }
                else
                {
                    availableSize.width -= maxLabelSize;
                    if (isNear)
                    {
                        offset -= maxLabelSize + defaultLabelPadding;
                    }
                    else
                    {
                        offset += maxLabelSize + defaultLabelPadding;
                    }
                }
            }
            render.restoreTransform();
        }

        /// <summary>
        /// Lays out the whole axis for one pass. Children are laid out in dependency order.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var lineRectangle = context._lineCartesianCoordinateSystemContent;

            // A vertical axis stores its rectangle with width and height swapped.
            if (_orientation() == Orientation.Vertical)
            {
                _updateRectangle(new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width));
            }
            else
            {
                _updateRectangle(rectangle.clone());
            }
            // Without a plot content rectangle only the stored rectangle is updated. Nothing else
            // is laid out or reset.
            if (lineRectangle == null)
            {
                return;
            }
            // Negative plot sizes are clamped to 0 before they are used as the plot rectangle.
            if (lineRectangle.width < 0)
            {
                lineRectangle.width = 0;
            }
            if (lineRectangle.height < 0)
            {
                lineRectangle.height = 0;
            }
            // The scale is refreshed before any child layout maps values to positions through
            // `_scaleModel`.
            _scaleModel._scale._refresh();
            var unitLabelView = _unitLabelView();
            // The unit label and title are set visible again on each pass before their layout and
            // any overlap handling.
            if (unitLabelView != null)
            {
                unitLabelView._visible = true;
            }
            var titleView = _titleView();
            if (titleView != null)
            {
                titleView._visible = true;
            }

            // These view lists are truncated to empty so this pass rebuilds them rather than
            // adding to the previous pass's views.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IGridLineView>(_majorGridLineViews(), 0);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IGridLineView>(_minorGridLineViews(), 0);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IAxisTickView>(_majorTickViews(), 0);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IAxisTickView>(_minorTickViews(), 0);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IAxisGroupGridLineView>(_groupGridLineViews(), 0);

            // The plot rectangle is set before the child layouts that follow it.
            _plotRectangle = lineRectangle;

            // The rectangle is re-read from the stored one set above and cloned, so child layouts
            // work on a copy.
            rectangle = _rectangle().clone();
            var otherSideRect = context._otherSideRect;
            _layoutLineView(render, rectangle, context);
            _layoutTickViews(render, rectangle, context);
            var newRect = rectangle;
            // When the context supplies an other-side rectangle, labels, group grid lines, group
            // labels, grid lines and the unit label are placed against it. It is swapped for
            // vertical axes like the own rectangle. The line, ticks and title keep the axis's own
            // rectangle.
            if (otherSideRect != null)
            {
                if (_orientation() == Orientation.Vertical)
                {
                    otherSideRect = new Rect(otherSideRect.left, otherSideRect.top, otherSideRect.height, otherSideRect.width);
                }
                newRect = otherSideRect;
            }
            _layoutLabelViews(render, newRect, context);
            _layoutGroupGridLineViews(render, newRect, context);
            _layoutGroupLabelViews(render, newRect, context);
            _layoutGridLineViews(render, newRect, context);
            _layoutUnitLabelView(render, newRect, context);
            _layoutTitleView(render, rectangle, context);
            // Overlap handling runs only after every label is placed, and only when overlapping
            // labels are not set to Show.
            if (_overlappingLabels() != GrapeCity.DataVisualization.Options.OverlappingLabels.Show)
            {
                _overlapAxis(context);
            }
            // Margins are set last, after all children have been laid out.
            _setMargin();
        }
    }
}
