/*
 * Pairs one data field with an aggregate kind to form a content encoding, and builds that encoding
 * from a content-encoding option. The builder splits the option's comma-separated field and label
 * strings and keeps only the first entry of each. It then asks the shared data-field builder to
 * resolve that field against the plot's data schema. Any failed step makes the builder return null
 * instead of a definition. Equality checks the base plot comparison, then the aggregate kind, then
 * the data field definitions.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateContentEncodingDefinition : _EncodingDefinition, IAggregateContentEncodingDefinition
    {
        public IDataFieldDefinition _dataFieldDefinition { get; private set; }
        public GrapeCity.DataVisualization.Options.Aggregate _aggregate { get; private set; }

        public _AggregateContentEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, GrapeCity.DataVisualization.Options.Aggregate aggregate)
            :base(plotDefinition)
        {
            this._dataFieldDefinition = dataFieldDefinition;
            this._aggregate = aggregate;
        }
        /// <summary>
        /// Definitions match only when the base check passes, the other implements
        /// IAggregateContentEncodingDefinition, the aggregate values are equal and the data field
        /// definitions are equal; the first mismatch returns false.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }
            if (!(definition is IAggregateContentEncodingDefinition))
            {
                return false;
            }
            var def = definition as IAggregateContentEncodingDefinition;
            if (this._aggregate != def._aggregate)
            {
                return false;
            }
            return this._dataFieldDefinition.equalsWith(def._dataFieldDefinition);
        }
    }

    public class _AggregateContentEncodingDefinitionBuilder : IContentEncodingDefinitionBuilder
    {
        /// <summary>
        /// Shared instance; the builder keeps no state, so one instance serves every call.
        /// </summary>
        public static readonly _AggregateContentEncodingDefinitionBuilder _contentEncodingDefinitionBuilder = new _AggregateContentEncodingDefinitionBuilder();

        public IContentEncodingDefinition _buildContentEncodingDefinition(IPlotDefinition plotDefinition, IContentEncodingOption option)
        {
            List<string> fields = null;
            List<string> labels = null;
            IDataFieldDefinition dataFieldDefinition = null;
            // A field that Functions.TypeOf does not report as "string" (for example a missing
            // value) yields null.
            if (Functions.TypeOf((DataValueType)option.field) != "string")
            {
                return null;
            }
            // Fields are split with the escape-aware splitter, while labels below use a plain
            // split, so the two lists follow different splitting rules.
            fields = _EscapedCharacterStringUtility._split(option.field, ",");
            if (option.label != null)
            {
                labels = option.label.split(",");
            }
            else
            {
                labels = new List<string>();
            }
            if (fields.Count <= 0)
            {
                return null;
            }
            var dataFieldDefinitionBuilder = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder;
            // Only index 0 is used: field "a,b" with label "x" resolves field "a" with label "x",
            // and "b" is ignored.
            var field = ArrayExtension.get(fields, 0);
            var dataSchema = plotDefinition._dataSchema;
            // Without labels, null is passed to the builder.
            string label = labels.Count > 0 ? ArrayExtension.get(labels, 0) : null;
            dataFieldDefinition = dataFieldDefinitionBuilder._buildDataFieldDefinition(field, dataSchema, label);
            if (dataFieldDefinition == null)
            {
                return null;
            }
            // The option's aggregate is converted with Aggregate.List given as the fallback value.
            return new _AggregateContentEncodingDefinition(plotDefinition, dataFieldDefinition, _NativeExtension._toNonNullEnum<GrapeCity.DataVisualization.Options.Aggregate>(option.aggregate, GrapeCity.DataVisualization.Options.Aggregate.List));
        }
    }
}
