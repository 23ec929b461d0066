/*
 * Fills a tablix's row hierarchy, column hierarchy and body columns from group definitions.
 * SetRowGroups and SetColumnGroups both fold the flat group sequence into one tree with
 * GroupHierarchyBuilder. They pass that tree to a layout builder and append its TablixMember
 * output in order. Each returns the tree, or null when there are no groups, so the caller can lay
 * values out against the same structure. All objects are made by the supplied TablixFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TablixGroupBuilder
	{
		internal static GroupDefinition SetRowGroups(
			Tablix tablix,
			IEnumerable<GroupDefinition> groups,
			TypeOrderGroup typeOrderGroup,
			Length columnWidth,
			TablixFactory factory)
		{
			if (!groups.Any())
			{
				// Even without groups the row hierarchy gets one header-less member; the null
				// return signals that no group tree exists.
				tablix.TablixRowHierarchy.TablixMembers.Add(factory.CreateTablixMember());
				return null;
			}

			var (reorganizedGroups, countLevels) = ReorganizeSequenceGroups(groups);

			var layout = GetLayoutBuilder(typeOrderGroup, reorganizedGroups, countLevels, columnWidth, tablix.Name, factory)
				.Build();

			for (int i = 0; i < layout.Count(); i++)
			{
				tablix.TablixRowHierarchy.TablixMembers.Add(layout.ElementAt(i));
			}

			return reorganizedGroups;
		}

		private static IBuilder<IEnumerable<TablixMember>> GetLayoutBuilder(TypeOrderGroup typeOrderGroup, GroupDefinition groupsTree,
			int countLevels, Length columnWidth, string tablixName, TablixFactory factory)
		{
			// ParentValuesBeforeGroup uses RowGroupBuilder with the total level count. Every other
			// order uses TablixRowGroupBuilder starting at level 1.
			if (typeOrderGroup == TypeOrderGroup.ParentValuesBeforeGroup)
			{
				return new RowGroupBuilder(groupsTree, countLevels, columnWidth, tablixName, factory);
			}
			return new TablixRowGroupBuilder(groupsTree, 1, columnWidth, tablixName, factory);
		}

		private static (GroupDefinition, int) ReorganizeSequenceGroups(IEnumerable<GroupDefinition> groups)
		{
			// The level count is the number of input definitions, so three groups give 3. It is
			// reported as 0 when the hierarchy builder returns null.
			var countLevels = groups.Count();

			var groupsMap = ((IBuilder<GroupDefinition>)new GroupHierarchyBuilder(groups))
				.Build();

			return groupsMap == null
				? (null, 0)
				: (groupsMap, countLevels);
		}

		internal static GroupDefinition SetColumnGroups(
			Tablix tablix,
			IEnumerable<GroupDefinition> groups,
			int countValues,
			Length rowHeight,
			TablixFactory factory)
		{
			if (!groups.Any())
			{
				// With countValues 2, for example, the column hierarchy gets two members, each
				// with a blank header sized to the default row height.
				AddEmptySegmentsToColumnGroups(tablix, countValues, factory);
				return null;
			}
			
			var (reorganizedGroups, countLevels) = ReorganizeSequenceGroups(groups);

			var columnMembers = ((IBuilder<IEnumerable<TablixMember>>)new ColumnGroupBuilder(factory, reorganizedGroups, countLevels, countValues, tablix.Name, rowHeight))
				.Build();

			for (int i = 0; i < columnMembers.Count(); i++)
			{
				tablix.TablixColumnHierarchy.TablixMembers.Add(columnMembers.ElementAt(i));
			}

			return reorganizedGroups;
		}

		private static void AddEmptySegmentsToColumnGroups(
			Tablix tablix,
			int countValues,
			TablixFactory factory)
		{
			for (int i = 0; i < countValues; i++)
			{
				tablix.TablixColumnHierarchy.TablixMembers.Add(
					factory.CreateTablixMember(
						factory.CreateTablixHeader(
							string.Empty,
							string.Empty,
							LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.RowHeight))));
			}
		}

		internal static void SetColumns(
			Length columnWidth,
			int columnsCount,
			Tablix tablix,
			TablixFactory factory)
		{
			// Converted once to global units; every added column gets this same width.
			var width = LengthUnitConverter.ConvertToGlobalUnits(columnWidth);
			
			for (int i = 0; i < columnsCount; i++)
			{
				tablix.TablixBody.TablixColumns.Add(factory.CreateTablixColumn(width));
			}
		}
	}
}
