/*
 * Combines the dimensions that several views attach to one axis into a single dimension with a
 * shared value range, scale type and ordered list of values. Views register dimensions through
 * _applyDimension and drop them through _removeDimension, and both clear three lazily filled
 * caches. _getMergedDimensions runs the registered dimensions through a merge policy and caches
 * the result; the range, count and value lists are all read from that merged list. Ordinal values
 * can also be arranged into a tree of groups keyed by each value's group keys.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedDimension : IMergedDimension, ILinearDimension, IDimension, IOrdinalDimension
    {
        /// <summary>
        /// View/dimension pairs as registered; _applyDimension keeps at most one entry per view,
        /// and this is the source for both merging and scale type.
        /// </summary>
        private readonly List<IViewDimension> _viewDimensions = new List<IViewDimension>();
        /// <summary>
        /// When set, this fixed scale type wins over any type computed from the registered
        /// dimensions.
        /// </summary>
        private readonly ValueScaleType? _valueScaleType;
        private readonly List<IConfigPluginOption> _pluginOptions;
        private readonly PluginCollection _pluginCollection;
        /// <summary>
        /// Range over merged dimensions that are ordinal or linear only, unlike _minMax, which also
        /// takes overlay dimensions into account.
        /// </summary>
        private IDataDomain _actualMinMax = null;
        private IDataDomain _minMax = null;
        /// <summary>
        /// Result of the merge policy; cleared together with both range caches whenever the
        /// registered dimensions change.
        /// </summary>
        private List<IDimension> _mergedDimensionsCache = null;
        /// <summary>
        /// Ordinal is tested first, so a dimension that is both ordinal and linear (this class, for
        /// one) contributes its index base and count: base 1 with 5 values gives 1..5. For linear
        /// and overlay dimensions a null bound only seeds an empty result and is skipped
        /// afterwards, so bounds [null, 4] and [2, 9] give 2..9. An empty array yields a domain
        /// with both bounds null.
        /// </summary>
        protected IDataDomain _calculateDimensionsMinMax(IDimension[] dimensions)
        {
            double? min = null, max = null;
            foreach (var dimension in dimensions)
            {
                if (dimension is IOrdinalDimension od)
                {
                    var dmin = od._indexBase();
                    if (min == null || min > dmin)
                        min = dmin;
                    var dmax = od._count();
                    if (max == null || max < dmax)
                        max = dmax;
                }
                else if (dimension is ILinearDimension ld)
                {
                    var dmin = ld._min();
                    if (min == null)
                        min = dmin;
                    else if (dmin != null && min > dmin)
                        min = dmin;
                    var dmax = ld._max();
                    if (max == null)
                        max = dmax;
                    else if (dmax != null && max < dmax)
                        max = dmax;
                }
                else if (dimension is IOverlayDimension om)
                {
                    var omin = om._overlayMin();
                    if (min == null)
                        min = omin;
                    else if (omin != null && min > omin)
                        min = omin;
                    var omax = om._overlayMax();
                    if (max == null)
                        max = omax;
                    else if (omax != null && max < omax)
                        max = omax;
                }
            }
            return new _DataDomain(min, max);
        }
        /// <summary>
        /// Priority is Linear, then Logarithmic, then Date, then Ordinal, so one logarithmic and
        /// one linear dimension give Linear. A linear dimension reporting any other scale type sets
        /// no flag, and an empty input falls back to Linear.
        /// </summary>
        protected ValueScaleType _calculateDimensionsValueScaleType(IViewDimension[] viewDimensions)
        {
            var hasOrdinal = false;
            var hasLinear = false;
            var hasLogarithmic = false;
            var hasDate = false;
            foreach (var dimension in viewDimensions)
            {
                if (dimension._dimension is IOrdinalDimension)
                {
                    hasOrdinal = true;
                }
                else if (dimension._dimension is ILinearDimension d)
                {
                    var scaleType = d._scaleType();
                    if (scaleType == ValueScaleType.Logarithmic)
                        hasLogarithmic = true;
                    else if (scaleType == ValueScaleType.Date)
                        hasDate = true;
                    else if (scaleType == ValueScaleType.Linear)
                        hasLinear = true;
                }
            }
            if (hasLinear)
                return ValueScaleType.Linear;
            if (hasLogarithmic)
                return ValueScaleType.Logarithmic;
            if (hasDate)
                return ValueScaleType.Date;
            if (hasOrdinal)
                return ValueScaleType.Ordinal;
            return ValueScaleType.Linear;

        }
        /// <summary>
        /// The plugin options and collection are only used to pick a merge policy in
        /// _getMergedDimensions.
        /// </summary>
        public _MergedDimension(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection, ValueScaleType? valueScaleType = null)
        {
            this._pluginOptions = pluginOptions;
            this._pluginCollection = pluginCollection;
            this._valueScaleType = valueScaleType;
        }
        /// <summary>
        /// Overlay-only dimensions are dropped before the range is computed, so these bounds can be
        /// narrower than those of _min and _max.
        /// </summary>
        private IDataDomain _calculateMergedMinMax()
        {
            if (this._actualMinMax == null)
            {
                List<IDimension> dimensions = new List<IDimension>();
                var _filteredDimensions = this._getMergedDimensions();
                for (var i = 0; i < _filteredDimensions.Length; i++)
                {
                    var dimension = _filteredDimensions[i];
                    if (dimension is IOrdinalDimension || dimension is ILinearDimension)
                    {
                        dimensions.push(dimension);
                    }
                }
                this._actualMinMax = this._calculateDimensionsMinMax(dimensions.toArray());
            }
            return this._actualMinMax;
        }
        /// <summary>
        /// For each value the group keys are walked level by level, reusing an existing group with
        /// the same parent, depth and key; at the first miss the remaining levels are created as a
        /// chain. Example: value A with keys [x, y] creates x→y; value B with keys [x, z] finds x,
        /// misses y, and adds z under x. A value with no keys creates no group.
        /// </summary>
        private List<IDimensionValueGroup> _calculateDimensionValueGroups(List<IOrdinalDimensionValue> dimensionValues)
        {
            var dimensionValueGroups = new List<IDimensionValueGroup>();
            foreach (var dimensionValue in dimensionValues)
            {
                var dimensionValueGroupKeys = dimensionValue._dimensionValueGroupKeys;
                var count = dimensionValueGroupKeys.Count;
                var dimensionValueGroup = default(IDimensionValueGroup);

                for (var i = 0; i < count; i++)
                {
                    // Keys are compared with the data value equality comparer, not by reference,
                    // and the search starts at depth 0 across the whole forest.
                    var currDimensionValueGroup = _TreeNodeUtility._find(
                            dimensionValueGroups,
                            (tag, depth) => ((tag.parent == dimensionValueGroup)
                            && (i == depth)) && (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(tag.key, dimensionValueGroupKeys[i]._key)),
                            0);
                    if (currDimensionValueGroup != null)
                    {
                        dimensionValueGroup = currDimensionValueGroup;
                        continue;
                    }
                    // This loop advances the same i as the outer loop, so once it ends i equals
                    // count and the outer loop stops too.
                    for (; i < count; i++)
                    {
                        var newDimensionValueGroup = new _DimensionValueGroup(dimensionValueGroupKeys[i]._key, dimensionValueGroupKeys[i]._dataSlices, dimensionValueGroup);
                        if (i == count - 1)
                        {
                            // Only the deepest newly created group receives the value itself;
                            // intermediate groups hold only children.
                            newDimensionValueGroup._dimensionValues().push(dimensionValue);
                        }
                        if (dimensionValueGroup == null)
                        {
                            dimensionValueGroups.Add(newDimensionValueGroup);
                        }
                        else
                        {
                            dimensionValueGroup.children.push(newDimensionValueGroup);
                        }
                        dimensionValueGroup = newDimensionValueGroup;
                    }
                }
            }
            return dimensionValueGroups;
        }

        /// <summary>
        /// Uses the ordinal/linear-only range cached in _actualMinMax.
        /// </summary>
        public double? _getActualMin()
        {
            return this._calculateMergedMinMax()._min;
        }

        public double? _getActualMax()
        {
            return this._calculateMergedMinMax()._max;
        }

        /// <summary>
        /// _min and _max share one cached domain, filled on first use from every merged dimension,
        /// overlays included.
        /// </summary>
        public double? _min()
        {
            switch (0)
            {
                default:
                    if (this._minMax == null)
                    {
                        this._minMax = this._calculateDimensionsMinMax(this._getMergedDimensions());
                    }
                    return this._minMax._min;
            }
        }
        public double? _max()
        {
            switch (0)
            {
                default:
                    if (this._minMax == null)
                    {
                        this._minMax = this._calculateDimensionsMinMax(this._getMergedDimensions());
                    }
                    return this._minMax._max;
            }
        }
        /// <summary>
        /// The range is only derived from the merged dimensions, so both setters throw.
        /// </summary>
        public void _setMin(double? value)
        {
            switch (0)
            {
                default:
                    throw new Error("Method not implemented.");
            }
        }
        public void _setMax(double? value)
        {
            switch (0)
            {
                default:
                    throw new Error("Method not implemented.");
            }
        }
        /// <summary>
        /// Gives the same result as _getValueScaleType.
        /// </summary>
        public ValueScaleType _scaleType()
        {
            while (_valueScaleType != null)
                return _valueScaleType.Value;
            return this._getValueScaleType();
        }
        /// <summary>
        /// Non-ordinal values are filtered out before grouping, and the groups are rebuilt on every
        /// call.
        /// </summary>
        public List<IDimensionValueGroup> _dimensionValueGroups1()
        {
            switch (0)
            {
                default:
                    var dimensionValues = new List<IOrdinalDimensionValue>();
                    var dimensionValues_ = this._dimensionValues();
                    for (var i = 0; i < dimensionValues_.Length; i++)
                    {
                        var dimensionValue = dimensionValues_[i];
                        if (dimensionValue is IOrdinalDimensionValue)
                        {
                            dimensionValues.push(dimensionValue as IOrdinalDimensionValue);
                        }
                    }
                    return this._calculateDimensionValueGroups(dimensionValues);
            }
        }

        /// <summary>
        /// With index base 1 and count equal to the number of values, this dimension spans 1..count
        /// when it is itself merged as an ordinal dimension.
        /// </summary>
        public double _indexBase()
        {
            while (true)
            {
                return 1;
            }
        }
        /// <summary>
        /// Rebuilds the flattened value list on each call just to count it.
        /// </summary>
        public double _count()
        {
            while (true)
            {
                return this._dimensionValues().Length;
            }
        }
        /// <summary>
        /// Concatenates values in merged-dimension order and keeps duplicates that come from
        /// different dimensions.
        /// </summary>
        public IDimensionValue[] _dimensionValues()
        {
            switch (0)
            {
                default:
                    var dimensionValues = new List<IDimensionValue>();
                    var mergedDimensions = this._getMergedDimensions();
                    for (var i = 0; i < mergedDimensions.Length; i++)
                    {
                        var mergedDimension = mergedDimensions[i];
                        var mergedDimensionValues = mergedDimension._dimensionValues();
                        for (var j = 0; j < mergedDimensionValues.Length; j++)
                        {
                            var dimensionValue = mergedDimensionValues[j];
                            dimensionValues.push(dimensionValue);
                        }
                    }
                    return dimensionValues.toArray();
            }
        }
        /// <summary>
        /// Reads the registered view dimensions before merging, not the merged list.
        /// </summary>
        public ValueScaleType _getValueScaleType()
        {
            if (this._valueScaleType != null)
            {
                return this._valueScaleType.Value;
            }
            return this._calculateDimensionsValueScaleType(_viewDimensions.toArray());
        }
        /// <summary>
        /// Returns a copy, so callers cannot change the registered list.
        /// </summary>
        public IViewDimension[] _getViewDimensions()
        {
            var dimensions = this._viewDimensions;
            var dimensions_ = new IViewDimension[dimensions.Count];
            for (var i = 0; i < dimensions_.Length; i++)
            {
                dimensions_[i] = dimensions[i];
            }
            return dimensions_;
        }
        /// <summary>
        /// The built-in builders pick a policy from the dimensions and plugin settings; without one
        /// the default policy is used, and a null merge result is stored as an empty list. Each
        /// call returns a fresh array, so the cache is never exposed.
        /// </summary>
        public IDimension[] _getMergedDimensions()
        {
            switch (0)
            {
                default:
                    if (this._mergedDimensionsCache == null)
                    {
                        var dimensionsArray = _viewDimensions.map(d => d._dimension);

                        var dimensionMergePolicy = _BuildInDimensionMergePolicyBuilderCollection._defaultBuildInDimensionMergePolicyBuilders()
                            ._dimensionMergePolicy(dimensionsArray, this._pluginOptions, this._pluginCollection);

                        if (dimensionMergePolicy != null)
                        {
                            var mergedDimensions = dimensionMergePolicy._merge(dimensionsArray);
                            this._mergedDimensionsCache = mergedDimensions ?? new List<IDimension>();
                        }
                        else
                        {
                            this._mergedDimensionsCache = _DefaultDimensionMergePolicy._defaultDimensionMergePolicy._merge(dimensionsArray) ?? new List<IDimension>();
                        }
                    }
                    return this._mergedDimensionsCache.toArray();
            }
        }
        /// <summary>
        /// An existing entry for the same view is replaced whatever its dimension, so a view never
        /// holds two entries through this path. All caches are cleared because both the merge and
        /// the ranges depend on the list.
        /// </summary>
        public void _applyDimension(IView view, IDimension dimension)
        {
            var viewDimension = _NativeExtension._findIndex(this._viewDimensions, a => (a._view == view));
            if (viewDimension != -1)
            {
                ArrayExtension.set(this._viewDimensions, viewDimension, (IViewDimension)new _ViewDimension(view, dimension));
            }
            else
            {
                ArrayExtension.push(this._viewDimensions, new _ViewDimension(view, dimension));
            }
            this._minMax = null;
            this._mergedDimensionsCache = null;
            this._actualMinMax = null;
        }
        /// <summary>
        /// Both view and dimension must match; when nothing matches the method returns early and
        /// the caches stay valid.
        /// </summary>
        public void _removeDimension(IView view, IDimension dimension)
        {
            // while remove a view all his corresponding view dimensions will be removed one by one
            var viewDimension = _NativeExtension._findIndex(this._viewDimensions, a => (a._view == view) && (a._dimension == dimension));
            if (viewDimension < 0)
            {
                return;
            }
            ArrayExtension.splice(this._viewDimensions, viewDimension, 1);
            this._minMax = null;
            this._mergedDimensionsCache = null;
            this._actualMinMax = null;
        }
    }
}
