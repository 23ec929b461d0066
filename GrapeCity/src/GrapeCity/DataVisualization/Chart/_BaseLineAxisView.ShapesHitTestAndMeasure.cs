/*
 * Computes the line axis's layout shapes, hit testing and measured thickness, and holds the nested
 * helpers for callbacks, group labels and group grid lines. _measure goes along one track: it
 * measures line, ticks, labels, group labels, unit label and title in that order and takes each
 * part's thickness off the shared suggestedSize, so each later part is measured in the space left
 * over. The caller's suggestedSize is changed in place. _getLayoutLabelShapes and
 * _getLayoutLineShapes return rectangles for layout, and _hitTest checks the z level, then the
 * base result, then the axis rectangle.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Array = System.Array;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder
        where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Returns an empty list when the label position is None. Otherwise it returns the base
        /// label shapes plus at most one extra rectangle, which comes from the expand policy.
        /// </summary>
        public override List<_RectangleShape> _getLayoutLabelShapes()
        {
            var rectangleShapes = new List<_RectangleShape>();
            if (getLabelPosition() != Position.None)
            {
                IRectangle standardRectangle = null;
                IAxisLabelExpandPolicy expandPolicy = null;
                rectangleShapes.push(base._getLayoutLabelShapes().toArray());
                // The policy comes from the built-in builders, using the definition's plugins.
                // When it or its expanded rectangle is null, only the base shapes are returned.
                expandPolicy = _BuildInAxisLabelExpandPolicyBuilderCollection.defaultBuildInAxisLabelExpandPolicyBuilders()._axisLabelExpandPolicy(this, _definition._option.plugins, _definition._pluginCollection);
                if (expandPolicy != null)
                {
                    standardRectangle = expandPolicy._expand(this);
                    if (standardRectangle != null)
                    {
                        rectangleShapes.push(new[] { _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(standardRectangle) });
                    }
                }
            }

            return rectangleShapes;
        }

        /// <summary>
        /// Returns the axis rectangle and, when a title view exists and is visible, the title's
        /// rotated rectangle. The list is empty when the axis position is None.
        /// </summary>
        public List<_RectangleShape> _getLayoutLineShapes()
        {
            var rectangleShapes = new List<_RectangleShape>();
            if (_position() != GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                rectangleShapes.push(new[]
                {
                    _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(_rectangle())
                });
                IAxisTitleView titleView = _titleView();
                if (titleView != null && titleView._isVisible())
                {
                    rectangleShapes.push(new[] { titleView._rotatedRectangle() });
                }
            }

            return rectangleShapes;
        }

        /// <summary>
        /// Returns false when _labels() has no value, and true whenever an actual origin is set.
        /// Otherwise it returns true only when the view position and the label position differ.
        /// </summary>
        public bool _hasOtherSide()
        {
            var origin = _getAcutalOrigin();
            var position = getViewPosition();
            var labelPosition = getLabelPosition();
            var otherLabels = _labels();

            if (!otherLabels.HasValue)
            {
                return false;
            }
            if (origin.HasValue)
            {
                return true;
            }
            return position != labelPosition;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult hitTestResult = null;
            IRectangle rectangle;

            // A view on another z level never matches, and the base hit test is not tried for it.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            // A base result takes priority over the axis's own rectangle.
            hitTestResult = base._hitTest(point, currentZLevel, prediction);
            if (hitTestResult != null)
            {
                return hitTestResult;
            }

            rectangle = _rectangle();
            if (rectangle == null || !rectangle.contains(point))
            {
                return hitTestResult;
            }

            hitTestResult = new HitTestResult(
                point,
                this,
                this,
                ElementType.Axis,
                null
            );

            // With no prediction, any hit inside the rectangle is accepted. A rejected hit returns
            // null instead of the base result.
            if (prediction == null)
            {
                return hitTestResult;
            }

            if (prediction.predicate(hitTestResult))
            {
                return hitTestResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// In this method size.width is the length along the axis and size.height is the thickness
        /// across it. For a vertical axis, suggestedSize.height becomes size.width, and widths are
        /// subtracted from suggestedSize.
        /// </summary>
        public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            var isHorizontal = _orientation() == Orientation.Horizontal;
            var width = 0.0;
            var tickLength = 0.0;
            var labelsLength = 0.0;
            var groupLabelsLength = 0.0;
            var labelPadding = 0.0;
            ISize labelsSize = null;
            ISize titleSize = null;
            ISize unitLabelSize = null;
            var unitLabelLength = 0.0;
            var titleLength = 0.0;

            ISize size;
            if (isHorizontal)
            {
                size = new Size(suggestedSize.width, 0);
            }
            else
            {
                size = new Size(suggestedSize.height, 0);
            }

            // The scale is refreshed before the ticks and labels below are measured against it.
            _scaleModel._scale._refresh();
            // The list is emptied here and receives exactly one entry, labelsLength, at the end of
            // each measure.
            _axisLabelHeightList.splice(0);
            // The transform opened here stays open, with the style and text style applied, through
            // every _measure* call, until the restore after the title.
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, _style());
            _OptionUtility._applyTextStyleOption(render, _textStyle());
            // The line thickness is taken off the cross-axis side of suggestedSize, so the ticks
            // are measured in the space that remains. The same pattern repeats for each later
            // part.
            width = _measureLine(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= width;
            }
            else
            {
                suggestedSize.width -= width;
            }

            tickLength = _measureTicks(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= tickLength;
            }
            else
            {
                suggestedSize.width -= tickLength;
            }

            // Labels are measured only when _labels() is not None; otherwise labelsLength and
            // labelPadding stay 0 and labelsSize stays null.
            if (_labels() != AxisPosition.None)
            {
                var padding = _labelStyle().padding;
                if (_orientation() == Orientation.Vertical)
                {
                    // For example, padding left 4 and right 6 gives 10. A null padding uses the
                    // definition's default padding twice.
                    labelPadding = padding != null
                        ? padding.left.value + padding.right.value
                        : _definition._getDefaultLabelPadding() * 2;
                }
                else if (_orientation() == Orientation.Horizontal)
                {
                    labelPadding = padding != null
                        ? padding.top.value + padding.bottom.value
                        : _definition._getDefaultLabelPadding() * 2;
                }

                // labelsSize always includes the padding, but labelsLength adds it only when the
                // measured thickness is above 0. For example, a height of 12 with padding 10 gives
                // labelsLength 22, while a height of 0 keeps labelsLength at 0 although
                // labelsSize.height is 10.
                labelsSize = _measureLabels(render, suggestedSize);
                if (_orientation() == Orientation.Horizontal)
                {
                    labelsLength += labelsSize.height;
                    labelsSize.height += labelPadding;
                }
                else
                {
                    labelsLength += labelsSize.width;
                    labelsSize.width += labelPadding;
                }

                if (labelsLength > 0)
                {
                    labelsLength += labelPadding;
                }
            }

            if (isHorizontal)
            {
                suggestedSize.height -= labelsLength;
            }
            else
            {
                suggestedSize.width -= labelsLength;
            }

            groupLabelsLength = _measureGroupLabels(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= groupLabelsLength;
            }
            else
            {
                suggestedSize.width -= groupLabelsLength;
            }

            unitLabelSize = _measureUnitLabel(render, suggestedSize);
            // Only the cross-axis side of the unit label size counts toward the thickness.
            unitLabelLength = isHorizontal ? unitLabelSize.height : unitLabelSize.width;
            if (isHorizontal)
            {
                suggestedSize.height -= unitLabelLength;
            }
            else
            {
                suggestedSize.width -= unitLabelLength;
            }

            titleSize = _measureTitle(render, suggestedSize);
            _axisLabelHeightList.push(new[] { labelsLength });
            render.restoreTransform();

            titleLength = isHorizontal ? titleSize.height : titleSize.width;

            if (!_isEmpty())
            {
                size.height = width + tickLength + labelsLength + groupLabelsLength + unitLabelLength + titleLength;
            }
            else
            {
                // An empty axis ignores ticks, labels and group labels. It takes the line width
                // plus whichever is larger: unit label plus title, or _emptyAxisHeight.
                var emptyAxisHeight = unitLabelLength + titleLength;
                size.height = width + (emptyAxisHeight > _emptyAxisHeight ? emptyAxisHeight : _emptyAxisHeight);
            }

            // Continuing the example, labelsThickness is 22 and remainingHeight is 42 - 22 = 20.
            var labelsThickness = labelsLength + groupLabelsLength + unitLabelLength;
            var remainingHeight = size.height - labelsThickness;

            ISize originSize;
            // With axis position None, the reported origin size is 0×0, while the remaining, label
            // and title sizes are still returned.
            if (_position() == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                originSize = new Size(0, 0);
            }
            else
            {
                originSize = size;
            }

            return new _AxisViewMetricsResult(
                originSize,
                new Size(size.width, remainingHeight),
                new Size(size.width, labelsThickness),
                labelsSize,
                titleSize
            );
        }

        /// <summary>
        /// Holds a shared instance: IsNotGroupLabelView keeps every label view that is not a
        /// _LineAxisGroupLabelView, and AddValues sums two doubles.
        /// </summary>
        [Serializable]
        private sealed class AxisCallbacks
        {
            public static readonly AxisCallbacks Instance = new AxisCallbacks();

            public static Func<IAxisLabelView, bool> NotGroupLabelPredicate;

            public static Func<double, double, double> SumOperator;

            internal bool IsNotGroupLabelView(IAxisLabelView labelView)
            {
                return !(labelView is _LineAxisGroupLabelView);
            }

            internal double AddValues(double left, double right)
            {
                return left + right;
            }
        }

        /// <summary>
        /// Owner and DataFields must be set before BuildGroupLabels is called. DataFields is
        /// indexed by level, so it needs an entry for each level passed in.
        /// </summary>
        private sealed class GroupLabelBuilder
        {
            public List<IDataFieldDefinition> DataFields;

            public _BaseLineAxisView<TCoordinateSystemView> Owner;

            internal void BuildGroupLabels(IDimensionValueGroup group, int level)
            {
                // A group with no children produces no label and adds no rows.
                if (group.children.Count == 0)
                {
                    return;
                }

                var rowCount = Owner.groupLabelRows.Count;
                // Rows are added until index level exists. For example, with 1 row and level 2,
                // rows 1 and 2 are added as empty lists.
                if (rowCount <= level)
                {
                    for (var row = rowCount; row <= level; row++)
                    {
                        Owner.groupLabelRows.push(new[] { new List<IAxisGroupLabelView>() });
                    }
                }

                IDataFieldDefinition field = DataFields.get(level);
                var text = Owner._groupLabelFromValue(group.key, field);
                IDataDomain domain = Owner.GetGroupDataDomain(group);
                // The label is placed at the midpoint of the group's domain, and a missing bound
                // counts as 0. For example, min 2 and max 6 give 4, while min 5 with no max gives
                // 2.5.
                var min = domain._min.HasValue ? domain._min.Value : 0d;
                var max = domain._max.HasValue ? domain._max.Value : 0d;
                var value = (min + max) / 2d;
                IAxisGroupLabelView labelView = Owner._createGroupLabelView(text, (DataValueType)value, group);
                // A null label view is skipped, but any rows already added for this level stay.
                if (labelView != null)
                {
                    Owner.groupLabelRows.get(level).push(new[] { labelView });
                }
            }
        }

        private sealed partial class GroupGridLineDrawer
        {
            /// <summary>
            /// Owner, Render, Bounds, RenderContext and Callback are public fields holding the
            /// drawing state this helper shares. They are set from outside and are not filled in by
            /// any code here.
            /// </summary>
            public _BaseLineAxisView<TCoordinateSystemView> Owner;

            public IRender Render;

            public IRectangle Bounds;

            public IRenderContext RenderContext;

            public _TreeNodeTraverseCallback<IDimensionValueGroup> Callback;
        }
    }
}
