/*
 * Measures a line axis, hit-tests it and reports the rectangles it takes up in layout. The
 * layout-shape methods gather the axis line, visible title and label rectangles, including an
 * extra label area when a built-in expand policy supplies one. _measure goes through line, ticks,
 * labels, group labels, unit label and title in that order. It subtracts each part's thickness
 * from the shared suggested size, so each later part is measured against the space that remains.
 * The parts are then summed into the axis thickness, split into the space labels occupy and the
 * rest, with the render's style and text style applied between begin and restore transform calls.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Gives an empty list when label position is None; otherwise the base label shapes, plus
        /// one more rectangle when an expand policy exists and returns a rectangle.
        /// </summary>
        public override System.Collections.Generic.List<_RectangleShape> _getLayoutLabelShapes()
        {
            System.Collections.Generic.List<_RectangleShape> _shapes = new System.Collections.Generic.List<_RectangleShape>();
            if (getLabelPosition() == GrapeCity.DataVisualization.Options.Position.None)
            {
                return _shapes;
            }
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RectangleShape>(_shapes, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<_RectangleShape>(base._getLayoutLabelShapes()));
            // The policy is picked from the default built-in builders using the definition's
            // plugin options and plugin collection; a null result means labels get no expanded
            // area.
            IAxisLabelExpandPolicy _expandPolicy = _BuildInAxisLabelExpandPolicyBuilderCollection.defaultBuildInAxisLabelExpandPolicyBuilders()._axisLabelExpandPolicy(this, _definition._option.plugins, _definition._pluginCollection);
            if (_expandPolicy == null)
            {
                return _shapes;
            }
            IRectangle _expandedLabelRect = _expandPolicy._expand(this);
            if (_expandedLabelRect == null)
            {
                return _shapes;
            }
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RectangleShape>(_shapes, new _RectangleShape[] { _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(_expandedLabelRect) });
            return _shapes;
        }

        /// <summary>
        /// Gives an empty list when axis position is None; otherwise the axis rectangle first, then
        /// the title's rotated rectangle only when a title view exists and is visible.
        /// </summary>
        public System.Collections.Generic.List<_RectangleShape> _getLayoutLineShapes()
        {
            System.Collections.Generic.List<_RectangleShape> _shapes = new System.Collections.Generic.List<_RectangleShape>();
            if (_position() == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                return _shapes;
            }
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RectangleShape>(_shapes, new _RectangleShape[] { _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(_rectangle()) });
            IAxisTitleView _axisTitleView = _titleView();
            if (_axisTitleView == null)
            {
                return _shapes;
            }
            if (!_axisTitleView._isVisible())
            {
                return _shapes;
            }
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RectangleShape>(_shapes, new _RectangleShape[] { _axisTitleView._rotatedRectangle() });
            return _shapes;
        }

        /// <summary>
        /// Gives false whenever the labels option is unset; when it is set, any origin value gives
        /// true, and otherwise the result is true only when the view and label positions differ.
        /// </summary>
        public bool _hasOtherSide()
        {
            double? _rawOrigin = _getAcutalOrigin();
            GrapeCity.DataVisualization.Options.Position _viewPosition = getViewPosition();
            GrapeCity.DataVisualization.Options.Position _labelPosition = getLabelPosition();
            GrapeCity.DataVisualization.Options.AxisPosition? _labelOption = _labels();
            if (!_labelOption.HasValue)
            {
                return false;
            }
            if (_rawOrigin.HasValue)
            {
                return true;
            }
            return _viewPosition != _labelPosition;
        }

        /// <summary>
        /// Answers only at this view's z-level; a result from the base implementation takes
        /// precedence over a hit on the axis rectangle itself.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            HitTestResult _hitResult = base._hitTest(point, currentZLevel, prediction);
            if (_hitResult != null)
            {
                return _hitResult;
            }
            IRectangle _rect = _rectangle();
            if (_rect == null || !_rect.contains(point))
            {
                return _hitResult;
            }
            _hitResult = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Axis, null);
            // A null prediction accepts the hit; otherwise a rejected axis hit yields null rather
            // than falling through.
            if (prediction == null || prediction.predicate(_hitResult))
            {
                return _hitResult;
            }
            return null;
        }

        public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            bool _isHorizontal = _orientation() == Orientation.Horizontal;
            // Width holds the axis length (suggested width if horizontal, suggested height if
            // vertical); height is filled in later as the axis thickness.
            ISize _maxSize = _isHorizontal ? new Size(suggestedSize.width, 0d) : new Size(suggestedSize.height, 0d);
            _scaleModel._scale._refresh();
            // Empties the label height list so that after this pass it holds only the single label
            // height pushed below.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.splice<double>(_axisLabelHeightList, 0, null, System.Array.Empty<double>());
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, _style());
            _OptionUtility._applyTextStyleOption(render, _textStyle());

            double _lineHeight = _measureLine(render, suggestedSize);
            if (_isHorizontal)
            {
                suggestedSize.height -= _lineHeight;
            }
            else
            {
                suggestedSize.width -= _lineHeight;
            }

            double _tickHeight = _measureTicks(render, suggestedSize);
            if (_isHorizontal)
            {
                suggestedSize.height -= _tickHeight;
            }
            else
            {
                suggestedSize.width -= _tickHeight;
            }

            double _labelHeight = 0d;
            ISize _alignLabelSize = null;
            if (_labels() != GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                double _labelPaddingSize = 0d;
                GrapeCity.DataVisualization.Options.IPaddingOption _labelPadding = _labelStyle().padding;
                // Padding counts along the thickness direction: left plus right for vertical axes,
                // top plus bottom for horizontal ones, or twice the definition's default padding
                // when no padding option is set.
                if (_orientation() == Orientation.Vertical)
                {
                    _labelPaddingSize = _labelPadding != null
                        ? _labelPadding.left.value + _labelPadding.right.value
                        : _definition._getDefaultLabelPadding() * 2d;
                }
                else if (_orientation() == Orientation.Horizontal)
                {
                    _labelPaddingSize = _labelPadding != null
                        ? _labelPadding.top.value + _labelPadding.bottom.value
                        : _definition._getDefaultLabelPadding() * 2d;
                }

                _alignLabelSize = _measureLabels(render, suggestedSize);
                // Label thickness is the aligned label size across the axis. The aligned size
                // always gets the padding, but the label height gets it only when labels take
                // space. E.g. labels 12 high with padding 2+2 give a label height of 16;
                // zero-height labels leave the height 0, yet the aligned height becomes 4.
                if (_orientation() != Orientation.Horizontal)
                {
                    _labelHeight += _alignLabelSize.width;
                    _alignLabelSize.width += _labelPaddingSize;
                }
                else
                {
                    _labelHeight += _alignLabelSize.height;
                    _alignLabelSize.height += _labelPaddingSize;
                }
                if (_labelHeight > 0d)
                {
                    _labelHeight += _labelPaddingSize;
                }
            }
            if (_isHorizontal)
            {
                suggestedSize.height -= _labelHeight;
            }
            else
            {
                suggestedSize.width -= _labelHeight;
            }

            double _sizeLableGroupLabelSpace = _measureGroupLabels(render, suggestedSize);
            if (_isHorizontal)
            {
                suggestedSize.height -= _sizeLableGroupLabelSpace;
            }
            else
            {
                suggestedSize.width -= _sizeLableGroupLabelSpace;
            }

            ISize _alignUnitLabelSize = _measureUnitLabel(render, suggestedSize);
            double _unitLabelHeight = _isHorizontal ? _alignUnitLabelSize.height : _alignUnitLabelSize.width;
            if (_isHorizontal)
            {
                suggestedSize.height -= _unitLabelHeight;
            }
            else
            {
                suggestedSize.width -= _unitLabelHeight;
            }

            ISize _alignTitleSize = _measureTitle(render, suggestedSize);
            // Stored after all measuring so layout can read this pass's label thickness.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(_axisLabelHeightList, new double[] { _labelHeight });
            render.restoreTransform();
            double _titleHeight = _isHorizontal ? _alignTitleSize.height : _alignTitleSize.width;

            if (!_isEmpty())
            {
                _maxSize.height = _lineHeight + _tickHeight + _labelHeight + _sizeLableGroupLabelSpace + _unitLabelHeight + _titleHeight;
            }
            else
            {
                double _emptyContentHeight = _unitLabelHeight + _titleHeight;
                _maxSize.height = _lineHeight + (_emptyContentHeight > _emptyAxisHeight ? _emptyContentHeight : _emptyAxisHeight);
            }

            double _occupyHeight = _labelHeight + _sizeLableGroupLabelSpace + _unitLabelHeight;
            double _contentHeight = _maxSize.height - _occupyHeight;
            // With position None the axis rectangle is zero-sized, but the content, occupied,
            // label and title sizes are still reported.
            ISize _axisRect = _position() == GrapeCity.DataVisualization.Options.AxisPosition.None ? new Size(0d, 0d) : _maxSize;
            return new _AxisViewMetricsResult(_axisRect, new Size(_maxSize.width, _contentHeight), new Size(_maxSize.width, _occupyHeight), _alignLabelSize, _alignTitleSize);
        }
    }
}
