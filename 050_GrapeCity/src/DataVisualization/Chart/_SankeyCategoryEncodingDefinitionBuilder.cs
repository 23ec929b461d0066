/*
 * Turns a category option whose field string names comma-separated fields into a Sankey category
 * encoding, taking the first field as the link source and the second as the target. Callers share
 * one static instance. A missing or empty field string yields null. In strict mode a wrong field
 * count throws. Otherwise too few fields, or a field the builder cannot make, yield null, and any
 * extra fields are ignored.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition>
    {
        public static readonly _SankeyCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _SankeyCategoryEncodingDefinitionBuilder();

        public ISankeyCategoryEncodingDefinition? _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option)
        {
            List<string> fieldList;

            IDataFieldDefinition?
                fromFieldDefinition, toFieldDefinition;

            if (option.field == null)
            {
                return null;
            }

            if (option.field.Length == 0)
            {
                return null;
            }

            fieldList = _EscapedCharacterStringUtility._split(option.field, ",");

            // Strict mode demands exactly two entries: "from,to" passes, while "from" or
            // "from,to,weight" throws an OptionError that carries the whole field string.
            if (_isStrictMode(option))
            {
                if (fieldList.Count != 2)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, option.field);
                }

                fromFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldList.get(0)!, plotDefinition._dataSchema, null);

                toFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldList.get(1)!, plotDefinition._dataSchema, null);

                return new _SankeyCategoryEncodingDefinition(plotDefinition, fromFieldDefinition, toFieldDefinition, option.excludeNulls, null, null);
            }

            // On the lenient path a single entry gives null, and for "a,b,c" only a and b are
            // used.
            if (fieldList.Count <= 1)
            {
                return null;
            }

            fromFieldDefinition = fieldList.get(0) != null ? _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldList.get(0)!, plotDefinition._dataSchema, null) : null;

            toFieldDefinition = fieldList.get(1) != null ? _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldList.get(1)!, plotDefinition._dataSchema, null) : null;

            // If the field builder returns null for either entry, no encoding is made at all
            // rather than one with a missing end.
            if (fromFieldDefinition == null)
            {
                return null;
            }

            if (toFieldDefinition == null)
            {
                return null;
            }

            return new _SankeyCategoryEncodingDefinition(plotDefinition, fromFieldDefinition, toFieldDefinition, option.excludeNulls, null, null);
        }

        private bool _isStrictMode(ICategoryEncodingOption option)
        {
            // The option is strict only when it implements IOptionStrictMode and its flag is set;
            // every other option takes the lenient path.
            return option is IOptionStrictMode strictMode && strictMode._strictMode;
        }
    }
}
