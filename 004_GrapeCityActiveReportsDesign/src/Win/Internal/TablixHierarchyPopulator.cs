using GroupsHierarchy = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.GroupValue;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides specific methods for Rows and Columns creation
	/// </summary>
	internal static class TablixHierarchyPopulator
	{
		/// <summary>
		/// Sets the row hierarchy groups for current tablix report item.
		/// </summary>
		/// <param name="tablix"></param>
		/// <param name="groups"></param>
		/// <param name="typeOrderGroup"></param>
		/// <param name="columnWidth"></param>
		/// <param name="factory"></param>
		internal static GroupsHierarchy SetRowGroups(Tablix tablix, IEnumerable<GroupsHierarchy> groups, TypeOrderGroup typeOrderGroup, Length columnWidth, TablixFactory factory)
		{
			// With no row groups, a single plain member keeps the row hierarchy non-empty. Null is
			// returned so SetValues gets no row tree.
			if (!groups.Any())
			{
				tablix.TablixRowHierarchy.TablixMembers.Add(factory.CreateTablixMember());
				return null;
			}

			// countLevels is the number of groups passed in, counted before reorganizing.
			var reOrganizedData = ReorganizeSequenceGroups(groups);

			var columnLayoutBuilder = GetLayoutBuilder(typeOrderGroup, reOrganizedData.groupsTree, reOrganizedData.countLevels, columnWidth, tablix.Name, factory);

			var tablixMembers = columnLayoutBuilder.Build();
			for (int i = 0; i < tablixMembers.Count(); i++)
			{
				tablix.TablixRowHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
			}

			return reOrganizedData.groupsTree;
		}

		private static IBuilder<IEnumerable<TablixMember>> GetLayoutBuilder(TypeOrderGroup typeOrderGroup, GroupsHierarchy groupsTree, int countLevels, Length columnWidth, string tablixName, TablixFactory factory)
		{
			if (typeOrderGroup == TypeOrderGroup.Hierarchical)
			{
				return new HierarchicalLayoutBuilder(groupsTree, countLevels, columnWidth, tablixName, factory);
			}
			// The sequential builder always gets one level, because stepped groups share a single
			// header column.
			return new SequentialLayoutBuilder(groupsTree, 1, columnWidth, tablixName, factory);
		}

		/// <summary>
		/// Reorganizes the sequence groups.
		/// </summary>
		/// <param name="groups"></param>
		private static (GroupsHierarchy groupsTree, int countLevels) ReorganizeSequenceGroups(IEnumerable<GroupsHierarchy> groups)
		{
			var countLevels = groups.Count();
			IBuilder<GroupsHierarchy> reorganizer = new SequenceGroupReorganizer(groups);
			GroupsHierarchy groupsTree = reorganizer.Build();
			if (groupsTree == null)
			{
				// No tree means no levels, so the count is reset to 0.
				return (null, 0);
			}

			return (groupsTree, countLevels);
		}

		/// <summary>
		/// Sets the column hierarchy groups for current tablix report item.
		/// </summary>
		/// <param name="tablix"></param>
		/// <param name="groups"></param>
		/// <param name="countValues"></param>
		/// <param name="rowHeight"></param>
		/// <param name="factory"></param>
		internal static GroupsHierarchy SetColumnGroups(Tablix tablix, IEnumerable<GroupsHierarchy> groups, int countValues, Length rowHeight, TablixFactory factory)
		{
			// Without column groups, each value gets its own header-only member with an empty text
			// box at the default row height. Zero values adds none.
			if (!groups.Any())
			{
				// add default column
				AddEmptySegmentsToColumnGroups(tablix, countValues, factory);
				return null;
			}

			var reOrganizedData = ReorganizeSequenceGroups(groups);

			// rowHeight sizes each column header level.
			IBuilder<IEnumerable<TablixMember>> columnLayoutBuilder = new ColumnGroupLayoutBuilder(factory, reOrganizedData.groupsTree, reOrganizedData.countLevels, countValues, tablix.Name, rowHeight);

			var tablixMembers = columnLayoutBuilder.Build();
			for (int i = 0; i < tablixMembers.Count(); i++)
			{
				tablix.TablixColumnHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
			}

			return reOrganizedData.groupsTree;
		}

		private static void AddEmptySegmentsToColumnGroups(Tablix tablix, int countValues, TablixFactory factory)
		{
			for (int i = 0; i < countValues; i++)
			{
				tablix.TablixColumnHierarchy.TablixMembers.Add(factory.CreateTablixMember(factory.CreateTablixHeader(string.Empty, string.Empty, GlobalUnitConverter.ConvertToGlobalUnits(ReportPropertyKeys.RowHeight))));
			}
		}

		/// <summary>
		/// Creates count of columns which each row will have
		/// </summary>
		/// <param name="columnWidth"></param>
		/// <param name="columnsCount">count of columns for row</param>
		/// <param name="tablix">Tablix who need columns</param>
		/// <param name="factory">Factory for tablix elements</param>
		internal static void SetColumns(Length columnWidth, int columnsCount, Tablix tablix, TablixFactory factory)
		{
			// Converted once, so every column gets the same width. A count of 0 adds no columns.
			Length width = GlobalUnitConverter.ConvertToGlobalUnits(columnWidth);
			for (int i = 0; i < columnsCount; i++)
			{
				tablix.TablixBody.TablixColumns.Add(factory.CreateTablixColumn(width));
			}
		}
	}
}
