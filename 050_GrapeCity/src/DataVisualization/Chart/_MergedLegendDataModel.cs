/*
 * Combines two legend data models into one legend that covers both. Definitions from each side are
 * flattened into a single list, whether that side is already merged or a single model. The option
 * and adopter come from the first model, the label builders of both are chained, and their kind
 * flags are OR-ed together. Queries that need one definition, such as the visual type and the
 * color iterator, read the first entry in that list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _MergedLegendDataModel:IMergedLegendDataModel,ILegendDataModel,IQueryInterface,IColorLegend
    {
        public ILegendOption _option { get; private set; }
        public List<ILegendDefinition> _definitions { get; private set; }
        public ILegendAdopter _adopter { get; private set; }
        public _LegendLabelBuilder _labelBuilder { get; private set; }
        private int __kind;
        public _MergedLegendDataModel(ILegendDataModel a, ILegendDataModel b)
        {
            _definitions = new List<ILegendDefinition>();
            _definitions_push(a);
            _definitions_push(b);
            // Models that are neither merged nor single contribute no definitions.
            void _definitions_push(ILegendDataModel item)
            {
                if (item is IMergedLegendDataModel) ArrayExtension.push(_definitions, ArrayExtension.toArray((item as IMergedLegendDataModel)._definitions));
                else if (item is ISingleLegendDataModel) ArrayExtension.push(_definitions, new ILegendDefinition[] { (item as ISingleLegendDataModel)._definition });
            }

            _adopter = a._adopter;
            _option = a._option;
            _labelBuilder = new _LegendLabelBuilder();
            _labelBuilder._addLabelBuilder(a._labelBuilder);
            _labelBuilder._addLabelBuilder(b._labelBuilder);
            // Kind is a bit mask; for example, kinds 1 and 2 combine to 3.
            this.__kind = 0;
            _applyKind(a._kind());
            _applyKind(b._kind());
        }
        public void _applyKind(int kind)
        {
            this.__kind |= kind;
        }
        public int _kind()
        {
            return this.__kind;
        }
        public ILegendDefinition _getDefinition()
        {
            // Reads the first definition, which comes from model a whenever a contributed any.
            return ArrayExtension.@get(this._definitions, 0);
        }
        public string _visualType()
        {
            return this._getDefinition()._legendVisualType;
        }
        protected ILegendSymbolView _getLegendSymbol(ILegendDefinition definition)
        {
            return definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(definition._plotDefinition);
        }
        public bool _getAvailable()
        {
            return true;
        }
        public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView)
        {
            // Collects the plot definition of every merged legend definition, then keeps only the
            // plot views whose definition appears in that list.
            var plotDefinitions = ArrayExtension.map<IPlotDefinition, ILegendDefinition>(this._definitions, a => a._plotDefinition);
            return ArrayExtension.filter(plotAreaView._getPlotViews(), a => ArrayExtension.indexOf(plotDefinitions, a._getDefinition()) >= 0);
        }
        public void _refresh(IPlotAreaView plotAreaView)
        {
        }
        public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            IColorIterator iterator = ArrayExtension.@get(this._definitions, 0)._plotDefinition.colorIterator();
            // Falls back to the plot area's shared iterator when the first plot definition
            // supplies none.
            if (iterator == null) iterator = plotAreaView._colorIterator;
            return iterator;
        }
        public IQueryInterface queryInterface(string name)
        {
            // Exposes the color legend interface only when the utility classifies this model as a
            // color legend.
            if (name == "IColorLegend" && _LegendUtility._isType(this, LegendType.Color))
            {
                return this;
            }
            return null;
        }
    }
}
