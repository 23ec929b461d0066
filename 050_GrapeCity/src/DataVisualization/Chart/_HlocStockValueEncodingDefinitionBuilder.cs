/*
 * Builds a stock value encoding definition from an option by resolving field names against the
 * plot's data schema with the shared number field definition builder. Two option types are
 * handled: a comma-separated field list, whose items fill the high, low, open and close slots in
 * that order, and a stock field option that names each of the four fields directly. A null option
 * or any other option type yields null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A builder to produce _HlocStockValueEncodingDefinition from an option.
    /// </summary>
    public class _HlocStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        /// <summary>
        /// Creates a new value encoding definition based on plot definition and encoding option.
        /// </summary>
        /// <param name="plotDefinition">The plot definition for the datasource, group filtering, etc.</param>
        /// <param name="option">Encoding option to be used.</param>
        /// <returns>A new value encoding definition based on plot definition and plot option</returns>
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
        {
            // The option's type string picks the branch, and the option is then cast to the
            // matching interface.
            if (option != null && option.type == "IFieldsValueEncodingOption")
            {
                var option2 = option as IFieldsValueEncodingOption;
                IDataFieldDefinition highDefinition = null;
                IDataFieldDefinition lowDefinition = null;
                IDataFieldDefinition openDefinition = null;
                IDataFieldDefinition closeDefinition = null;

                // Each item goes to the first slot that is still null; when the builder returns
                // null for that slot, the same item falls through and is tried on the next empty
                // slot. For "a,b,x,c", where only x builds to null, a becomes high and b low, x
                // leaves open and close null, and c then fills open, so close stays null.
                foreach (var item in _EscapedCharacterStringUtility._split(option2.field, ","))
                {
                    if (highDefinition == null)
                    {
                        highDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
                        if (highDefinition != null)
                        {
                            continue;
                        }
                    }

                    // Low is tried only when high is already set or this item failed to build as
                    // high.
                    if (lowDefinition == null)
                    {
                        lowDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
                        if (lowDefinition != null)
                        {
                            continue;
                        }
                    }

                    if (openDefinition == null)
                    {
                        openDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
                        if (openDefinition != null)
                        {
                            continue;
                        }
                    }

                    // Close is the last slot, so an item that fails here is dropped, and once all
                    // four slots are filled any further items are ignored.
                    if (closeDefinition == null)
                    {
                        closeDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
                    }
                }

                // High and low must both resolve; open and close may stay null, since the
                // definition leaves out null fields from its identifier, label and equality.
                if (highDefinition == null || lowDefinition == null)
                {
                    return null;
                }

                return new _HlocStockValueEncodingDefinition(plotDefinition, (INumberDataFieldDefinition)highDefinition, (INumberDataFieldDefinition)lowDefinition, (INumberDataFieldDefinition)openDefinition, (INumberDataFieldDefinition)closeDefinition, option2.excludeNulls);
            }
            else if (option != null && option.type == "IStockFieldValueEncodingOption")
            {
                var option2 = option as IStockFieldValueEncodingOption;

                // Each of the four fields is built on its own, and any of them may come back null
                // and is passed on as is.
                var highDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option2.field.high, plotDefinition._dataSchema, null);
                var lowDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option2.field.low, plotDefinition._dataSchema, null);
                var openDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option2.field.open, plotDefinition._dataSchema, null);
                var closeDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option2.field.close, plotDefinition._dataSchema, null);

                return new _HlocStockValueEncodingDefinition(plotDefinition, (INumberDataFieldDefinition)highDefinition, (INumberDataFieldDefinition)lowDefinition, (INumberDataFieldDefinition)openDefinition, (INumberDataFieldDefinition)closeDefinition, option2.excludeNulls);
            }

            // Reached for a null option or an option type that neither branch handles.
            return null;
        }
        
        /// <summary>
        /// Default value encoding definition builder.
        /// </summary>
        public static readonly _HlocStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _HlocStockValueEncodingDefinitionBuilder();
    }
}
