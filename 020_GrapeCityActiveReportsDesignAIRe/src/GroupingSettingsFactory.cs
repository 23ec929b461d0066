/*
 * Builds a GroupSettings for a table group by looking up the group's grouping field name among the
 * given schema fields.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class GroupingSettingsFactory
	{
		internal static GroupSettings CreateTableGroupingSettings(TableGroup group, IEnumerable<SchemaField> sourceFields)
		{
			// Only existence is checked: SourceFieldName equals the grouping field name when some
			// source field has that name, otherwise it is null.
			return new GroupSettings
			{
				SourceFieldName = sourceFields.FirstOrDefault(x => x.FieldName == group.Grouping.FieldName)?.FieldName,
			};
		}
	}
}
