/*
 * Builds the dimension value for an X-field encoding. It matches any X-field definition and, if
 * asked, removes slices whose X value is null. It then returns a single dimension value holding
 * the List aggregate of the X field over the remaining slices.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _XFieldDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            // The first operand is always true, so the match depends only on the definition being
            // an X-field encoding definition.
            if ((!false || this is IDimensionValueBuilder)
                && valueEncodingDefinition is IXFieldEncodingDefinition)
            {
                return this;
            }

            return null;
        }

        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IXFieldEncodingDefinition)
            {
                var _xFieldEncodingDefinition = (valueEncodingDefinition as IXFieldEncodingDefinition);
                var result = new List<IDimensionValue>();

                if (_xFieldEncodingDefinition._getXDataFieldDefinition() == null)
                {
                    return result;
                }

                // Null filtering runs only when the definition asks for it. The filter comes from
                // the default built-in filter builders, is given the plot's plugin collection, and
                // is keyed on the X field name.
                if (_xFieldEncodingDefinition._excludeNulls)
                {
                    dataSlices = new _DataSlicesKeysFilter(_BuildInValueFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _xFieldEncodingDefinition._plotDefinition._pluginCollection),
                        new List<string> { _xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._name }
                    )._filter(dataSlices);
                }

                if (dataSlices._length <= 0)
                {
                    return result;
                }

                // All slices feed one value, so a non-empty result always has exactly one element.
                var x = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, _xFieldEncodingDefinition._getXDataFieldDefinition()._dataField, Aggregate.List));
                result.push(x);

                return result;

            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
