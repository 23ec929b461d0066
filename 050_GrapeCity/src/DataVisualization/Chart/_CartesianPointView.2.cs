/*
 * Cartesian data points: this part builds the point's default tooltip template, its style model,
 * its x position, cross-line trackers, hit queries, its rectangular shape, its background color
 * under selection, and a background band covering the point's slot along the x axis.
 * _layoutContent clears the cached ___backgroundShape so that _buildCartesianBackgroundShape
 * results are not reused after the geometry changes. The methods read the plot, group and series
 * views for axes, scales and styles.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ICartesianPointModel, IPointModel, IWaterfallPointModel, IQueryShowTooltipModel, IShowTrackerViewModel, IShowViewModel, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IPointPathExpressionAdapter, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        protected override string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
            // tokenArray collects template lines, and nameArray records the field names they cover
            // so that aggregate fields already shown are not listed twice.
            var tokenArray = new List<string>();
            var nameArray = new List<string>();
            var categoryEncodingDefinition = this._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._getCartesianCategoryEncodingDefinition();

            if (categoryEncodingDefinition != null)
            {
                // The category name comes from the first hierarchical grouping, so that list must
                // have at least one entry.
                tokenArray.push("{xField.name}: {xField.value}");
                nameArray.push(categoryEncodingDefinition._hierarchicalGroupingDefinitions.get(0)._dataFieldDefinition._dataField._name);
            }
            // When g returns a definition, a detail-fields line is added and its field name is
            // recorded for the duplicate check below.
            var dataFieldDefinition = this.g();
            if (dataFieldDefinition != null)
            {
                tokenArray.push("{detailFields.name}: {detailFields.value}");
                nameArray.push(dataFieldDefinition._definition()._dataFieldDefinition._dataField._name);
            }
            // Only aggregate definitions add lines. For example, with x field Region and
            // aggregates on Region and Sales, only Sales gets a new line.
            foreach (var definition in contentDefinitions) {
                if (definition is IAggregateContentEncodingDefinition aggregate) {
                    var fieldName = aggregate._dataFieldDefinition._dataField._name;
                    if (!!nameArray.some((name) => name == fieldName)) {
                        continue;
                    }
                    var format = aggregate._dataFieldDefinition._format;
                    tokenArray.push(_EscapedCharacterStringUtility.getTemplateValueSection(fieldName, format, true));
                    nameArray.push(fieldName);
                }
            }
            // Each token goes on its own line. With no tokens the result is an empty string.
            return tokenArray.join("\n");
        }

        protected override _DataPointStyleOptionModel _createStyleModel()
        {

            // The model starts from the plot configuration's style, and the series style is then
            // merged into it.
            var model = new _DataPointStyleOptionModel(this._getDefinition()._plotConfigOption.style);
            var seriesDataModel = this._getCartesianSeriesView()._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(model, seriesDataModel._seriesStyle());
            return model;
        }

        public double _getXPos()
        {
            // Without a value set through _setXPos, the position falls back to the x value index
            // as a double.
            if (this.b == null)
            {
                var index = this._getXValueIndex();
                return (double)index;
            }
            return (double)this.b;
        }


        public void _setXPos(double value) { this.b = value; }




        public List<IOverlayItemView> _overlayItemViews()
        {
            return this.tdh;
        }
    

        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            // A new manager with a rectangle attachment agent is built on every call.
            return new AttachmentAgentManager(new _CartesianPointViewRectangleAttachmentAgent(this));
        }

        public bool _reversed()
        {
            // This requires the plot view to be an ICartesianPlotView.
            return (this._getPlotView() as ICartesianPlotView)._reversed();
        }

        public virtual List< ITracker> _tracker()
        {
            // One tracker is added for each configured option that yields one. Options that yield
            // null are skipped.
            var tracker = new List<ITracker>();
            foreach (var option in this._getDefinition()._plotConfigOption.trackers)
            {
                var tracker1 = this._getTrackerWithOption(option);
                if (tracker1 != null)
                {
                    tracker.push(tracker1);
                }
            }
            return tracker;
        }


        protected virtual ITracker _getTrackerWithOption(ITrackerOption option)
        {
            // Only CrossY produces a tracker. Every other type gives null.
            switch (option.type)
            {
                case TrackerType.CrossY:
                    var xAxisView = this._getCartesianGroupView()._xAxisView();
                    // A cross line needs a line axis to span, so other axis kinds give no tracker.
                    if (!(xAxisView is ILineAxisView)) return null;
                    var xAxis = xAxisView as ILineAxisView;
                    // With swapped axes the x axis runs vertically, so the line is horizontal
                    // through the point's vertical center. For example, top 40 and height 20 give
                    // cy = 50, drawn across the x axis plot rect's width.
                    if (this._swapAxes())
                    {
                        var cy = _rectangle().top + _rectangle().height / 2;
                        var from = new Point(xAxis._plotRect().left, cy);
                        var to = new Point(xAxis._plotRect().right, cy);
                        return new _CartesianTrackLine(option as ITrackLineOption, from, to, this._rectangle());
                    }
                    // Otherwise the line is vertical through the point's horizontal center and
                    // spans the x axis plot rect's height.
                    var cx = _rectangle().left + _rectangle().width / 2;
                    var from1 = new Point(cx, xAxis._plotRect().top);
                    var to1 = new Point(cx, xAxis._plotRect().bottom);
                    return new _CartesianTrackLine(option as ITrackLineOption, from1, to1, this._rectangle());
                default:
                    return null;
            }
        }

        public IShowTrackerViewModel _queryRelatedViewModel(double x, double y)
        {
            var point = new Point(x, y);
            // A hit returns this point itself as the tracker view model. A miss returns null.
            if (this.contains(point))
            {
                return this;
            }
            return null;
        }

        public override IShape _shape()
        {
            // The shape is centered on the point rectangle with its width and height, and 0 is
            // passed as the final argument.
            return new _RectangleShape(this._rectangle().center.x, this._rectangle().center.y, this._rectangle().width, this._rectangle().height, 0);
        }

        protected IColorOption _backgroundColor(IRenderContext context)
        {
            // The style color applies unless a selection exists in the plot area. In that case a
            // selected point takes its selected style color, and the API selected style overrides
            // that. An unselected point takes its unselected style color if one is set.
            IColorOption backgroundColor = this._getStyleBackgroundColor();
            if (context.hasSelectionInPlotArea)
            {
                if (this._isSelected())
                {
                    var selectedStyleBackgroundColor = this._getSelectedStyleBackgroundColor();
                    if (selectedStyleBackgroundColor != null)
                    {
                        backgroundColor = selectedStyleBackgroundColor;
                    }
                    var apiSelectStyle = context.apiSelectedStyle;
                    if (apiSelectStyle != null && apiSelectStyle.backgroundColor != null)
                    {
                        backgroundColor = apiSelectStyle.backgroundColor;
                    }
                }
                else
                {
                    var unselectedStyleBackgroundColor = this._getUnselectedStyleBackgroundColor();
                    if (unselectedStyleBackgroundColor != null)
                    {
                        backgroundColor = unselectedStyleBackgroundColor;
                    }
                }
            }
            return backgroundColor;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // The cached background shape is cleared after layout so the next build uses the new
            // geometry.
            this.___backgroundShape = null;
        }

        protected IShape _buildCartesianBackgroundShape()
        {
            var _xAxisView = this._getCartesianGroupView()._xAxisView();
            var yAxisView = this._getCartesianGroupView()._yAxisView();

            var minDistanceInDimensionValues = this._getCartesianPlotView()._minDistanceInDimensionValues();

            // A null minimum distance between dimension values defaults to a band width of 1.
            var distance = minDistanceInDimensionValues != null ? (double)minDistanceInDimensionValues : 1;

            var xValue = this._getCartesianGroupView()._getXScaleValue(this);

            // The band is the x value plus or minus half that distance, clamped to the axis scale.
            // With x value 3, distance 2 and axis 0–10, the band is 2–4. With x value 0, the lower
            // end −1 is clamped to 0. A null x value counts as 0.
            var min = Math.max((xValue != null ? (double)xValue : 0) - distance * 0.5, _xAxisView._scaleModel._minimum);
            var max = Math.min((xValue != null ? (double)xValue : 0) + distance * 0.5, _xAxisView._scaleModel._maximum);


            System.Nullable<double> minX;
            System.Nullable<double> maxX;
            System.Nullable<double> minY;
            System.Nullable<double> maxY;
            // When the axes are swapped, the band's x-axis range maps to the vertical extent and
            // the full y-axis range gives the horizontal extent.
            if (this._swapAxes())
            {
                minX = yAxisView._scaleModel._value(yAxisView._scaleModel._minimum);
                maxX = yAxisView._scaleModel._value(yAxisView._scaleModel._maximum);
                minY = _xAxisView._scaleModel._value(min);
                maxY = _xAxisView._scaleModel._value(max);
            }
            else
            {
                minX = _xAxisView._scaleModel._value(min);
                maxX = _xAxisView._scaleModel._value(max);
                minY = yAxisView._scaleModel._value(yAxisView._scaleModel._minimum);
                maxY = yAxisView._scaleModel._value(yAxisView._scaleModel._maximum);
            }
            // If any bound fails to map to a coordinate, no background shape is produced.
            if (minX == null || maxX == null || minY == null || maxY == null) return null;
            // The absolute value keeps the width and height positive when an axis maps in reverse.
            return new _RectangleShape(((double)minX + (double)maxX) / 2, ((double)minY + (double)maxY) / 2, Math.abs((double)maxX - (double)minX), Math.abs((double)maxY - (double)minY), 0);
        }


    }

}
