/*
 * Merges chart legend data models so that legends describing compatible plot data are shown
 * together. Subclasses supply _buildLegendMergePolicy and _merge, and the protected helpers do the
 * merging. _mergeColorShapeLegend pairs a color legend with a shape legend of the same plot.
 * _mergeSameTypeLegend folds legends whose type flags match, and _mergeLinearLegend and
 * _mergeValuesNameLegend chain compatible linear or values-name legends into one model. Each
 * helper wraps a match in a merged legend model and removes the absorbed entry from its list,
 * while the private predicates compare definitions, data schema, plot type, legend symbol options,
 * color iterator and value color provider.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseLegendMergePolicy : ILegendMergePolicyBuilder, IQueryInterface, ILegendMergePolicy
    {
        public abstract ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends);
        public abstract List<ILegendDataModel> _merge(List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher);

        protected List<ILegendDataModel> _mergeColorShapeLegend(List<ILegendDataModel> legends)
        {
            // Works on a copy, so the caller's list keeps its entries; partners are removed from
            // the copy only.
            var a = legends.slice();
            for (var i = 0; i < a.Count; i++)
            {
                var b = a[i];
                // The search covers the whole list, including entries before i.
                var c = _NativeExtension._findIndex(a, x => this._isColorShapeMergeable(b, x));
                if (c == -1)
                {
                    continue;
                }
                // The merged model replaces b in place and the partner is cut out, so each pair
                // becomes one entry; i then moves on and the merged entry is not tested again.
                a[i] = new _MergedValueLegendDataModel(b, a[c]);
                a.splice(c, 1);
            }

            return a;
        }


        protected List<ILegendDataModel> _mergeSameTypeLegend(List<ILegendDataModel> legends)
        {
            var i = 0;
            var r = legends.slice();
            // i only advances when entry i finds no partner or is of an unhandled kind; after a
            // merge the same slot is tested again, so any number of matching entries fold into
            // one. Each merge shortens r by one, which ends the loop. Example: three Color value
            // legends A, B, C give A+B at slot 0, then (A+B)+C at slot 0, leaving one entry.
            while (i < r.Count)
            {
                var s = r[i];
                // _isSameTypeMergeable rejects s itself by reference, so the search cannot return
                // i.
                var c = _NativeExtension._findIndex(r, x => this._isSameTypeMergeable(s, x));

                if (c == -1)
                {
                    i++;
                    continue;
                }

                // The merged wrapper follows the kind of the entry at i. Custom, range and value
                // legends each keep their own merged class. An entry of any other kind is left
                // as is and its partner is kept.
                if (r[i] is _CustomValueDataPointItemizedLegendDataModel || r[i] is _MergedCustomLegendDataModel)
                {
                    r[i] = new _MergedCustomLegendDataModel(s, r[c]);
                }
                else if (r[i] is _RangeDataPointItemizedLegendDataModel || r[i] is _MergedRangeLegendDataModel)
                {
                    r[i] = new _MergedRangeLegendDataModel(s, r[c]);
                }
                else if (r[i] is _ValueDataPointItemizedLegendDataModel || r[i] is _MergedValueLegendDataModel)
                {
                    r[i] = new _MergedValueLegendDataModel(s, r[c]);
                }
                else
                {
                    i++;
                    continue;
                }

                r.splice(c, 1);
            }

            return r;
        }

        /// <summary>
        /// True only for two itemized single legends that share the same plot definition object and
        /// pass _isLegendEquals, with one Color and the other Shape in either order.
        /// </summary>
        private bool _isColorShapeMergeable(ILegendDataModel a, ILegendDataModel b)
        {
            if (!this._isLegendEquals(a, b))
            {
                return false;
            }

            if (!(a is ISingleLegendDataModel) || !(b is ISingleLegendDataModel))
            {
                return false;
            }

            if (!(a is IItemizedLegendDataModel) || !(b is IItemizedLegendDataModel))
            {
                return false;
            }

            if (!this._isPlotEquals(a._getDefinition()._plotDefinition, b._getDefinition()._plotDefinition))
            {
                return false;
            }

            if (_LegendUtility._isType(a, LegendType.Color) && _LegendUtility._isType(b, LegendType.Shape))
            {
                return true;
            }

            if (!_LegendUtility._isType(a, LegendType.Shape))
            {
                return false;
            }

            return _LegendUtility._isType(b, LegendType.Color);
        }

        /// <summary>
        /// Requires two distinct objects with equal legends and the same set of legend types; for
        /// example a Color legend (flags 1) matches another Color legend but not a merged
        /// Color+Shape one (flags 3).
        /// </summary>
        private bool _isSameTypeMergeable(ILegendDataModel a, ILegendDataModel b)
        {
            if (a == b)
            {
                return false;
            }

            if (!this._isLegendEquals(a, b))
            {
                return false;
            }

            return this._getLegendTypeFlags(a) == this._getLegendTypeFlags(b);
        }


        /// <summary>
        /// All six checks must pass: legend definitions, data schema, plot type, legend symbol
        /// options, color iterator and value color provider; the first failing one returns false.
        /// </summary>
        private bool _isLegendEquals(ILegendDataModel a, ILegendDataModel b)
        {
            var i = a._getDefinition();
            var r = b._getDefinition();

            if (!i.equalsWith(r))
            {
                return false;
            }

            if (!this._isPlotDataSchemaEquals(i._plotDefinition, r._plotDefinition))
            {
                return false;
            }

            if (!_isPlotTypeEquals(i._plotDefinition, r._plotDefinition))
            {
                return false;
            }

            if (!_isPlotLegendSymbolEquals(i._plotDefinition, r._plotDefinition))
            {
                return false;
            }

            if (!_isPlotColorIteratorEquals(i._plotDefinition, r._plotDefinition))
            {
                return false;
            }

            if (!_isPlotColorProviderEquals(i._plotDefinition, r._plotDefinition))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Unlike the first two helpers, removes absorbed entries from the passed list itself
        /// rather than a copy, and returns a new list. Only the definition, data schema, color
        /// iterator and color provider are compared, not plot type or legend symbol.
        /// </summary>
        protected List<ILegendDataModel> _mergeLinearLegend(List<ILegendDataModel> legends)
        {
            var result = new List<ILegendDataModel>();
            for (var n = 0; n < legends.Count; n++)
            {
                var o = n + 1;
                _MergedLinearLegendDataModel merged = null;
                while (o < legends.Count)
                {
                    // Once a merge has happened, later candidates are compared against the merged
                    // model, so the chain grows: [L1, L2, X, L3] with X not linear gives
                    // [merged(merged(L1, L2), L3), X].
                    var current = merged ?? legends[n];
                    var other = legends[o];
                    var i = current._getDefinition();
                    var r = other._getDefinition();

                    if (current is ILinearLegendDataModel && other is ILinearLegendDataModel
                        && i.equalsWith(r)
                        && this._isPlotDataSchemaEquals(i._plotDefinition, r._plotDefinition)
                        && _isPlotColorIteratorEquals(i._plotDefinition, r._plotDefinition)
                        && _isPlotColorProviderEquals(i._plotDefinition, r._plotDefinition))
                    {
                        merged = new _MergedLinearLegendDataModel(current, other);
                        // o stays put because the splice shifts the next candidate into slot o.
                        legends.splice(o, 1);
                    }
                    else
                    {
                        o++;
                    }
                }
                result.push(merged ?? legends[n]);
            }
            return result;
        }

        /// <summary>
        /// Same scan as _mergeLinearLegend, also removing absorbed entries from the passed list,
        /// but it compares plot definitions only and uses the values-name check instead of legend
        /// definition equality.
        /// </summary>
        protected List<ILegendDataModel> _mergeValuesNameLegend(List<ILegendDataModel> legends)
        {
            var result = new List<ILegendDataModel>();
            for (var n = 0; n < legends.Count; n++)
            {
                var o = n + 1;
                _MergedValuesNameLegendDataModel merged = null;
                while (o < legends.Count)
                {
                    var current = merged ?? legends[n];
                    var other = legends[o];
                    var i = current._getDefinition()._plotDefinition;
                    var r = other._getDefinition()._plotDefinition;

                    if (_isPlotTypeEquals(i, r)
                        && this._isPlotDataSchemaEquals(i, r)
                        && _isPlotColorIteratorEquals(i, r)
                        && _isPlotColorProviderEquals(i, r)
                        && _isPlotLegendSymbolEquals(i, r)
                        && this._isValuesNameDataPointItemizedLegendEqual(current, other))
                    {
                        merged = new _MergedValuesNameLegendDataModel(current, other);
                        legends.splice(o, 1);
                    }
                    else
                    {
                        o++;
                    }
                }
                result.push(merged ?? legends[n]);
            }
            return result;
        }

        /// <summary>
        /// Builds a bit mask of the legend types a model carries: Color 1, Shape 2, Size 4, Overlay
        /// 8, BackgroundColor 16. A merged model contributes the type of every definition, so
        /// Color+Shape gives 3; repeated types add nothing, other types add no bit, and a model
        /// that is neither single nor merged gives 0.
        /// </summary>
        private int _getLegendTypeFlags(ILegendDataModel a)
        {
            var i = 0;
            var r = new List<LegendType>();
            if (a is ISingleLegendDataModel s)
            {
                r.push(s._definition._legendType);
            }
            else if (a is IMergedLegendDataModel m)
            {
                r.push(m._definitions.map(x => x._legendType).toArray());
            }
            
            foreach (var e in r)
            {
                switch (e)
                {
                    case LegendType.Color:
                        i |= 1;
                        break;
                    case LegendType.Shape:
                        i |= 2;
                        break;
                    case LegendType.Size:
                        i |= 4;
                        break;
                    case LegendType.Overlay:
                        i |= 8;
                        break;
                    case LegendType.BackgroundColor:
                        i |= 16;
                        break;
                }
            }
            return i;
        }

        /// <summary>
        /// Compares by reference, so two equal but separate plot definitions count as different.
        /// </summary>
        protected bool _isPlotEquals(IPlotDefinition a, IPlotDefinition b)
        {
            return a == b;
        }

        private bool _isPlotDataSchemaEquals(IPlotDefinition a, IPlotDefinition b)
        {
            return a._dataSchema.equalsWith(b._dataSchema);
        }

        protected bool _isPlotTypeEquals(IPlotDefinition a, IPlotDefinition b)
        {
            return a._getType() == b._getType();
        }

        protected bool _isPlotLegendSymbolEquals(IPlotDefinition plotA, IPlotDefinition plotB)
        {
            // The comparer is taken from plotA only and applied to both plots' config options.
            return plotA._legendSymbolViewBuilder._plotConfigOptionUsageEqualityComparer._equalsWith(plotA._plotConfigOption, plotB._plotConfigOption);
        }

        protected bool _isPlotColorIteratorEquals(IPlotDefinition a, IPlotDefinition b)
        {
            var i = a.colorIterator();
            var r = b.colorIterator();
            // The same object, including both null, counts as equal; exactly one null does not.
            if (i == r)
            {
                return true;
            }
            if (i == null || r == null)
            {
                return false;
            }
            return i._equalsWith(r);
        }

        protected bool _isPlotColorProviderEquals(IPlotDefinition a, IPlotDefinition b)
        {
            var r = a._valueColorProvider;
            var n = b._valueColorProvider;
            // Reference shortcut before falling back to the shared comparer.
            if (r == n)
            {
                return true;
            }
            return _ValueColorProviderEqualityComparer._valueColorProviderEqualityComparer._equalsWith(r, n);
        }

        /// <summary>
        /// Collects the definitions of each side: one for a single values-name legend, or all of
        /// them for a merged one. Any other model yields an empty list and so false. One matching
        /// pair of definitions is enough for true.
        /// </summary>
        private bool _isValuesNameDataPointItemizedLegendEqual(ILegendDataModel legendA, ILegendDataModel legendB)
        {
            var aNameDefs = new List<ILegendDefinition>();
            var bNameDefs = new List<ILegendDefinition>();
            if (legendA is _ValuesNameDataPointItemizedLegendDataModel value)
            {
                aNameDefs.push(value._definition);
            }
            else if (legendA is _MergedValuesNameLegendDataModel merged)
            {
                aNameDefs.push(merged._definitions.toArray());
            }

            if (legendB is _ValuesNameDataPointItemizedLegendDataModel value2)
            {
                bNameDefs.push(value2._definition);
            }
            else if (legendB is _MergedValuesNameLegendDataModel merged3)
            {
                bNameDefs.push(merged3._definitions.toArray());
            }

            foreach (var aDef in aNameDefs)
            {
                foreach (var bDef in bNameDefs)
                {
                    if (this._isValuesNameLegendDeepEqual(aDef, bDef))
                    {
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Both must implement the values-name interface. They match when they share at least one
        /// value encoding identifier and either both have no data fields or some field of a equals
        /// some field of b, so if only one side has fields the result is false.
        /// </summary>
        private bool _isValuesNameLegendDeepEqual(ILegendDefinition a, ILegendDefinition b)
        {
            if (!(a is IValuesNameLegendEncodingDefinition) || !(b is IValuesNameLegendEncodingDefinition))
            {
                return false;
            }

            var aDef = (a as _ValuesNameLegendEncodingDefinition);
            var bDef = (b as _ValuesNameLegendEncodingDefinition);

            bool foundValue = false;
            foreach (var valueA in aDef._valueEncodingDefinitions)
            {
                foreach (var valueB in bDef._valueEncodingDefinitions)
                {
                    if (valueA._getIdentifier() == valueB._getIdentifier())
                    {
                        foundValue = true;
                        break;
                    }
                }
                if (foundValue)
                {
                    break;
                }
            }

            if (foundValue == false)
            {
                return false;
            }

            if (aDef._dataFieldDefinitions.Count == 0 && bDef._dataFieldDefinitions.Count == 0)
            {
                return true;
            }

            foreach (var fieldA in aDef._dataFieldDefinitions)
            {
                foreach (var fieldB in bDef._dataFieldDefinitions)
                {
                    if (fieldA.equalsWith(fieldB))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns this instance for both the builder and the policy name, and null for any other
        /// name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendMergePolicyBuilder")
            {
                return this;
            }

            if (name == "ILegendMergePolicy")
            {
                return this;
            }

            return null;
        }
    }
}
