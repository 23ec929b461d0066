/*
 * Defines the abstract base view for line-style chart axes. It merges major tick labels with rows
 * of hierarchical group labels and creates the axis title, tick label, line and group label views.
 * It also turns the definition's size options into suggested dimensions. Group label rows are
 * built lazily on first request, by a depth-first walk over each category dimension's value
 * groups, and are cached per depth. The constructor sets up both caches, the axis line view and a
 * tick label layout policy, so these exist before any other member runs.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Components.Views;
using GrapeCity.DataVisualization.Components.Views.Line;
using GrapeCity.DataVisualization.Components.Functional;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Components.Views.Text;
using GrapeCity.DataVisualization.Chart.Components.Views.Rect;
using GrapeCity.DataVisualization.Chart.Components.Option;
using GrapeCity.DataVisualization.Chart.Options3D;
using GrapeCity.DataVisualization.Components;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>
        , ILineAxisView
        , ITickValueModelBuilder
        where TCoordinateSystemView : ICoordinateSystemView
    {
        #region _IBaseAxis

        /// <summary>
        /// Returns all labels the axis draws: the major tick labels first, then the group label
        /// rows.
        /// </summary>
        public override List<IAxisLabelView> _labelViews()
        {

            // Uses a copy of the major tick label list, so pushing group labels onto it leaves the
            // tick label collection unchanged.
            var result = _majorTickLabelViews().slice().asArray<IAxisLabelView>();

            // Rows are appended deepest level first. With group rows at depths 0, 1 and 2, the
            // result holds the tick labels, then all of row 2, then row 1, then row 0.
            foreach (var groupLabelivews in this._groupLabelViews().slice().reverse())
            {
                foreach (var groupLabelivew in groupLabelivews)
                {
                    result.push(groupLabelivew);
                }
            }

            return result;
        }

        #endregion _IBaseAxis

        #region private

        /// <summary>
        /// Builds the group label rows on first use. The result is a list indexed by tree depth,
        /// and each entry holds the labels found at that depth in traversal order.
        /// </summary>
        protected List<List<IAxisGroupLabelView>> _groupLabelViews()
        {
            // The cache counts as built only when it holds at least one row. With no category
            // dimensions it stays empty, so the build is tried again on every call.
            if (this._groupLabelViewsCache.Count == 0)
            {
                var dimensions = this._getDimensions();

                foreach (var dimension in dimensions)
                {
                    var categoryDimension = dimension as ICategoryDimension;

                    // Only category dimensions produce group labels; any other dimension is
                    // skipped.
                    if (categoryDimension == null)
                    {
                        continue;
                    }

                        List<IDataFieldDefinition> dataFieldDefinitions;

                    // Only the number of data field definitions is used below; it decides how a
                    // group without its own label at a level is shown.
                    if (dimension as IMultiDataFieldsDimension  != null)
                    {
                        dataFieldDefinitions = (dimension as IMultiDataFieldsDimension)._getDataFieldDefinitions().slice().reverse();
                    }
                    else
                    {
                        dataFieldDefinitions = new List<IDataFieldDefinition>();
                    }

                    // Walks the group tree depth-first from depth 0. The callback gets each group
                    // and its depth, and that depth picks both the label level and the target row.
                    _TreeNodeUtility._traverseDFS(categoryDimension._dimensionValueGroups(),
                    (group, d) =>
                    {
                        var index = d;

                        var uselabel = true;

                        DataValueType dataValueType;

                        string label;

                        // A group has its own label at this depth only when its level list reaches
                        // the depth and the stored level is not -1.
                        if (group._levels.Count > index && group._levels[index] > -1)
                        {
                            dataValueType = group._labelValues[index];
                            label = group._labels[index];
                        }

                        else
                        {
                            // With no data field definitions, a missing label becomes a single
                            // space and an unknown value. With data fields, the label is an empty
                            // string instead.
                            if (dataFieldDefinitions.Count == 0)
                            {
                                label = " ";
                                dataValueType = new DataValueType(BaseType.UnknownValue);
                            }
                            else
                            {
                                dataValueType = new DataValueType(BaseType.UnknownValue);

                                label = string.Empty;

                                uselabel = false;
                            }

                        }

                        var labelView = this._createGroupLabelView(label, dataValueType, group);

                        // Grows the row list until the current depth has a slot. If depth 2 is
                        // reached first on an empty cache, rows 0, 1 and 2 are all added.
                        while (_groupLabelViewsCache.Count <= index)
                        {
                            _groupLabelViewsCache.Add(new List<IAxisGroupLabelView>());
                        }
                        _groupLabelViewsCache[index].push(labelView);
                    }
                    , 0);
                }
            }
            return this._groupLabelViewsCache;
        }

        protected List<IAxisGroupGridLineView> _groupGridLineViews()
        {
            return this._groupGridLineViewsCache;
        }

        #endregion private

        #region methods

        #region protected

        /// <summary>
        /// Tick labels get the word-wrap separators from the axis label layout policy, so wrapping
        /// follows that policy.
        /// </summary>
        protected override IAxisTickLabelView _createAxisTickLabelView(string label,
            double tick,
            DataValueType value)
        {
            return new _LineAxisLabelView(this,
                label,
                tick,
                value,
                _axisLabelLayoutPolicy._wordWrapSeparators());
        }

        protected override IAxisTitleView _createTitleView()
        {
            var titleView = new _LineAxisTitleView(this);

            // Only vertical axes rotate the title: -90 degrees at the Near position, 90 at every
            // other position. Horizontal axes keep the title's default angle.
            switch (position)
            {
                case AxisPosition.Near:
                    {
                        if (this._orientation() == Orientation.Vertical)
                        {
                            titleView._setTextAngle(-90);
                        }
                    }
                    break;

                default:
                    {
                        if (this._orientation() == Orientation.Vertical)
                        {
                            titleView._setTextAngle(90);

                        }
                    }
                    break;

            }

            return titleView;
        }

        #endregion protected


        #region _IBaseAxis

        protected IAxisLineView _createAxisLineView()
        {
            return new _LineAxisLineView(this);
        }

        protected virtual IAxisGroupLabelView _createGroupLabelView(string label,
            DataValueType value,
            IDimensionValueGroup group)
        {
            return new _LineAxisGroupLabelView(this,
               label,
               value,
               group);
        }

        #endregion _BaseAxis

        #region ILineAxisView

        /// <summary>
        /// Picks the height to use. When both height and maxHeight are set, the smaller wins: with
        /// a view height of 400, height 50% gives 200 and maxHeight 150px caps it at 150. When only
        /// one is set, that one is used; when neither is, the full view height is returned.
        /// </summary>
        public double _getSuggestHeight(double viewHeight)
        {
            var forceMaxHeight = this._getForceMaxHeight(viewHeight);

            var forceHeight = this._getForceHeight(viewHeight);


            if (forceMaxHeight != null)
            {
                if (forceHeight != null)
                {
                    return Math.min(forceHeight, forceMaxHeight);
                }

                return forceMaxHeight.Value;
            }
            else
            {
                if (forceHeight != null)
                {
                    return forceHeight.Value;
                }

            }

            return viewHeight;
        }


        /// <summary>
        /// Returns null when maxHeight is unset or has a type other than pixel or percentage.
        /// </summary>
        public double? _getForceMaxHeight(double viewHeight)
        {
            double? r = null;

            if (this._definition._option.maxHeight != null)
            {

                var option = this._definition._option.maxHeight;

                switch (option.type)
                {
                    case (ValueOptionType.Pixel):
                        {
                            r = option.value;

                        }
                        break;

                    case (ValueOptionType.Percentage):
                        {
                            // The percentage value multiplies the view height directly, so 0.25 on
                            // a 400 view gives 100.
                            r = option.value * viewHeight;
                        }
                        break;
                }
            }
            return r;
        }

        /// <summary>
        /// Resolves the height option the same way as maxHeight: pixels as given, a percentage
        /// scaled by the view height, and null otherwise.
        /// </summary>
        public double? _getForceHeight(double viewHeight)
        {
            double? r = null;
            if (this._definition._option.height != null)
            {

                var option = this._definition._option.height;
                switch (option.type)
                {
                    case (ValueOptionType.Pixel):
                        {
                            r = option.value;

                        }
                        break;

                    case (ValueOptionType.Percentage):
                        {
                            r = option.value * viewHeight;
                        }
                        break;
                }
            }
            return r;
        }

        #endregion ILineAxisView

        /// <summary>
        /// Width version of the suggested height: the smaller of width and maxWidth when both are
        /// set, the one that is set otherwise, and the full view width when neither is.
        /// </summary>
        public double _getSuggestWidth(double viewWidth)
        {
            var forceMaxWidth = this._getForceMaxWidth(viewWidth);

            var forceWidth = this._getForceWidth(viewWidth);

            if (forceMaxWidth != null)
            {
                if (forceWidth != null)
                {
                    return Math.min(forceWidth, forceMaxWidth);
                }

                return forceMaxWidth.Value;
            }
            else
            {
                if (forceWidth != null)
                {
                    return forceWidth.Value;
                }

            }

            return viewWidth;
        }

        /// <summary>
        /// A pixel maxWidth is returned as is and a percentage is scaled by the view width. It is
        /// null when unset or of any other type.
        /// </summary>
        public double? _getForceMaxWidth(double viewWidth)
        {
            double? r = null;

            if (this._definition._option.maxWidth != null)
            {

                var option = this._definition._option.maxWidth;

                switch (option.type)
                {
                    case (ValueOptionType.Pixel):
                        {
                            r = option.value;

                        }
                        break;

                    case (ValueOptionType.Percentage):
                        {
                            r = option.value * viewWidth;
                        }
                        break;
                }
            }
            return r;
        }

        /// <summary>
        /// Same resolution for the width option; e.g. a percentage of 0.1 on a 600 view width gives
        /// 60.
        /// </summary>
        public double? _getForceWidth(double viewWidth)
        {
            double? r = null;

            if (this._definition._option.width != null)
            {

                var option = this._definition._option.width;

                switch (option.type)
                {
                    case ValueOptionType.Pixel:
                        {
                            r = option.value;

                        }
                        break;

                    case (ValueOptionType.Percentage):
                        {
                            r = option.value * viewWidth;
                        }
                        break;
                }
            }
            return r;
        }


        //AxisLine
        protected double _getAxisLineWidth()
        {
            // Returns the line's stroke width only when the axis line is shown and the width is
            // greater than 1. A null width, or one of 1 or less, yields 0, while a width of 3
            // yields 3.
            double? r = null;

            if (this._axisLine())
            {
                r = this._definition._option.lineStyle.strokeWidth;

                if (r != null && r > 1)
                {
                    return r.Value;
                }
            }

            return 0;

        }

        protected readonly double _emptyAxisHeight = 12;



        #endregion methods

        #region ctor

        /// <summary>
        /// The caches, the line view and the layout policy are all set here, so members that read
        /// them depend on this constructor having run.
        /// </summary>
        public _BaseLineAxisView(TCoordinateSystemView coordinateSystemView,
            IAxisDefinition axisDefinition)
            : base(coordinateSystemView, axisDefinition)
        {
            this._groupLabelViewsCache = new List<List<IAxisGroupLabelView>>();
            this._groupGridLineViewsCache = new List<IAxisGroupGridLineView>();


            this._lineView = this._createAxisLineView();

            this._hotspotStrokeWidth = 0;
            this._hotspotWidth = 0;

            this._offsetSide = 0;
            this._offsetCenter = 0;
            this._axisLabelHeightList = new List<double>();

            // The tick label layout policy comes from the built-in default builder collection,
            // selected with this axis and the definition's plugin options and plugin collection.
            this._tickLabelLayoutPolicy = _BuildInTickLabelLayoutPolicyBuilderCollection._defaultBuilders()
                ._tickLabelLayoutPolicy(this,
                _definition._option.plugins,
                _definition._pluginCollection);
        }

        #endregion ctor

        #region  implement:svg different

        /// <summary>
        /// Subclasses supply the concrete grid line view for a tick, major or minor, drawn from the
        /// start point to the end point.
        /// </summary>
        protected abstract IGridLineView _createGridLineView(double tick,
            bool isMajor,
            IPoint startPoint,
            IPoint endPoint);

        #endregion  implement:svg different

        #region field

        protected IRectangle _plotRectangle;

        /// <summary>
        /// Created once in the constructor and never replaced.
        /// </summary>
        protected readonly IAxisLineView _lineView;

        /// <summary>
        /// Holds axis label heights; it starts empty in the constructor.
        /// </summary>
        protected List<double> _axisLabelHeightList;


        /// <summary>
        /// Filled by _groupLabelViews: one row per tree depth of the category group hierarchy.
        /// </summary>
        private List<List<IAxisGroupLabelView>> _groupLabelViewsCache;

        /// <summary>
        /// Created empty in the constructor and returned unchanged by _groupGridLineViews.
        /// </summary>
        private List<IAxisGroupGridLineView> _groupGridLineViewsCache;

        private double _hotspotStrokeWidth;

        private double _hotspotWidth;

        private double _offsetSide;

        private double _offsetCenter;

        /// <summary>
        /// Built once in the constructor from the default builders and the definition's plugins.
        /// </summary>
        private readonly ITickLabelLayoutPolicy _tickLabelLayoutPolicy;

        #endregion field


    }
}
