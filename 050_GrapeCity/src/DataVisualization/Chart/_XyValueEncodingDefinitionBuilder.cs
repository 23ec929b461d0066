/*
 * Builds an x-y value encoding from an option tagged as a fields option. Its comma-separated field
 * string names the x field first and the y field second, and labels and sort options are matched
 * to fields by position. The x field becomes an x-field encoding, which is nested inside the
 * returned x-y encoding along with the y field definition. An option of another type, fewer than
 * two fields, or a field that fails to resolve returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    [Implements(typeof(IValueEncodingDefinitionBuilder))]
    public class _XyValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _XyValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder =
                           new _XyValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(
            IPlotDefinition plotDefinition, IValueEncodingOption option)
        {
            if (option != null && option.type == "IFieldsValueEncodingOption")
            {
                IFieldsValueEncodingOption field = option as IFieldsValueEncodingOption;
                List<ISortEncodingOption> sortOptions = field.sort;
                List<string> fields = _EscapedCharacterStringUtility._split(field.field, ",");
                List<string> labels;
                if (field.label != null)
                    labels = StringExtension.split(field.label, ",");
                else
                    labels = new List<string>();

                // At least two names are needed. For example, "a,b,c" uses a as x and b as y, and
                // c is ignored.
                if (fields.Count > 1)
                {
                    IDataFieldDefinition xFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(
                        fields[0], plotDefinition._dataSchema,
                        labels.Count > 0 ? labels[0] : null);
                    if (xFieldDefinition != null)
                    {
                        // Sort option 0 applies to the x field, keyed by its data field name. With
                        // no sort options, the x encoding gets a null sort.
                        ISortDefinition xSortDefinition = null;
                        if (sortOptions != null && sortOptions.Count > 0)
                            xSortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                                sortOptions[0], plotDefinition._dataSchema, xFieldDefinition._dataField._name);
                        _XFieldEncodingDefinition xFieldEncodingDefinition = new _XFieldEncodingDefinition(
                            plotDefinition, xFieldDefinition as IDataFieldDefinition,  xSortDefinition,
                            field.excludeNulls);
                        // The x-field encoding is already built at this point, but it is dropped
                        // and null is returned if the y field fails to resolve.
                        var yFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(
                            fields[1], plotDefinition._dataSchema,
                            labels.Count > 1 ? labels[1] : null);
                        if (yFieldDefinition != null)
                        {
                            ISortDefinition ySortDefinition = null;
                            // The y sort needs a second sort option. For example, a single sort
                            // option sorts only the x field.
                            if (sortOptions != null && sortOptions.Count > 1)
                                ySortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                                    sortOptions[1], plotDefinition._dataSchema, yFieldDefinition._dataField._name);
                            // The same excludeNulls flag goes to both the nested x encoding and
                            // this outer x-y encoding.
                            return new _XyValueEncodingDefinition(
                                plotDefinition, xFieldEncodingDefinition, yFieldDefinition, ySortDefinition,
                                field.excludeNulls);
                        }
                    }
                }
            }
            return null;
        }
    }
}
