/*
 * Supplies a cartesian data point's default tooltip template, style model, x position, trackers,
 * hit test, outline shape, and background color and shape. The tooltip template collects sections
 * from the category field, the series detail field and aggregate content definitions, and skips
 * any field name already used. Trackers are built from the configured options, and only a cross-Y
 * option on a line x-axis produces a track line. The x position is read from a cache that _setXPos
 * fills, and falls back to the x value index when the cache is empty. Layout clears
 * ___backgroundShape after the base layout runs.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
    {
        /// <summary>
        /// Sections are joined one per line. fieldNames records every field already shown, so an
        /// aggregate on the category or detail field adds no second section. For example, with
        /// category "Region" and aggregates on "Region" and "Sales", the result has two lines: the
        /// xField line and a Sales section.
        /// </summary>
        protected override string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
        	var sections = new List<string>();
        	var fieldNames = new List<string>();
        	var categoryDefinition = _getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._getCartesianCategoryEncodingDefinition();
        	if(categoryDefinition != null)
        	{
        		ArrayExtension.push(sections, "{xField.name}: {xField.value}");
        		// Only the first grouping level's field name is recorded for the duplicate check.
        		ArrayExtension.push(fieldNames, ArrayExtension.get(categoryDefinition._hierarchicalGroupingDefinitions, 0)._dataFieldDefinition._dataField._name);
        	}
        	var detailValue = GetSeriesDetailValue();
        	if(detailValue != null)
        	{
        		ArrayExtension.push(sections, "{detailFields.name}: {detailFields.value}");
        		ArrayExtension.push(fieldNames, detailValue._definition()._dataFieldDefinition._dataField._name);
        	}
        	foreach (var contentDefinition in contentDefinitions)
        	{
        		// Content definitions that are not aggregates add nothing to the template.
        		if(contentDefinition is IAggregateContentEncodingDefinition)
        		{
        			var filter = new StringMatchFilter();
        			var aggregateDefinition = (IAggregateContentEncodingDefinition)contentDefinition;
        			filter.Expected = aggregateDefinition._dataFieldDefinition._dataField._name;
        			// If any recorded name matches this aggregate's field name, the field is
        			// already shown and is skipped.
        			if(ArrayExtension.some(fieldNames, new Func<string, bool>(filter.Matches)))
        			{
        				continue;
        			}
        			var format = aggregateDefinition._dataFieldDefinition._format;
        			ArrayExtension.push(sections, _EscapedCharacterStringUtility.getTemplateValueSection(filter.Expected, format, true));
        			// The name is recorded so a later aggregate on the same field is skipped.
        			ArrayExtension.push(fieldNames, filter.Expected);
        			continue;
        		}
        	}
            return ArrayExtension.join(sections, "\n");
        }
        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            // The plot config style is the base, and the series style is merged into it.
            var styleModel = new _DataPointStyleOptionModel(_getDefinition()._plotConfigOption.style);
            var seriesDataModel = _getCartesianSeriesView()._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(styleModel, seriesDataModel._seriesStyle());
            return styleModel;
        }
        public double _getXPos()
        {
            // With no cached value, the position comes from the x value index, which must then
            // have a value.
            if(!this.pointValueCache.HasValue)
            {
                var xValueIndex = _getXValueIndex();
                return xValueIndex.Value;
            }
            return this.pointValueCache.Value;
        }
        public void _setXPos(double value)
        {
            this.pointValueCache = value;
        }
        public List<IOverlayItemView> _overlayItemViews()
        {
            return OverlayItems;
        }
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            // A new manager is created on each call, holding one rectangle attachment agent for
            // this point.
            return new AttachmentAgentManager(new AttachmentAgent[]
            {
                new _CartesianPointViewRectangleAttachmentAgent(this)
            });
        }
        public bool _reversed()
        {
            return (_getPlotView() as ICartesianPlotView)._reversed();
        }
        public virtual List<ITracker> _tracker()
        {
            var trackers = new List<ITracker>();
            foreach (var trackerOption in _getDefinition()._plotConfigOption.trackers)
            {
                var tracker = _getTrackerWithOption(trackerOption);
                if (tracker == null)
                {
                    continue;
                }
                ArrayExtension.push(trackers, tracker);
            }
            return trackers;
        }
        protected virtual ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
        {
            // Area and every type other than CrossY return null, and _tracker then leaves them
            // out.
            if (option.type == GrapeCity.DataVisualization.Options.TrackerType.Area)
            {
                return null;
            }
            if (option.type != GrapeCity.DataVisualization.Options.TrackerType.CrossY)
            {
                return null;
            }
            var axisView = _getCartesianGroupView()._xAxisView();
            if (!(axisView is ILineAxisView))
            {
                return null;
            }
            var lineAxisView = (ILineAxisView)axisView;
            Point start = new Point(0, 0);
            Point end = new Point(0, 0);
            // With swapped axes, the line is horizontal through the point's vertical center and
            // spans the axis plot rect's width. Otherwise it is vertical through the horizontal
            // center and spans its height. For example, a rectangle with left 10 and width 20
            // gives centerX 20.
            if (_swapAxes())
            {
                var centerY = _rectangle().top + _rectangle().height / 2;
                start = new Point(lineAxisView._plotRect().left, centerY);
                end = new Point(lineAxisView._plotRect().right, centerY);
            }
            else
            {
                var centerX = _rectangle().left + _rectangle().width / 2;
                start = new Point(centerX, lineAxisView._plotRect().top);
                end = new Point(centerX, lineAxisView._plotRect().bottom);
            }
            return new _CartesianTrackLine(option as GrapeCity.DataVisualization.Options.ITrackLineOption,
              start, end, _rectangle());
        }
        public IShowTrackerViewModel _queryRelatedViewModel(double x, double y)
        {
            var point = new Point(x, y);
            // Returns this point when the coordinate falls inside it, and null otherwise.
            if (contains(point))
                return this;
            return null;
        }
        public override IShape _shape()
        {
            // The rectangle is given by its center, width, height and a rotation of 0.
            return new _RectangleShape(_rectangle().center.x, _rectangle().center.y, _rectangle().width, _rectangle().height, 0);
        }
        protected GrapeCity.DataVisualization.Options.IColorOption _backgroundColor(IRenderContext context)
        {
            var color = _getStyleBackgroundColor();
            // Without a selection in the plot area, the plain style color is used.
            if (!context.hasSelectionInPlotArea)
            {
                return color;
            }
            if (_isSelected())
            {
                // A selected style color replaces the base color, and a background color from the
                // API selected style overrides both.
                var selectedColor = _getSelectedStyleBackgroundColor();
                if (selectedColor != null)
                    color = selectedColor;
                var apiSelectedStyle = context.apiSelectedStyle;
                if (apiSelectedStyle != null && apiSelectedStyle.backgroundColor != null)
                    color = apiSelectedStyle.backgroundColor;
            }
            else
            {
                // Unselected points take the unselected style color when one is set.
                var unselectedColor = _getUnselectedStyleBackgroundColor();
                if (unselectedColor != null)
                    color = unselectedColor;
            }
            return color;
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            ___backgroundShape = null;
        }
        protected IShape _buildCartesianBackgroundShape()
        {
            var xAxisView = _getCartesianGroupView()._xAxisView();
            var yAxisView = _getCartesianGroupView()._yAxisView();
            var minDistance = _getCartesianPlotView()._minDistanceInDimensionValues();
            // The band width in scale units is the minimum distance between dimension values, or 1
            // when that distance is unknown.
            double width = minDistance.HasValue ? minDistance.Value : 1;
            var xScaleValue = _getCartesianGroupView()._getXScaleValue(this);
            // The band runs half a width on each side of the point's scale value (0 if it has
            // none) and is clamped to the axis range. For example, value 3 with width 2 gives 2 to
            // 4, and an axis minimum of 2.5 makes it 2.5 to 4.
            double start = GrapeCity.DataVisualization.TypeScript.Math.max((xScaleValue.HasValue ? xScaleValue.Value : 0) - width * 0.5, xAxisView._scaleModel._minimum);
            double end = GrapeCity.DataVisualization.TypeScript.Math.min((xScaleValue.HasValue ? xScaleValue.Value : 0) + width * 0.5, xAxisView._scaleModel._maximum);
            double? x1, x2, y1, y2;
            // With swapped axes, the x band maps to pixel y, and the full y-axis range spans pixel
            // x.
            if (_swapAxes())
            {
                x1 = yAxisView._scaleModel._value(yAxisView._scaleModel._minimum);
                x2 = yAxisView._scaleModel._value(yAxisView._scaleModel._maximum);
                y1 = xAxisView._scaleModel._value(start);
                y2 = xAxisView._scaleModel._value(end);
            }
            else
            {
                x1 = xAxisView._scaleModel._value(start);
                x2 = xAxisView._scaleModel._value(end);
                y1 = yAxisView._scaleModel._value(yAxisView._scaleModel._minimum);
                y2 = yAxisView._scaleModel._value(yAxisView._scaleModel._maximum);
            }
            // If any scale conversion yields no value, no shape is built.
            if (!x1.HasValue || !x2.HasValue || !y1.HasValue || !y2.HasValue)
            {
                return null;
            }
            // The center is the midpoint of each pair, and abs keeps width and height positive
            // whichever end maps to the smaller pixel.
            return new _RectangleShape((x1.Value + x2.Value) / 2, (y1.Value + y2.Value) / 2, GrapeCity.DataVisualization.TypeScript.Math.abs(x2.Value - x1.Value), GrapeCity.DataVisualization.TypeScript.Math.abs(y2.Value - y1.Value), 0);
        }
    }
}
