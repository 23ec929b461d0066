/*
 * Abstract base for straight-line chart axes that gathers the labels shown along the axis and
 * works out how much room the axis may take. The constructor creates the axis line view and a tick
 * label layout policy chosen from the axis option's plugins. Group labels for category dimensions
 * are built lazily by a depth-first walk over each dimension's value groups, then merged after the
 * major tick labels. Suggested width and height come from the axis options, where each value is
 * either fixed pixels or a fraction of the available view size.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a axis view supports axis label and tick.
    /// </summary>
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView
        where TCoordinateSystemView : ICoordinateSystemView
    {
        #region axis line
        double axisLabelOffset = 0;
        double axisTitleOffset = 0;
        double labelSpacing = 0;
        double bottomMargin = 0;

        protected IRectangle _plotRectangle;

        protected readonly IAxisLineView _lineView;

        /// <summary>
        /// Cache of group label rows, which the builder fills through its Owner link;
        /// _groupLabelViews only rebuilds while this list is empty.
        /// </summary>
        readonly List<List<IAxisGroupLabelView>> groupLabelRows = new List<List<IAxisGroupLabelView>>();
        readonly List<IAxisGroupGridLineView> gridLineViewGroups = new List<IAxisGroupGridLineView>();

        readonly ITickLabelLayoutPolicy tickLabelLayoutPolicy;

        protected readonly double _emptyAxisHeight = 12;

        protected List<double> _axisLabelHeightList;

        public _BaseLineAxisView(TCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
            : base(coordinateSystemView, axisDefinition)
        {

            this._lineView = this._createAxisLineView();

            this.groupLabelRows = new List<List<IAxisGroupLabelView>>();
            this.gridLineViewGroups = new List<IAxisGroupGridLineView>();

            this._axisLabelHeightList = new List<double>();
            // Needs _definition, which the base constructor has already set, to read the plugin
            // options and plugin collection.
            this.tickLabelLayoutPolicy = _BuildInTickLabelLayoutPolicyBuilderCollection._defaultBuilders()._tickLabelLayoutPolicy(this, this._definition._option.plugins, this._definition._pluginCollection);
        }
        /// <summary>
        /// Combines the major tick labels with every group label row into one flat list.
        /// </summary>
        public override List<IAxisLabelView> _labelViews()
        {
            // slice copies the tick labels, so pushing group labels never changes the list
            // returned by _majorTickLabelViews.
            var items = this._majorTickLabelViews().slice().asArray<IAxisLabelView>();
            // Rows are appended in reverse order on a copy, leaving the cached rows untouched.
            // With rows [A, B] the result is tick labels, then B's labels, then A's labels.
            foreach (var groupLabels in this._groupLabelViews().slice().reverse())
            {
                foreach (var item in groupLabels)
                {
                    items.push(item);
                }
            }
            return items;
        }

        #endregion

        #region grouping

        protected List<List<IAxisGroupLabelView>> _groupLabelViews()
        {
            // The empty check is the cache test. If no dimension is a category dimension, nothing
            // is added, so the scan repeats on every call.
            if (this.groupLabelRows.Count == 0)
            {
                foreach (var dimension in this._getDimensions())
                {
                    if (dimension is ICategoryDimension)
                    {
                        var categoryValueDimension = dimension as ICategoryDimension;

                        var builder = new GroupLabelBuilder();
                        builder.Owner = this;

                        // Multi-field dimensions give a reversed copy of their data field
                        // definitions. Other category dimensions get an empty list.
                        var dataFieldDefinitions = dimension is IMultiDataFieldsDimension ? ((IMultiDataFieldsDimension)dimension)._getDataFieldDefinitions().slice().reverse() : new List<IDataFieldDefinition>();
                        builder.DataFields = dataFieldDefinitions;

                        // Walks the value group tree depth-first starting at depth 0, calling
                        // BuildGroupLabels for each group visited.
                        _TreeNodeUtility._traverseDFS(categoryValueDimension._dimensionValueGroups(), new _TreeNodeTraverseCallback<IDimensionValueGroup>(builder.BuildGroupLabels), 0);
                    }
                }
            }

            return this.groupLabelRows;
        }

        protected List<IAxisGroupGridLineView> _groupGridLineViews()
        {
            return this.gridLineViewGroups;
        }
        #endregion
        protected override IAxisTickLabelView _createAxisTickLabelView(string label, double tick, DataValueType value)
        {
            return new _LineAxisLabelView(this, label, tick, value, this._axisLabelLayoutPolicy._wordWrapSeparators());
        }
        protected override IAxisTitleView _createTitleView()
        {
            var view = new _LineAxisTitleView(this);
            // Only vertical axes rotate their title: -90 degrees on the near side, 90 degrees
            // otherwise. Horizontal titles keep their default angle.
            if (this._orientation() == Orientation.Vertical)
            {
                if (this.position == AxisPosition.Near)
                {
                    view._setTextAngle(-90);
                }
                else
                {
                    view._setTextAngle(90);
                }
            }
            return view;
        }
        #region axis line
        protected IAxisLineView _createAxisLineView()
        {
            return new _LineAxisLineView(this);
        }
        #endregion
        #region axis group label
        protected virtual IAxisGroupLabelView _createGroupLabelView(string label, DataValueType value, IDimensionValueGroup group)
        {
            return new _LineAxisGroupLabelView(this, label, value, group);
        }
        
        #endregion

        protected abstract IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint);

        /// <summary>
        /// When both a fixed and a maximum height are set, the smaller one wins. For example,
        /// height 200 px and maxHeight 50% with viewHeight 300 give min(200, 150) = 150. Otherwise
        /// whichever one is set is used, and with neither set the full viewHeight is returned.
        /// </summary>
        public double _getSuggestHeight(double viewHeight)
        {
            double? forceMaxHeight = this._getForceMaxHeight(viewHeight), forceHeight = this._getForceHeight(viewHeight);
            if (forceMaxHeight != null && forceHeight != null)
            {
                return GrapeCity.DataVisualization.TypeScript.Math.min(forceHeight, forceMaxHeight);
            }
            if (forceHeight != null)
            {
                return forceHeight.Value;
            }
            if (forceMaxHeight != null)
            {
                return forceMaxHeight.Value;
            }
            return viewHeight;
        }

        /// <summary>
        /// A percentage is multiplied directly by viewHeight, so the option value is a fraction:
        /// 0.5 with viewHeight 300 gives 150. Option types other than pixel or percentage give
        /// null, as if the option were unset.
        /// </summary>
        public double? _getForceMaxHeight(double viewHeight)
        {
            double? v = null;
            var maxHeight = this._definition._option.maxHeight;
            if (maxHeight != null)
            {
                if (maxHeight.type == ValueOptionType.Pixel)
                {
                    v = maxHeight.value;
                }
                else if (maxHeight.type == ValueOptionType.Percentage)
                {
                    v = maxHeight.value * viewHeight;
                }
            }
            return v;
        }

        /// <summary>
        /// Same conversion as _getForceMaxHeight, applied to the height option. A null result lets
        /// _getSuggestHeight fall back to the maximum height or the view height.
        /// </summary>
        public double? _getForceHeight(double viewHeight)
        {
            double? v = null;
            var height = this._definition._option.height;
            if (height != null)
            {
                if (height.type == ValueOptionType.Pixel)
                {
                    v = height.value;
                }
                else if (height.type == ValueOptionType.Percentage)
                {
                    v = height.value * viewHeight;
                }
            }
            return v;
        }

        /// <summary>
        /// Same rule as _getSuggestHeight along the other dimension: both set gives the smaller,
        /// one set gives that one, neither set gives viewWidth.
        /// </summary>
        public double _getSuggestWidth(double viewWidth)
        {
            double? forceMaxWidth = this._getForceMaxWidth(viewWidth), forceWidth = this._getForceWidth(viewWidth);
            if (forceMaxWidth != null && forceWidth != null)
            {
                return GrapeCity.DataVisualization.TypeScript.Math.min(forceWidth, forceMaxWidth);
            }
            if (forceWidth != null)
            {
                return forceWidth.Value;
            }
            if (forceMaxWidth != null)
            {
                return forceMaxWidth.Value;
            }
            return viewWidth;
        }

        /// <summary>
        /// A percentage maxWidth of 0.25 with viewWidth 400 gives 100. Other option types give
        /// null.
        /// </summary>
        public double? _getForceMaxWidth(double viewWidth)
        {
            double? v = null;
            var maxWidth = this._definition._option.maxWidth;
            if (maxWidth != null)
            {
                if (maxWidth.type == ValueOptionType.Pixel)
                {
                    v = maxWidth.value;
                }
                else if (maxWidth.type == ValueOptionType.Percentage)
                {
                    v = maxWidth.value * viewWidth;
                }
            }
            return v;
        }

        /// <summary>
        /// Pixel widths are returned as given, and percentages scale viewWidth.
        /// </summary>
        public double? _getForceWidth(double viewWidth)
        {
            double? v = null;
            var width = this._definition._option.width;
            if (width != null)
            {
                if (width.type == ValueOptionType.Pixel)
                {
                    v = width.value;
                }
                else if (width.type == ValueOptionType.Percentage)
                {
                    v = width.value * viewWidth;
                }
            }
            return v;
        }

        /// <summary>
        /// Gives the stroke width only when the axis line is shown and its width is greater than 1.
        /// A hidden line, a null width or a width of 1 or less all give 0.
        /// </summary>
        protected double _getAxisLineWidth()
        {
            if (!this._axisLine())
            {
                return 0;
            }
            double? value = this._definition._option.lineStyle.strokeWidth;
            if (value != null && value > 1)
            {
                return value.Value;
            }
            return 0;
        }
    }
}
