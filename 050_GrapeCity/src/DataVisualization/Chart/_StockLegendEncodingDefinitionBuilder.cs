/*
 * Builds legend definitions for stock plots as a plugin. It is found through queryInterface and
 * identified by its name, type and priority. For a color legend whose field list starts with the
 * values-name marker, the remaining '>'-separated names are matched against the cartesian
 * context's detail, category and XY value encodings. The matched data fields, with a sort
 * definition, feed a values-name legend. Other color fields get an empty color legend, and
 * anything else gets no legend.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _StockLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
	{

		/// <summary>
		/// A shared instance, built once through the constructor, so its plugin identity is already
		/// set.
		/// </summary>
		public static readonly _StockLegendEncodingDefinitionBuilder _defaultPlugin = new _StockLegendEncodingDefinitionBuilder();
		/// <summary>
		/// Sets the plugin identity exposed through IPlugin. The setters are private, so these
		/// values change only here.
		/// </summary>
		public _StockLegendEncodingDefinitionBuilder()
		{
			name = "StockLegend";
			type = "LegendDefinitionBuilder";
			priority = 2;
		}
		/// <summary>
		/// Marker expected as the first '&gt;'-separated part of a color field to request a
		/// values-name legend.
		/// </summary>
		private readonly string valuesNameKey = "VALUESNAME";
		/// <summary>
		/// Splits the field on '&gt;' with the escaped-character helpers, then trims and normalizes
		/// each part in place. For example, "VALUESNAME &gt; Region" gives two parts.
		/// </summary>
		private List<string> splitField(string field)
		{
			List<string> parts = _EscapedCharacterStringUtility._split(field, ">");
			for (int index = 0; index < parts.Count; index++)
			{
				string part = _EscapedCharacterStringUtility._trim(parts[index]);
				parts[index] = _EscapedCharacterStringUtility._normalize(part);
			}
			return parts;
		}
		/// <summary>
		/// Returns null when the name list is null or empty. Otherwise it collects matching fields
		/// in a fixed order: details first, then either the hierarchical category groupings
		/// (returning early) or at most one XY x field.
		/// </summary>
		private List<IDataFieldDefinition> getFilterDataFields(List<string> fieldNames, List<IDetailEncodingDefinition> detailDefinitions, ICategoryEncodingDefinition categoryDefinition, List<IValueEncodingDefinition> valueDefinitions)
		{
			List<IDataFieldDefinition> result = new List<IDataFieldDefinition>();
			if (fieldNames != null)
			{
				if (fieldNames.Count > 0)
				{
					// Only single-field details carry one data field name that can be matched.
					List<IDetailEncodingDefinition> filteredDetails = TypeScript.ArrayExtension.filter<IDetailEncodingDefinition>(detailDefinitions, (IDetailEncodingDefinition detail) => {
						if (!(detail is ISingleDataFieldDetailEncodingDefinition))
						{
							return false;
						}
						var singleDetail = detail as ISingleDataFieldDetailEncodingDefinition;
						return !(TypeScript.ArrayExtension.indexOf<string>(fieldNames, singleDetail._dataFieldDefinition._dataField._name) == -1);
					});
					result = TypeScript.ArrayExtension.map<IDataFieldDefinition, IDetailEncodingDefinition>(filteredDetails, (IDetailEncodingDefinition detail) => {
						return (detail as ISingleDataFieldDetailEncodingDefinition)._dataFieldDefinition;
					});
				}
				else
				{
					return null;
				}

				// A hierarchical category returns before the value scan below, so no x field is
				// added in that case.
				if (categoryDefinition != null)
				{
					if (categoryDefinition is IHierarchicalCategoryEncodingDefinition)
					{
						foreach (var groupingDefinition in (categoryDefinition as IHierarchicalCategoryEncodingDefinition)._hierarchicalGroupingDefinitions)
						{
							if (TypeScript.ArrayExtension.indexOf<string>(fieldNames, groupingDefinition._dataFieldDefinition._dataField._name) == -1)
							{
								continue;
							}
							TypeScript.ArrayExtension.push<IDataFieldDefinition>(result, groupingDefinition._dataFieldDefinition);
						}
						return result;
					}
				}

				// Stops after the first XY value whose x data field name is listed. Values with no
				// x field, a null x data field or an unlisted name are skipped.
				foreach (var valueDefinition in valueDefinitions)
				{
					if (valueDefinition is IXyValueEncodingDefinition)
					{
						var xFieldDefinition = (valueDefinition as IXyValueEncodingDefinition)._getXFieldEncodingDefinition();
						if (xFieldDefinition != null)
						{
							if (xFieldDefinition._getXDataFieldDefinition() == null)
							{
								continue;
							}
							if (TypeScript.ArrayExtension.indexOf<string>(fieldNames, xFieldDefinition._getXDataFieldDefinition()._dataField._name) == -1)
							{
								continue;
							}
							TypeScript.ArrayExtension.push<IDataFieldDefinition>(result, xFieldDefinition._getXDataFieldDefinition());
							break;
						}
					}
				}

				return result;
			}
			return null;
		}
		/// <summary>
		/// Handles only color legends of stock plots in a cartesian context; anything else yields
		/// null. A set field starting with the marker builds a values-name legend; otherwise an
		/// empty color legend is returned.
		/// </summary>
		public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, Options.IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, Options.IConfigPluginOption pluginOption)
		{
			Options.LegendType? legendTypeOrNull = null;
			Options.LegendType legendType = default(Options.LegendType);
			Options.IColorEncodingOption colorOption = null;
			List<string> fieldNames = null;
			List<IDetailEncodingDefinition> detailDefinitions = null;
			ICartesianCategoryEncodingDefinition categoryDefinition = null;
			List<IValueEncodingDefinition> valueDefinitions = null;
			List<IDataFieldDefinition> dataFields = null;
			ISortDefinition sortDefinition = null;
			if (plotDefinition is _BaseStockPlotDefinition)
			{
				legendTypeOrNull = _legendType(option);
				if (legendTypeOrNull == null)
				{
					return null;
				}
				legendType = legendTypeOrNull.Value;
				if (legendType == Options.LegendType.color && context is ICartesianEncodingsDefinitionContext)
				{
					if (option.@field != null)
					{
						colorOption = option as Options.IColorEncodingOption;
						ICartesianEncodingsDefinitionContext cartesianContext = context as ICartesianEncodingsDefinitionContext;
						fieldNames = splitField(option.@field);
						detailDefinitions = cartesianContext._detailEncodingDefinitions;
						categoryDefinition = cartesianContext._categoryEncodingDefinition;
						valueDefinitions = cartesianContext._valueEncodingDefinitions;
						// The count check guards against an empty split before the first part is
						// read.
						if (fieldNames.Count > 0 && fieldNames[0] == valuesNameKey)
						{
							// Drops the marker so only field names remain for filtering.
							TypeScript.ArrayExtension.shift<string>(fieldNames);
							dataFields = getFilterDataFields(fieldNames, detailDefinitions, (ICategoryEncodingDefinition)categoryDefinition, valueDefinitions);
							sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorOption.sort, (plotDefinition as _BaseStockPlotDefinition)._dataSchema);
							// A null or empty filter result becomes an empty list, so a
							// values-name legend is still built rather than the empty legend.
							if (dataFields == null || dataFields.Count <= 0)
							{
								dataFields = new List<IDataFieldDefinition>();
							}
							return new _ValuesNameLegendEncodingDefinition(plotDefinition as _BaseStockPlotDefinition, valueDefinitions, dataFields, sortDefinition, new _ValuesNameLegendBuilder(adopter));
						}
					}
					// Reached when the field is null or its first part is not the marker.
					return new _EmptyLegendDefinition(plotDefinition as _BaseStockPlotDefinition, legendType, new _CartesianEmptyColorLegendBuilder(adopter));
				}
			}

			return null;
		}

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }
		/// <summary>
		/// Answers only for the two interface names this builder serves; any other name returns
		/// null.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			if ((name == "ILegendEncodingDefinitionBuilder") || (name == "IPlugin"))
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
