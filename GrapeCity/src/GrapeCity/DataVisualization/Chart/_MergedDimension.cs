/*
 * Merges the dimensions that several views contribute to one axis into a single dimension, which
 * can be read as linear (min, max, scale type) or as ordinal (index base, count, values, value
 * groups). Views register their dimension through _applyDimension and drop it through
 * _removeDimension, and each of these clears the cached results. _getMergedDimensions picks a
 * merge policy, caches its output, and is the source for values, counts and both data domains. The
 * domains are computed lazily and kept until the next change, while the scale type is recomputed
 * from the raw view dimensions on every call unless a fixed type was given.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedDimension : IMergedDimension, ILinearDimension, IDimension, IOrdinalDimension
    {
        /// <summary>
        /// One entry per view; _applyDimension replaces an existing entry for the same view instead
        /// of adding a second one.
        /// </summary>
        private readonly List<IViewDimension> viewDimensions;
        /// <summary>
        /// When set, this fixes the scale type and _calculateDimensionsValueScaleType is never
        /// consulted.
        /// </summary>
        private readonly ValueScaleType? valueScaleType;
        private readonly List<IConfigPluginOption> pluginOptions;
        private readonly PluginCollection pluginCollection;
        /// <summary>
        /// Domain over merged dimensions that are ordinal or linear only; null means not yet
        /// computed.
        /// </summary>
        private IDataDomain actualDataDomain;
        /// <summary>
        /// Domain over all merged dimensions, overlay dimensions included; null means not yet
        /// computed.
        /// </summary>
        private IDataDomain dataDomain;
        /// <summary>
        /// Output of the merge policy, cached until a view dimension is applied or removed.
        /// </summary>
        private List<IDimension> mergedDimensions;

        public _MergedDimension(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection, ValueScaleType? valueScaleType = null)
        {
            this.viewDimensions = new List<IViewDimension>();
            this.dataDomain = null;
            this.mergedDimensions = null;
            this.actualDataDomain = null;
            this.pluginOptions = pluginOptions;
            this.pluginCollection = pluginCollection;
            this.valueScaleType = valueScaleType;
        }

        /// <summary>
        /// Picks one scale type by fixed precedence: Linear wins over Logarithmic, which wins over
        /// Date, which wins over Ordinal. For example, one ordinal and one date dimension give
        /// Date. An empty array, or dimensions of neither kind, fall through to Linear.
        /// </summary>
        protected ValueScaleType _calculateDimensionsValueScaleType(IViewDimension[] viewDimensions)
        {
            bool hasOrdinal = false;
            bool hasLinear = false;
            bool hasLogarithmic = false;
            bool hasDate = false;

            for (int i = 0; i < viewDimensions.Length; i++)
            {
                IViewDimension viewDimension = viewDimensions[i];
                // The ordinal check comes first, so a dimension that is both ordinal and linear
                // counts only as ordinal.
                if (viewDimension._dimension is IOrdinalDimension)
                {
                    hasOrdinal = true;
                }
                else if (viewDimension._dimension is ILinearDimension linearDimension)
                {
                    if (linearDimension._scaleType() == ValueScaleType.Logarithmic)
                    {
                        hasLogarithmic = true;
                    }
                    else if (linearDimension._scaleType() == ValueScaleType.Date)
                    {
                        hasDate = true;
                    }
                    else if (linearDimension._scaleType() == ValueScaleType.Linear)
                    {
                        hasLinear = true;
                    }
                }
            }

            if (hasLinear)
            {
                return ValueScaleType.Linear;
            }

            if (hasLogarithmic)
            {
                return ValueScaleType.Logarithmic;
            }

            if (hasDate)
            {
                return ValueScaleType.Date;
            }

            if (hasOrdinal)
            {
                return ValueScaleType.Ordinal;
            }

            return ValueScaleType.Linear;
        }

        /// <summary>
        /// Widens a running min and max over each dimension by kind. Ordinal dimensions contribute
        /// their index base as a low bound and their count as a high bound, linear ones their
        /// _min/_max, and overlay ones their _overlayMin/_overlayMax. For example, an ordinal
        /// dimension with base 1 and count 5 plus a linear one spanning 0 to 3 yields 0 to 5. Other
        /// kinds are ignored, and an empty array gives a domain with both bounds null.
        /// </summary>
        protected IDataDomain _calculateDimensionsMinMax(IDimension[] dimensions)
        {
            double? min = null;
            double? max = null;
            for (int i = 0; i < dimensions.Length; i++)
            {
                IDimension dimension = dimensions[i];
                if (dimension is IOrdinalDimension ordinalDimension)
                {
                    double indexBase = ordinalDimension._indexBase();
                    double count = ordinalDimension._count();
                    if (!min.HasValue || indexBase < min)
                    {
                        min = indexBase;
                    }

                    if (!max.HasValue || count > max)
                    {
                        max = count;
                    }
                }
                else if (dimension is ILinearDimension linearDimension)
                {
                    double? linearMin = linearDimension._min();
                    double? linearMax = linearDimension._max();
                    // While min is still unset, the candidate is taken even if it is null, so a
                    // later dimension can still seed it.
                    if (!min.HasValue || (linearMin.HasValue && linearMin < min))
                    {
                        min = linearMin;
                    }

                    if (!max.HasValue || (linearMax.HasValue && linearMax > max))
                    {
                        max = linearMax;
                    }
                }
                else if (dimension is IOverlayDimension overlayDimension)
                {
                    double? overlayMin = overlayDimension._overlayMin();
                    double? overlayMax = overlayDimension._overlayMax();
                    if (!min.HasValue || (overlayMin.HasValue && overlayMin < min))
                    {
                        min = overlayMin;
                    }

                    if (!max.HasValue || (overlayMax.HasValue && overlayMax > max))
                    {
                        max = overlayMax;
                    }
                }
            }

            return new _DataDomain(min, max);
        }

        /// <summary>
        /// Filters out dimensions that are neither ordinal nor linear before the shared min/max
        /// pass, so overlay-only dimensions do not stretch this domain.
        /// </summary>
        private IDataDomain _getActualDataDomain()
        {
            if (this.actualDataDomain == null)
            {
                List<IDimension> dimensions = new List<IDimension>();
                IDimension[] merged = this._getMergedDimensions();
                for (int i = 0; i < merged.Length; i++)
                {
                    IDimension dimension = merged[i];
                    if (dimension is IOrdinalDimension || dimension is ILinearDimension)
                    {
                        dimensions.push(dimension);
                    }
                }

                this.actualDataDomain = this._calculateDimensionsMinMax(dimensions.toArray());
            }

            return this.actualDataDomain;
        }

        /// <summary>
        /// Builds a forest of groups from each value's chain of group keys, where depth i of the
        /// tree matches key i of the chain. For each value the existing tree is walked as far as
        /// the keys match, and the rest of the chain is then created under the last match. For
        /// example, values with keys [A, X] and then [A, Y] produce one root A with children X and
        /// Y.
        /// </summary>
        private List<IDimensionValueGroup> _buildDimensionValueGroups(List<IOrdinalDimensionValue> values)
        {
            List<IDimensionValueGroup> groups = new List<IDimensionValueGroup>();
            foreach (IOrdinalDimensionValue value in values)
            {
                List<IDimensionValueGroupKey> keys = value._dimensionValueGroupKeys;
                int count = keys.Count;
                IDimensionValueGroup parent = null;
                for (int i = 0; i < count; i++)
                {
                    // A match needs the same depth, the same parent and a key equal under the
                    // data-value comparer, so equal keys under different parents stay separate
                    // groups.
                    IDimensionValueGroup found = _TreeNodeUtility._find<IDimensionValueGroup>(groups, (group, depth) => depth == i && group.parent == parent && _DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(group.key, keys[i]._key), 0);
                    if (found != null)
                    {
                        parent = found;
                        if (i == count - 1 && found is _DimensionValueGroup foundGroup)
                        {
                            foundGroup._dimensionValues().push(value);
                        }

                        continue;
                    }

                    // This reuses i, so creation starts at the first unmatched depth and consumes
                    // the rest of the chain; the outer loop then ends because i has reached count.
                    for (; i < count; i++)
                    {
                        _DimensionValueGroup group = new _DimensionValueGroup(keys[i]._key, keys[i]._dataSlices, parent);
                        if (i == count - 1)
                        {
                            // Only the deepest group of a chain holds the value. A value whose
                            // chain already exists in full is attached to the existing deepest group.
                            group._dimensionValues().push(value);
                        }

                        // Only depth-0 groups go into the returned list; deeper ones are reachable
                        // only through their parent's children.
                        if (i == 0)
                        {
                            groups.push(group);
                        }

                        if (parent != null)
                        {
                            parent.children.push(group);
                        }

                        parent = group;
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Computes the full domain from all merged dimensions on first use and reuses it until a
        /// view dimension changes.
        /// </summary>
        public double? _min()
        {
            switch (true)
            {
                case true when this.dataDomain == null:
                    this.dataDomain = this._calculateDimensionsMinMax(this._getMergedDimensions());
                    break;
            }

            return this.dataDomain._min;
        }

        /// <summary>
        /// Shares the cached domain with _min, so whichever of the two is called first computes it
        /// for both.
        /// </summary>
        public double? _max()
        {
            switch (true)
            {
                case true when this.dataDomain == null:
                    this.dataDomain = this._calculateDimensionsMinMax(this._getMergedDimensions());
                    break;
            }

            return this.dataDomain._max;
        }

        public void _setMin(double? value)
        {
            throw new Error("Method not implemented.");
        }

        public void _setMax(double? value)
        {
            throw new Error("Method not implemented.");
        }

        public ValueScaleType _scaleType()
        {
            return this._getValueScaleType();
        }

        /// <summary>
        /// Keeps only ordinal values, in merged order, and groups them by their key chains;
        /// non-ordinal values are left out of every group.
        /// </summary>
        public List<IDimensionValueGroup> _dimensionValueGroups1()
        {
            List<IOrdinalDimensionValue> ordinalValues = new List<IOrdinalDimensionValue>();
            IDimensionValue[] values = this._dimensionValues();
            for (int i = 0; i < values.Length; i++)
            {
                IDimensionValue value = values[i];
                if (value is IOrdinalDimensionValue ordinalValue)
                {
                    ordinalValues.push(ordinalValue);
                }
            }

            return this._buildDimensionValueGroups(ordinalValues);
        }

        /// <summary>
        /// Ordinal positions start at 1, so as an ordinal dimension this spans 1 to _count().
        /// </summary>
        public double _indexBase()
        {
            return 1;
        }

        /// <summary>
        /// Counts values across all merged dimensions; this rebuilds the full value array on every
        /// call.
        /// </summary>
        public double _count()
        {
            return this._dimensionValues().Length;
        }

        /// <summary>
        /// Concatenates the values of the merged dimensions in merge-policy order, keeping
        /// duplicates, without caching the result.
        /// </summary>
        public IDimensionValue[] _dimensionValues()
        {
            List<IDimensionValue> result = new List<IDimensionValue>();
            IDimension[] merged = this._getMergedDimensions();
            for (int i = 0; i < merged.Length; i++)
            {
                IDimensionValue[] values = merged[i]._dimensionValues();
                for (int j = 0; j < values.Length; j++)
                {
                    IDimensionValue value = values[j];
                    result.push(value);
                }
            }

            return result.toArray();
        }

        /// <summary>
        /// Recomputed on each call from the unmerged view dimensions, which is why no cache for it
        /// is cleared on change.
        /// </summary>
        public ValueScaleType _getValueScaleType()
        {
            switch (true)
            {
                case true when this.valueScaleType != null:
                    return this.valueScaleType.Value;
            }

            return this._calculateDimensionsValueScaleType(this.viewDimensions.toArray());
        }

        public IViewDimension[] _getViewDimensions()
        {
            return this.viewDimensions.toArray();
        }

        /// <summary>
        /// Asks the built-in policy builders for a policy suited to these dimensions and this
        /// plugin setup, and falls back to the default policy when none applies. A null merge
        /// result is stored as an empty list, so callers always get an array.
        /// </summary>
        public IDimension[] _getMergedDimensions()
        {
            if (this.mergedDimensions == null)
            {
                List<IDimension> dimensions = this.viewDimensions.map(a => a._dimension);
                IDimensionMergePolicy mergePolicy = _BuildInDimensionMergePolicyBuilderCollection._defaultBuildInDimensionMergePolicyBuilders()._dimensionMergePolicy(dimensions, this.pluginOptions, this.pluginCollection);
                if (mergePolicy == null)
                {
                    mergePolicy = _DefaultDimensionMergePolicy._defaultDimensionMergePolicy;
                }

                List<IDimension> merged = mergePolicy._merge(dimensions);
                this.mergedDimensions = merged != null ? merged : new List<IDimension>();
            }

            return this.mergedDimensions.toArray();
        }

        /// <summary>
        /// Views are matched by reference, and each view keeps at most one dimension. All three
        /// caches are cleared because the merged set and both domains depend on the view list.
        /// </summary>
        public void _applyDimension(IView view, IDimension dimension)
        {
            int index = _NativeExtension._findIndex(this.viewDimensions, a => a._view == view);
            if (index != -1)
            {
                this.viewDimensions[index] = new _ViewDimension(view, dimension);
            }
            else
            {
                this.viewDimensions.push(new _ViewDimension(view, dimension));
            }

            this.dataDomain = null;
            this.mergedDimensions = null;
            this.actualDataDomain = null;
        }

        public void _removeDimension(IView view, IDimension dimension)
        {
            // Removal requires both the view and the exact dimension to match; a stale dimension
            // for a view leaves the list and the caches untouched.
            int index = _NativeExtension._findIndex(this.viewDimensions, a => a._view == view && a._dimension == dimension);
            if (index >= 0)
            {
                this.viewDimensions.splice(index, 1);
                this.dataDomain = null;
                this.mergedDimensions = null;
                this.actualDataDomain = null;
            }
        }

        /// <summary>
        /// Unlike _min, this bound ignores overlay-only dimensions.
        /// </summary>
        public double? _getActualMin()
        {
            return this._getActualDataDomain()._min;
        }

        public double? _getActualMax()
        {
            return this._getActualDataDomain()._max;
        }
    }
}
