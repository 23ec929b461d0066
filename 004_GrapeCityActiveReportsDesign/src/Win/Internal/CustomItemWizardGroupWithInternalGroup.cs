/*
 * Turns wizard row-group settings into GroupDefinition objects, giving date-typed source fields
 * date formatting and all other fields general formatting.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GroupDefinitionConverter
	{
		internal static GroupDefinition Convert(RowGroupSettings type)
		{
			// A null setting gives a default definition instead of failing.
			if (type == null)
			{
				return new GroupDefinition();
			}
			return new GroupDefinition
			{
				SourceFieldName = type.SourceFieldName,
				FormatType = FieldTypeHelper.IsDateFieldType(type.SourceFieldType) ? FormatType.Date : FormatType.General,
				SortingItem = type.SortingItem,
				DisplayTotalBeforeGroup = type.DisplayTotalRowFirst,
				IncludeTotal = type.IncludeTotalRow,
				StartGroupOnNewPage = type.StartGroupOnNewPage,
				ExpandCollapseGroup = type.ExpandCollapseGroup,
			};
		}

		internal static IEnumerable<GroupDefinition> Convert(IEnumerable<RowGroupSettings> types)
		{
			// The conversion is lazy, so each enumeration of the result runs it again and creates
			// new GroupDefinition objects.
			foreach (var type in types)
			{
				yield return Convert(type);
			}
		}
	}

	internal class GroupDefinition
	{
		/// <summary>
		/// The converter does not set this; CreateGroupMember writes the generated name here.
		/// </summary>
		internal string GroupName { get; set; }

		internal SortingOption SortingItem { get; set; }

		internal string SourceFieldName { get; set; }

		internal string HeaderText { get; set; }

		/// <summary>
		/// Holds the single group one level deeper, linked by GroupHierarchyBuilder; a null value
		/// ends the chain.
		/// </summary>
		internal GroupDefinition InternalGroups { get; set; }

		internal bool IncludeTotal { get; set; }

		internal bool DisplayTotalBeforeGroup { get; set; }

		internal FormatType FormatType { get; set; }

		internal AlignmentType AlignmentType { get; set; }

		internal bool StartGroupOnNewPage { get; set; }

		internal bool ExpandCollapseGroup { get; set; }
	}
}
