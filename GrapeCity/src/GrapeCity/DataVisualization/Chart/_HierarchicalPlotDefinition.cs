/*
 * Abstract base for hierarchical plot kinds. It wires the hierarchical data, encodings and
 * legend-symbol builders into the base plot definition, then caches typed shortcuts to the first
 * detail and value encodings. The empty encodings definition it supplies has empty lists and null
 * single encodings, which leaves both shortcuts null. _getDataModelType returns "Hierarchy" for
 * every subclass.
 */
using System;
using System.Collections.Generic;
using _Array = System.Array;
using _String = System.String;
using _Function = System.Func<object[], object>;
using _Error = System.Exception;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _HierarchicalPlotDefinition : _BasePlotDefinition<IHierarchicalEncodingsDefinition>, IHierarchicalPlotDefinition
    {
        /// <summary>
        /// Hierarchical plots share the hierarchical data builder, encodings and legend symbol;
        /// each kind brings its own view builder. The first detail and value encodings are read
        /// as soon as the base has built the encodings.
        /// </summary>
        public _HierarchicalPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotViewBuilder plotViewBuilder)
            : base(layoutDefinition, schema, option, plotViewBuilder, new _HierarchicalPlotDataBuilder(), new _HierarchicalEncodingsDefinitionBuilder(), new _HierarchicalLegendSymbolViewBuilder())
        {
            // Runs after the base constructor and reads _encodingsDefinition, so subclass
            // constructor bodies already see both shortcuts filled.
            _buildEncodings();
        }

        /// <summary>
        /// Stays null unless the first value definition is an aggregate one, so callers of
        /// _valueDefinition must handle null; the detail shortcut below behaves the same way.
        /// </summary>
        private IAggregateValueEncodingDefinition __valueDefinition;
        public IAggregateValueEncodingDefinition _valueDefinition()
        {
            return this.__valueDefinition;
        }
        private IHierarchicalDetailEncodingDefinition __detailDefinition;
        public IHierarchicalDetailEncodingDefinition _detailDefinition()
        {
            return this.__detailDefinition;
        }

        protected override IHierarchicalEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            return new _HierarchicalEncodingsDefinition(detailEncodingDefinitions: new List<IDetailEncodingDefinition> { }, valueEncodingDefinitions: new List<IValueEncodingDefinition> { }, colorEncodingDefinition: null, shapeEncodingDefinition: null, sizeEncodingDefinition: null, backgroundColorEncodingDefinition: null, lightnessEncodingDefinition: null, textEncodingDefinitions: new List<IContentEncodingDefinition> { }, tooltipEncodingDefinitions: new List<IContentEncodingDefinition> { });
        }
        /// <summary>
        /// Inspects only the first entry of each list and casts it only when it has the expected
        /// type. If the first detail definition is of another type, the detail shortcut stays null
        /// even when later entries would match. The fields are never cleared, so a second call with
        /// empty lists keeps the earlier values.
        /// </summary>
        protected void _buildEncodings()
        {
            IHierarchicalEncodingsDefinition info = this._encodingsDefinition;
            if (info._detailEncodingDefinitions != null && info._detailEncodingDefinitions.Count > 0)
            {
                IDetailEncodingDefinition firstDetailDefinition = ArrayExtension.get(info._detailEncodingDefinitions, 0);
                if (firstDetailDefinition is IHierarchicalDetailEncodingDefinition)
                {
                    this.__detailDefinition = firstDetailDefinition as IHierarchicalDetailEncodingDefinition;
                }
            }
            if (info._valueEncodingDefinitions != null && info._valueEncodingDefinitions.Count > 0)
            {
                IValueEncodingDefinition firstValueDefinition = ArrayExtension.get(info._valueEncodingDefinitions, 0);
                if (firstValueDefinition is IAggregateValueEncodingDefinition)
                {
                    this.__valueDefinition = firstValueDefinition as IAggregateValueEncodingDefinition;
                }
            }
        }
        public override IQueryInterface queryInterface(string name)
        {
            return base.queryInterface(name);
        }
        public override string _getDataModelType()
        {
            return "Hierarchy";
        }
    }
}
