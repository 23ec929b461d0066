/*
 * Builds an xy value encoding from a fields option whose field string names an x field and a y
 * field, separated by a comma. Both names are resolved against the plot's data schema, and
 * optional labels and sort options are matched to them by position. The x field is wrapped in an x
 * field encoding, which becomes the dimension of the returned y encoding. Any missing or
 * unresolved piece yields null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _XyValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _XyValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            GrapeCity.DataVisualization.Options.IValueEncodingOption option
        )
        {
            if (option != default)
            {
                if (option.type == "IFieldsValueEncodingOption")
                {
                    var fieldsOption = (option as GrapeCity.DataVisualization.Options.IFieldsValueEncodingOption);

                    var sorts = fieldsOption.sort;
                    // Field names and labels are both split on commas and paired by index. For
                    // example, field "a,b" with label "A,B" gives x "a" labelled "A" and y "b"
                    // labelled "B"; with no label, both labels are left unset.
                    var xy = _EscapedCharacterStringUtility._split(fieldsOption.field, ",");
                    var xyLabels = fieldsOption.label != null ? GrapeCity.DataVisualization.TypeScript.StringExtension.split(fieldsOption.label, ",") : (new System.Collections.Generic.List<string>());

                    // Fewer than two names, such as a lone "a", returns null. Names after the
                    // second are ignored.
                    if (xy.Count > 1)
                    {
                        var _xField = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(xy, 0), plotDefinition._dataSchema, xyLabels.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(xyLabels, 0) : default);

                        if (_xField != default)
                        {
                            // Sort entry 0 applies to the x field and is built against that
                            // field's name. A null or empty sort list leaves the x sort null.
                            var _xSort = (sorts != null && sorts.Count > 0) != true ? (ISortDefinition)(default) : _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sorts, 0), plotDefinition._dataSchema, _xField._dataField._name, default);
                            var _yField = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(
                                GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(xy, 1), plotDefinition._dataSchema, xyLabels.Count > 1 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(xyLabels, 1) : default);

                            if (_yField != default)
                            {
                                // Sort entry 1 applies to the y field, so a single sort entry
                                // sorts only x.
                                var _ySort = (sorts != null && sorts.Count > 1) != true ? (ISortDefinition)(default) : _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sorts, 1), plotDefinition._dataSchema, _yField._dataField._name, default);

                                // Both encodings share the option's excludeNulls flag.
                                var _x = new _XFieldEncodingDefinition(
                                    plotDefinition,
                                    _xField,
                                    _xSort,
                                    fieldsOption.excludeNulls
                                );

                                var _y = new _XyValueEncodingDefinition(
                                    plotDefinition,
                                    _x,
                                    _yField,
                                    _ySort,
                                    fieldsOption.excludeNulls
                                );

                                return _y;
                            }
                        }
                    }
                }
            }

            return default;
        }
    }
}
