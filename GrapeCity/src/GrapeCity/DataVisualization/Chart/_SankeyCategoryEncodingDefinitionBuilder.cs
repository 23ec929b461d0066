/*
 * Turns a category encoding option into a Sankey category definition by reading its field string
 * as a comma-separated "from,to" pair. A shared singleton instance is exposed for callers. In
 * strict mode a malformed pair throws an OptionError. In lenient mode the same input yields null,
 * so the caller receives no category encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition>
	{
		public static readonly _SankeyCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _SankeyCategoryEncodingDefinitionBuilder();

		public ISankeyCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option)
		{
			// A null or empty field string gives null in both modes, before any splitting happens.
			if (option.@field == null || option.@field.Length == 0)
				return null;

			// The split is escape-aware, so an escaped comma can appear inside a field name.
			List<string> fields = _EscapedCharacterStringUtility._split(option.@field, ",");

			if (this._isStrictMode(option))
			{
				// For example, "a,b,c" or "a" throws here, while "source,target" yields
				// from=source and to=target.
				if (fields.Count != 2)
					throw new OptionError(ErrorCode.UnexpectedValue, new object[] { option.@field });
				IDataFieldDefinition from = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields.@get(0), plotDefinition._dataSchema, null);
				IDataFieldDefinition to = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields.@get(1), plotDefinition._dataSchema, null);
				return new _SankeyCategoryEncodingDefinition(plotDefinition, from, to, option.excludeNulls, null, null);
			}

			// In lenient mode a single field gives null. With more than two fields, only the first
			// two are used, so "a,b,c" links a to b.
			if (fields.Count <= 1)
				return null;

			IDataFieldDefinition fromField = fields.@get(0) == null ? null : _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields.@get(0), plotDefinition._dataSchema, null);
			IDataFieldDefinition toField = fields.@get(1) == null ? null : _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields.@get(1), plotDefinition._dataSchema, null);
			// If either end cannot be built, the whole encoding is dropped rather than built with
			// one side missing.
			if (fromField == null || toField == null)
				return null;
			return new _SankeyCategoryEncodingDefinition(plotDefinition, fromField, toField, option.excludeNulls, null, null);
		}

		private bool _isStrictMode(ICategoryEncodingOption option)
		{
			// Options that do not support strict mode are treated as lenient.
			var strictModeOption = option as IOptionStrictMode;
			if (strictModeOption == null)
				return false;
			return strictModeOption._strictMode;
		}
	}
}
