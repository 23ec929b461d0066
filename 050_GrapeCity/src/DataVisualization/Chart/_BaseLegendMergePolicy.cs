/*
 * Combines chart legend data models that describe the same encoding into merged models, for
 * subclasses that choose which merge steps to run and in what order. The protected helpers each
 * take a legend list and return a new list in which matching entries are replaced by one merged
 * model. They all judge a match through the same plot checks: equal data schema, and mostly also
 * plot type, legend symbol options, color iterator and color provider. Two helpers merge in a copy
 * of the list, while the linear and values-name helpers also remove absorbed entries from the
 * caller's list.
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
            // Works on a shallow copy, so the caller's list keeps its order and length.
            var mL = legends.slice();
            for (var i = 0; i < mL.Count; i++)
            {
                var a = mL[i];
                // A match must share the exact same plot definition object, not just an equal one,
                // and must pair a color legend with a shape legend in either order.
                var j = _NativeExtension._findIndex(mL, b =>
                    definitionEquals(a, b)
                    && a is ISingleLegendDataModel && b is ISingleLegendDataModel
                    && a is IItemizedLegendDataModel && b is IItemizedLegendDataModel
                    && _isPlotEquals(a._getDefinition()._plotDefinition, b._getDefinition()._plotDefinition)
                    && ((_LegendUtility._isType(a, LegendType.Color) && _LegendUtility._isType(b, LegendType.Shape))
                        || (_LegendUtility._isType(a, LegendType.Shape) && _LegendUtility._isType(b, LegendType.Color))));
                // The partner is folded into slot i and removed, so it cannot be paired again
                // later in the loop.
                if (j != -1)
                {
                    mL[i] = new _MergedValueLegendDataModel(a, mL[j]);
                    mL.splice(j, 1);
                }
            }
            return mL;
        }

        protected List<ILegendDataModel> _mergeSameTypeLegend(List<ILegendDataModel> legends)
        {
            var mL = legends.slice();
            // i only advances when nothing more can be merged, so the merged model left at slot i
            // is tested again and can absorb further partners. Example: three equal color legends
            // A, B, C become Merged(A,B), then Merged(Merged(A,B),C), and the list ends with one
            // entry.
            for (var i = 0; i < mL.Count;)
            {
                var a = mL[i];
                // Equal option priority means both models carry the same set of legend types, so a
                // color legend never merges here with a color-plus-shape one.
                var j = _NativeExtension._findIndex(mL, b => b != a && definitionEquals(a, b) && _optionPriority(a) == _optionPriority(b));
                if (j == -1)
                {
                    i++;
                    continue;
                }
                // If a matches none of these model kinds, it is left as is and the partner at j is
                // kept.
                switch (true)
                {
                    case var _ when a is _CustomValueDataPointItemizedLegendDataModel || a is _MergedCustomLegendDataModel: mL[i] = new _MergedCustomLegendDataModel(a, mL[j]); break;
                    case var _ when a is _RangeDataPointItemizedLegendDataModel || a is _MergedRangeLegendDataModel: mL[i] = new _MergedRangeLegendDataModel(a, mL[j]); break;
                    case var _ when a is _ValueDataPointItemizedLegendDataModel || a is _MergedValueLegendDataModel: mL[i] = new _MergedValueLegendDataModel(a, mL[j]); break;
                    default: i++; continue;
                }
                mL.splice(j, 1);
            }
            return mL;
        }

        /// <summary>
        /// Legend definitions must be equal and their plots must match on every plot-level check;
        /// _isPlotEquals is not part of this test.
        /// </summary>
        bool definitionEquals(ILegendDataModel a, ILegendDataModel b)
        {
            var aD = a._getDefinition();
            var bD = b._getDefinition();
            return aD.equalsWith(bD)
                && definitionEquals2(aD._plotDefinition, bD._plotDefinition)
                && _isPlotTypeEquals(aD._plotDefinition, bD._plotDefinition)
                && _isPlotLegendSymbolEquals(aD._plotDefinition, bD._plotDefinition)
                && _isPlotColorIteratorEquals(aD._plotDefinition, bD._plotDefinition)
                && _isPlotColorProviderEquals(aD._plotDefinition, bD._plotDefinition);
        }

        protected List<ILegendDataModel> _mergeLinearLegend(List<ILegendDataModel> legends)
        {
            // Entries are removed from the input list itself, so the caller sees it shrink.
            var mL = new List<ILegendDataModel>();
            for (var i = 0; i < legends.Count; i++)
            {
                ILegendDataModel merged = null;
                for (var j = i + 1; j < legends.Count;)
                {
                    // After the first match, later candidates are compared with the merged model's
                    // definition instead of the original entry's. Example: [L1, X, L2] where L1
                    // matches L2 gives [Merged(L1,L2), X].
                    var oLLM = merged ?? legends[i];
                    var cLLM = legends[j];
                    var o = oLLM._getDefinition();
                    var c = cLLM._getDefinition();
                    // Unlike the general definition check, plot type and legend symbol are not
                    // compared for linear legends.
                    if (oLLM is ILinearLegendDataModel && cLLM is ILinearLegendDataModel
                        && o.equalsWith(c)
                        && definitionEquals2(o._plotDefinition, c._plotDefinition)
                        && _isPlotColorIteratorEquals(o._plotDefinition, c._plotDefinition)
                        && _isPlotColorProviderEquals(o._plotDefinition, c._plotDefinition))
                    {
                        merged = new _MergedLinearLegendDataModel(oLLM, cLLM);
                        legends.splice(j, 1);
                    }
                    else
                    {
                        j++;
                    }
                }
                mL.push(merged ?? legends[i]);
            }
            return mL;
        }

        /// <summary>
        /// Builds a bit set of the legend types a model carries. Example: a merged color and shape
        /// model gives 1 | 2 = 3. A model that is neither single nor merged, or whose types are not
        /// listed, gives 0.
        /// </summary>
        int _optionPriority(ILegendDataModel a)
        {
            var optionsFlags = 0;
            var types = new List<LegendType>();
            if (a is ISingleLegendDataModel)
            {
                types.push((a as ISingleLegendDataModel)._definition._legendType);
            }
            else if (a is IMergedLegendDataModel)
            {
                types.push((a as IMergedLegendDataModel)._definitions.map(d => d._legendType).toArray());
            }

            foreach (var type in types)
            {
                switch (type)
                {
                    case LegendType.Color: optionsFlags |= 1; break;
                    case LegendType.Size: optionsFlags |= 4; break;
                    case LegendType.Shape: optionsFlags |= 2; break;
                    case LegendType.Overlay: optionsFlags |= 8; break;
                    case LegendType.BackgroundColor: optionsFlags |= 16; break;
                }
            }
            return optionsFlags;
        }

        /// <summary>
        /// Reference equality, not structural comparison.
        /// </summary>
        protected bool _isPlotEquals(IPlotDefinition a, IPlotDefinition b) => (a == b);

        bool definitionEquals2(IPlotDefinition a, IPlotDefinition b) => (a._dataSchema.equalsWith(b._dataSchema));

        protected bool _isPlotTypeEquals(IPlotDefinition a, IPlotDefinition b) => (a._getType() == b._getType());

        /// <summary>
        /// Only plotA's comparer is used, so the result relies on plotA's legend symbol view
        /// builder.
        /// </summary>
        protected bool _isPlotLegendSymbolEquals(IPlotDefinition plotA, IPlotDefinition plotB) => (plotA._legendSymbolViewBuilder._plotConfigOptionUsageEqualityComparer._equalsWith(plotA._plotConfigOption, plotB._plotConfigOption));

        protected bool _isPlotColorIteratorEquals(IPlotDefinition a, IPlotDefinition b)
        {
            var aCI = a.colorIterator();
            var bCI = b.colorIterator();
            // Two null iterators count as equal through the reference test, while exactly one null
            // makes the plots unequal.
            switch (true)
            {
                case var _ when aCI == bCI: return true;
                case var _ when aCI == null: break;
                case var _ when bCI == null: break;
                default: return aCI._equalsWith(bCI);
            }
            return false;
        }

        protected bool _isPlotColorProviderEquals(IPlotDefinition a, IPlotDefinition b)
        {
            var aCP = a._valueColorProvider;
            var bCP = b._valueColorProvider;
            // The same reference returns true at once; otherwise the shared comparer decides,
            // including when either provider is null.
            switch (true)
            {
                case var _ when aCP == bCP:
                case var _ when _ValueColorProviderEqualityComparer._valueColorProviderEqualityComparer._equalsWith(aCP, bCP): return true;
            }
            return false;
        }

        /// <summary>
        /// Same chaining and in-place removal as _mergeLinearLegend, but the match relies on shared
        /// value encodings rather than equal legend definitions.
        /// </summary>
        protected List<ILegendDataModel> _mergeValuesNameLegend(List<ILegendDataModel> legends)
        {
            var mL = new List<ILegendDataModel>();
            for (var i = 0; i < legends.Count; i++)
            {
                ILegendDataModel merged = null;
                for (var j = i + 1; j < legends.Count;)
                {
                    var oLLM = merged ?? legends[i];
                    var cLLM = legends[j];
                    var o = oLLM._getDefinition()._plotDefinition;
                    var c = cLLM._getDefinition()._plotDefinition;
                    if (_isPlotTypeEquals(o, c) && definitionEquals2(o, c) && _isPlotColorIteratorEquals(o, c) && _isPlotColorProviderEquals(o, c) && _isPlotLegendSymbolEquals(o, c) && valuesNameDefinitionEquals(oLLM, cLLM))
                    {
                        merged = new _MergedValuesNameLegendDataModel(oLLM, cLLM);
                        legends.splice(j, 1);
                    }
                    else
                    {
                        j++;
                    }
                }
                mL.push(merged ?? legends[i]);
            }
            return mL;
        }

        /// <summary>
        /// Gathers the definitions behind each side, one for a single model or all of them for a
        /// merged one, and succeeds when any pair matches. A model of any other kind contributes no
        /// definitions, so the result is false.
        /// </summary>
        bool valuesNameDefinitionEquals(ILegendDataModel a, ILegendDataModel b)
        {
            var aAD = new List<ILegendDefinition>();
            if (a is _ValuesNameDataPointItemizedLegendDataModel)
            {
                aAD.push((a as _ValuesNameDataPointItemizedLegendDataModel)._definition);
            }
            else if (a is _MergedValuesNameLegendDataModel)
            {
                aAD.push((a as _MergedValuesNameLegendDataModel)._definitions.toArray());
            }
            var bAD = new List<ILegendDefinition>();
            if (b is _ValuesNameDataPointItemizedLegendDataModel)
            {
                bAD.push((b as _ValuesNameDataPointItemizedLegendDataModel)._definition);
            }
            else if (b is _MergedValuesNameLegendDataModel)
            {
                bAD.push((b as _MergedValuesNameLegendDataModel)._definitions.toArray());
            }
            foreach (var aD in aAD)
            {
                foreach (var bD in bAD)
                {
                    if (definitionEquals(aD, bD)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Two values-name definitions match when at least one value encoding identifier appears in
        /// both. They must also either both lack data fields or share at least one equal data
        /// field.
        /// </summary>
        bool definitionEquals(ILegendDefinition a, ILegendDefinition b)
        {
            if (!(a is IValuesNameLegendEncodingDefinition)) return false;
            if (!(b is IValuesNameLegendEncodingDefinition)) return false;
            var aE = a as _ValuesNameLegendEncodingDefinition;
            var bE = b as _ValuesNameLegendEncodingDefinition;
            var found = false;
            foreach (var aV in aE._valueEncodingDefinitions)
            {
                foreach (var bV in bE._valueEncodingDefinitions)
                {
                    if (aV._getIdentifier() == bV._getIdentifier())
                    {
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }
            if (!found) return false;
            // Without this early return, two definitions with no data fields would never match,
            // because the loops below would not run.
            if (aE._dataFieldDefinitions.Count == 0 && bE._dataFieldDefinitions.Count == 0) return true;
            foreach (var aDF in aE._dataFieldDefinitions)
            {
                foreach (var bDF in bE._dataFieldDefinitions)
                {
                    if (aDF.equalsWith(bDF)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Answers only for the two policy interface names; any other name gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILegendMergePolicy": return this;
                case "ILegendMergePolicyBuilder": return this;
            }
            return null;
        }
    }
}
