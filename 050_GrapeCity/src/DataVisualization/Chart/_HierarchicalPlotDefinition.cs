/*
 * Base class for hierarchy plots. It starts from an empty hierarchical encodings definition and
 * caches a typed view of its first value and first detail encoding. The data model type is
 * reported as "Hierarchy", and interface lookup goes straight to the base.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;



namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _HierarchicalPlotDefinition : _BasePlotDefinition<IHierarchicalEncodingsDefinition>, IHierarchicalPlotDefinition
    {
        private IAggregateValueEncodingDefinition _aggregateValueDefinition = default;
        public IAggregateValueEncodingDefinition _valueDefinition() => this._aggregateValueDefinition;

        private IHierarchicalDetailEncodingDefinition _hierarchicalDetailDefinition = default;
        public IHierarchicalDetailEncodingDefinition _detailDefinition() => this._hierarchicalDetailDefinition;

        /// <summary>
        /// The empty definition has empty lists for details, values, text and tooltips and null for
        /// the five single encodings, so _buildEncodings finds no entries and caches nothing.
        /// </summary>
        protected override IHierarchicalEncodingsDefinition _createEmptyEncodingsDefinition() => new _HierarchicalEncodingsDefinition(new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());

        /// <summary>
        /// Needs _encodingsDefinition to be set first. A first entry of the wrong type leaves the
        /// matching cached field unchanged, so it stays null unless an earlier call filled it.
        /// </summary>
        protected void _buildEncodings()
        {
            var encodings = this._encodingsDefinition;
            if (encodings._valueEncodingDefinitions != null && encodings._valueEncodingDefinitions.Count > 0)
            {
                var valueDefinition = encodings._valueEncodingDefinitions[0];
                if (valueDefinition is IAggregateValueEncodingDefinition)
                {
                    this._aggregateValueDefinition = valueDefinition as IAggregateValueEncodingDefinition;
                }
            }
            if (encodings._detailEncodingDefinitions != null && encodings._detailEncodingDefinitions.Count > 0)
            {
                var detailDefinition = encodings._detailEncodingDefinitions[0];
                if (detailDefinition is IHierarchicalDetailEncodingDefinition)
                {
                    this._hierarchicalDetailDefinition = detailDefinition as IHierarchicalDetailEncodingDefinition;
                }
            }
        }

        /// <summary>
        /// No names are handled here, so every lookup resolves through the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                default:
                    return base.queryInterface(name);
            }
        }

        /// <summary>
        /// Reports the data model type as "Hierarchy" for every hierarchical plot.
        /// </summary>
        public override string _getDataModelType() => "Hierarchy";
    }
}
