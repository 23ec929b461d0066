/*
 * Builds a color legend definition for cartesian plots whose color field path starts with the
 * keyword in valuesNameKeyword. _buildLegendDefinition checks the plot type, legend type, field
 * and context, then splits the field path into segments separated by ">". When the first segment
 * is the keyword, it drops that segment and resolves the remaining names to data field definitions
 * through CollectDataFieldDefinitions. Those fields, the value encodings and a sort definition
 * built from the color option are wrapped in a _ValuesNameLegendEncodingDefinition. In every other
 * case the method returns null.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
    {
        /// <summary>
        /// Shared instance, set up by the parameterless constructor with its plugin name, type and
        /// priority.
        /// </summary>
        public static readonly _ValuesNameLegendEncodingDefinitionBuilder _defaultPlugin = new _ValuesNameLegendEncodingDefinitionBuilder();

        /// <summary>
        /// Assigned only in the constructor and compared with the first path segment using string
        /// equality, after that segment has been trimmed and normalized.
        /// </summary>
        private readonly string valuesNameKeyword;
        /// <summary>
        /// Each part is trimmed and then normalized in place, so the returned list has one entry
        /// per "&gt;"-separated segment; for example "VALUESNAME &gt; Sales" splits into two parts
        /// whose surrounding spaces are removed.
        /// </summary>
        private List<string> SplitFieldPath(string fieldPath)
        {
            List<string> parts = _EscapedCharacterStringUtility._split(fieldPath, ">");
            for (int index = 0; index < parts.Count; index++)
            {
                string part = _EscapedCharacterStringUtility._trim(parts.get(index));
                parts.set(index, _EscapedCharacterStringUtility._normalize(part));
            }
            return parts;
        }
        /// <summary>
        /// Returns null when fieldNames is null or empty, otherwise a list that may be empty.
        /// Matching detail fields come first, in detail order, followed by matches from either the
        /// hierarchical category groupings or the value encodings' x fields, never both.
        /// </summary>
        private List<IDataFieldDefinition> CollectDataFieldDefinitions(List<string> fieldNames, List<IDetailEncodingDefinition> detailEncodings, ICategoryEncodingDefinition categoryEncoding, List<IValueEncodingDefinition> valueEncodings)
        {
            List<IDataFieldDefinition> fields = default(List<IDataFieldDefinition>);
            if (fieldNames != null && fieldNames.Count > 0)
            {
                // Only single-field detail encodings can match, and a match means the field name
                // appears in fieldNames exactly.
                System.Func<IDetailEncodingDefinition, bool> matchesFieldNames = (IDetailEncodingDefinition detail) =>
                    detail is ISingleDataFieldDetailEncodingDefinition
                    && fieldNames.indexOf((detail as ISingleDataFieldDetailEncodingDefinition)._dataFieldDefinition._dataField._name) != -1;
                System.Func<IDetailEncodingDefinition, IDataFieldDefinition> selectDataField = (IDetailEncodingDefinition detail) => (detail as ISingleDataFieldDetailEncodingDefinition)._dataFieldDefinition;

                fields = detailEncodings.filter(matchesFieldNames).map(selectDataField);
                // When the category is hierarchical, every grouping whose field name is listed is
                // appended, and the value encodings' x fields are not consulted at all.
                if (categoryEncoding is IHierarchicalCategoryEncodingDefinition)
                {
                    foreach (IDataFieldGroupingDefinition grouping in (categoryEncoding as IHierarchicalCategoryEncodingDefinition)._hierarchicalGroupingDefinitions)
                    {
                        if (fieldNames.indexOf(grouping._dataFieldDefinition._dataField._name) != -1)
                        {
                            fields.push(grouping._dataFieldDefinition);
                        }
                    }
                }
                else
                {
                    // Value encodings are skipped if they are not xy encodings, have no x field
                    // encoding, have no x field, or have an x field name that is not listed. The
                    // break stops the loop at the first match, so at most one x field is added.
                    foreach (IValueEncodingDefinition valueEncoding in valueEncodings)
                    {
                        IXFieldEncodingDefinition xFieldEncoding = null;
                        if (valueEncoding is IXyValueEncodingDefinition)
                        {
                            xFieldEncoding = (valueEncoding as IXyValueEncodingDefinition)._getXFieldEncodingDefinition();
                        }
                        if (xFieldEncoding == null)
                        {
                            continue;
                        }
                        if (xFieldEncoding._getXDataFieldDefinition() == null)
                        {
                            continue;
                        }
                        if (fieldNames.indexOf(xFieldEncoding._getXDataFieldDefinition()._dataField._name) == -1)
                        {
                            continue;
                        }
                        fields.push(xFieldEncoding._getXDataFieldDefinition());
                        break;
                    }

                }
                return fields;
            }
            return null;
        }
        private string pluginName;
        private string pluginType;
        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            // Declared up front and filled only once each guard below passes.
            System.Nullable<LegendType> legendType = default(System.Nullable<LegendType>);
            IColorEncodingOption colorOption = default(IColorEncodingOption);
            List<string> fieldPath = default(List<string>);
            List<IDetailEncodingDefinition> detailEncodings = default(List<IDetailEncodingDefinition>);
            ICartesianCategoryEncodingDefinition categoryEncoding = default(ICartesianCategoryEncodingDefinition);
            List<IValueEncodingDefinition> valueEncodings = default(List<IValueEncodingDefinition>);
            List<IDataFieldDefinition> dataFields = default(List<IDataFieldDefinition>);
            ISortDefinition sortDefinition = default(ISortDefinition);
            // Only _BaseCartesianPlotDefinition plots can produce this legend.
            if (plotDefinition is _BaseCartesianPlotDefinition)
            {
                // legendType is assigned inside the condition. All four checks must hold: a Color
                // legend type, a non-null field and a cartesian context.
                if ((legendType = _legendType(option)).HasValue
                && legendType.Value == LegendType.Color
                && option.field != null
                && context is ICartesianEncodingsDefinitionContext)
                {
                    colorOption = option as IColorEncodingOption;
                    ICartesianEncodingsDefinitionContext cartesianContext = context as ICartesianEncodingsDefinitionContext;
                    fieldPath = SplitFieldPath(option.field);
                    detailEncodings = cartesianContext._detailEncodingDefinitions;
                    categoryEncoding = cartesianContext._categoryEncodingDefinition;
                    valueEncodings = cartesianContext._valueEncodingDefinitions;
                    // Example: the field "VALUESNAME>Region" splits into ["VALUESNAME", "Region"],
                    // and shift leaves ["Region"]. A field of just "VALUESNAME" leaves an empty
                    // list, so CollectDataFieldDefinitions returns null.
                    if (fieldPath.Count > 0 && fieldPath.get(0) == valuesNameKeyword)
                    {
                        fieldPath.shift();
                        dataFields = CollectDataFieldDefinitions(fieldPath, detailEncodings, categoryEncoding, valueEncodings);
                        // The sort is built from the color option's sort against the plot's data
                        // schema, with both remaining arguments passed as null.
                        sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorOption.sort, (plotDefinition as _BaseCartesianPlotDefinition)._dataSchema, null, null);
                        // A null result and an empty list both lead to a new empty list, so the
                        // definition is never given null fields.
                        if (dataFields == null || dataFields.Count <= 0)
                            return new _ValuesNameLegendEncodingDefinition(plotDefinition as _BaseCartesianPlotDefinition, valueEncodings, new List<IDataFieldDefinition>(), sortDefinition, new _ValuesNameLegendBuilder(adopter));
                        else
                            return new _ValuesNameLegendEncodingDefinition(plotDefinition as _BaseCartesianPlotDefinition, valueEncodings, dataFields, sortDefinition, new _ValuesNameLegendBuilder(adopter));
                    }
                }
            }
            // Reached when the plot is not cartesian, a guard fails, or the first segment is not
            // the keyword.
            return null;
        }

        /// <summary>
        /// Sets the keyword, the plugin name and type, and a priority of 1.
        /// </summary>
        public _ValuesNameLegendEncodingDefinitionBuilder()
        {
            valuesNameKeyword = "VALUESNAME";
            PluginName = "ValuesNameLegend";
            PluginType = "LegendDefinitionBuilder";
            priority = 1d;
        }
        public string PluginName
        {
            get
            {
                return pluginName;
            }
            private set
            {
                pluginName = value;
            }
        }
        public string PluginType
        {
            get
            {
                return pluginType;
            }
            private set
            {
                pluginType = value;
            }
        }
        private double priorityValue;
        public double priority
        {
            get
            {
                return priorityValue;
            }
            private set
            {
                priorityValue = value;
            }
        }

        /// <summary>
        /// Lookup by string name: this instance is returned for "ILegendEncodingDefinitionBuilder"
        /// or "IPlugin", and null is returned for any other name.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendEncodingDefinitionBuilder")
            {
                return this;
            }
            else
            if (name == "IPlugin")
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }
}
