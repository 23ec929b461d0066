/*
 * Converts a Tablix data region into a List or a Table, returning null when its structure does not
 * fit the target. Both conversions copy, by reflection, each writable DataRegion property whose
 * value is neither null nor a value-type default, then the dataset parameters, filters and
 * sorting. ToList takes the single grouped row member and the single cell's container. ToTable
 * builds columns from body column widths and walks the row hierarchy recursively in FillStructure,
 * where a shared ref row index hands out body rows in hierarchy order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class TablixConverter
	{
		public static List ToList(this Tablix source)
		{
			// Passing this check makes the [0] indexing below valid: one row and one cell holding
			// a Container, and one grouped row member without a header.
			if (!CheckPreparedStructureForList(source))
			{
				return null;
			}

			List target = new List();

			// copy properties
			foreach (PropertyInfo prop in typeof(DataRegion).GetProperties())
			{
				object value = prop.GetValue(source);
				// Only DataRegion properties are enumerated, so Tablix-only members are not
				// copied. Null, 0 and false values are skipped, leaving the target's own initial
				// values in place.
				if (prop.CanWrite && !IsDefaultValue(value))
				{
					prop.SetValue(target, value);
				}
			}

			// add datasetparameters
			if (source.DataSetParameters.Count > 0)
			{
				foreach (Parameter p in source.DataSetParameters)
				{
					target.DataSetParameters.Add(p);
				}
			}

			// copy filter
			foreach (Filter filter in source.Filters)
			{
				target.Filters.Add(filter);
			}

			// copy sorting
			target.Sorting.AddRange(source.Sorting);

			// copy content
			target.Grouping = source.TablixRowHierarchy.TablixMembers[0].Grouping;
			// Sorting already holds the tablix-level sort expressions, so the group member's sorts
			// are appended after them.
			target.Sorting.AddRange(source.TablixRowHierarchy.TablixMembers[0].Sorting);
			target.ReportItems.Add(source.TablixBody.TablixRows[0].TablixCells[0].CellContents.ReportItem);

			return target;
		}

		/// <summary>
		/// Column members must be plain, with no grouping, children or header. The single row
		/// member's children, if any, must be plain too.
		/// </summary>
		private static bool CheckPreparedStructureForList(Tablix source)
		{
			return
				source.TablixCorner == null
				&& !HasGroupingOutsideFirstLevel(source.TablixColumnHierarchy.TablixMembers)
				&& source.TablixBody.TablixColumns.Count == 1
				&& source.TablixBody.TablixRows.Count == 1
				&& source.TablixBody.TablixRows[0].TablixCells.Count == 1
				&& source.TablixBody.TablixRows[0].TablixCells[0].CellContents.ReportItem is Container
				&& source.TablixRowHierarchy.TablixMembers.Count == 1
				&& source.TablixRowHierarchy.TablixMembers[0].Grouping != null
				&& source.TablixRowHierarchy.TablixMembers[0].TablixHeader == null
				&& (source.TablixRowHierarchy.TablixMembers[0].TablixMembers.Count == 0 || !HasGroupingOutsideFirstLevel(source.TablixRowHierarchy.TablixMembers[0].TablixMembers));
		}

		/// <summary>
		/// A non-null reference is never default. A boxed value type is compared with a fresh
		/// instance of its runtime type, so an int 0 or a false bool counts as default.
		/// </summary>
		private static bool IsDefaultValue<T>(T item)
		{
			if (item == null) return true;
			Type type = item.GetType();
			if (!type.IsValueType) return false;
			object defaultValue = Activator.CreateInstance(type);
			return item.Equals(defaultValue);
		}

		public static Table ToTable(this Tablix source)
		{
			if (!CheckPreparedStructureForTable(source)) return null;

			Table target = new Table() { PreventOrphanedHeader = true };

			// copy properties
			foreach (PropertyInfo prop in typeof(DataRegion).GetProperties())
			{
				object value = prop.GetValue(source);
				if (prop.CanWrite && !IsDefaultValue(value))
				{
					prop.SetValue(target, value);
				}
			}

			// add datasetparameters
			if (source.DataSetParameters.Count > 0)
			{
				foreach (Parameter p in source.DataSetParameters)
				{
					target.DataSetParameters.Add(p);
				}
			}

			// freeze columns/rows
			if (source.FixedRowHeaders)
			{
				// Fixed headers freeze one row or column, but explicit FrozenColumns or FrozenRows
				// above zero override them. For example, FixedRowHeaders with FrozenColumns 2
				// gives 2.
				target.FrozenColumns = 1;
			}
			if (source.FixedColumnHeaders)
			{
				target.FrozenRows = 1;
			}
			if (source.FrozenColumns > 0)
			{
				target.FrozenColumns = source.FrozenColumns;
			}
			if (source.FrozenRows > 0)
			{
				target.FrozenRows = source.FrozenRows;
			}

			if (source.RepeatColumnHeaders)
			{
				target.Header.RepeatOnNewPage = true;
			}
			target.RepeatBlankRows = source.RepeatToFill ? RepeatBlankRows.BeforeGroups : RepeatBlankRows.None;

			// copy filters
			foreach (Filter filter in source.Filters)
			{
				target.Filters.Add(filter);
			}

			// fill columns
			foreach (TablixColumn column in source.TablixBody.TablixColumns)
			{
				TableColumn tableColumn = new TableColumn();
				tableColumn.Width = column.Width;
				target.TableColumns.Add(tableColumn);
			}

			// fill rows
			var rows = source.TablixBody.TablixRows.ToList();

			// Every static row member and every detail row consumes the next body row. The leaf
			// order of TablixRowHierarchy must therefore match the order of TablixRows.
			int currentRowIndex = 0;
			FillStructure(target, rows, source.TablixRowHierarchy.TablixMembers.ToList(), null, ref currentRowIndex);
			// FillStructure has already added the detail member's sorts, so the tablix sorts come
			// after them.
			target.Details.Sorting.AddRange(source.Sorting);

			return target;
		}

		/// <summary>
		/// Static members become header or footer rows. A grouped member with grouped children
		/// becomes a TableGroup and recurses. Any other grouped member becomes Details.
		/// </summary>
		private static void FillStructure(Table target, List<TablixRow> rows, List<TablixMember> newLevelMembers, TableGroup parentGroup, ref int rowIndex)
		{
			for (int i = 0; i < newLevelMembers.Count; i++)
			{
				TablixMember rowMember = newLevelMembers[i];
				if (rowMember.Grouping == null)
				{
					TableRow tableRow = GetTableRow(rows[rowIndex]);

					// A top-level static row is a table header until a group or detail row has
					// been added, and a footer afterwards.
					if (rowMember.Parent is TablixHierarchy)
					{
						if (target.TableGroups.Any() || target.Details.TableRows.Any())
						{
							target.Footer.TableRows.Add(tableRow);
						}
						else
						{
							target.Header.TableRows.Add(tableRow);
						}
					}
					else if (newLevelMembers.Skip(i + 1).Any(x => x.Grouping != null))
					{
						// A static member with a grouped sibling later at its level sits above the
						// group content, so it is a header; with none after it, it is a footer.
						parentGroup.Header.TableRows.Add(tableRow);
					}
					else
					{
						parentGroup.Footer.TableRows.Add(tableRow);
					}

					rowIndex++;
				}
				else if (rowMember.TablixMembers.Any(x => x.Grouping != null))
				{
					TableGroup group = new TableGroup();
					FillMemberSettings(group, rowMember);
					target.TableGroups.Add(group);

					FillStructure(target, rows, rowMember.TablixMembers.ToList(), group, ref rowIndex);
				}
				else
				{
					FillMemberSettings(target.Details, rowMember);
					// A detail member without children takes one body row. With children it takes
					// one per child, so 3 children consume 3 rows.
					int numberOfRows = rowMember.TablixMembers.Count == 0 ? 1 : rowMember.TablixMembers.Count;
					for (int j = 0; j < numberOfRows; j++)
					{
						TableRow tableRow = GetTableRow(rows[rowIndex]);
						target.Details.TableRows.Add(tableRow);
						rowIndex++;
					}
				}
			}
		}

		private static TableRow GetTableRow(TablixRow item)
		{
			TableRow tableRow = new TableRow();
			tableRow.Height = item.Height;

			// Cells covered by a column span are skipped: with ColSpan 3 at index 0, i jumps to 2
			// and the loop continues at 3.
			for (int i = 0; i < item.TablixCells.Count; i++)
			{
				TablixCell cell = item.TablixCells[i];
				var tableCell = new TableCell();
				tableCell.ColSpan = cell.CellContents.ColSpan;
				tableCell.RowSpan = cell.CellContents.RowSpan;
				tableCell.ReportItems.Add(cell.CellContents.ReportItem);
				tableRow.TableCells.Add(tableCell);
				if (tableCell.ColSpan > 1)
				{
					i = i + tableCell.ColSpan - 1;
				}
			}

			return tableRow;
		}

		private static void FillMemberSettings(TableGroup group, TablixMember member)
		{
			group.Grouping = member.Grouping;
			group.KeepTogether = member.KeepTogether;
			group.Visibility = member.Visibility;
			group.Sorting.AddRange(member.Sorting);
			// After maps to header-only, Before to footer-only, None to both, and any other value
			// to neither.
			group.PreventOrphanedHeader = member.KeepWithGroup == KeepWithGroup.After || member.KeepWithGroup == KeepWithGroup.None;
			group.PreventOrphanedFooter = member.KeepWithGroup == KeepWithGroup.Before || member.KeepWithGroup == KeepWithGroup.None;
		}

		private static void FillMemberSettings(Details detailItem, TablixMember member)
		{
			detailItem.Grouping = member.Grouping;
			detailItem.KeepTogether = member.KeepTogether;
			detailItem.Visibility = member.Visibility;
			detailItem.Sorting.AddRange(member.Sorting);
		}

		private static bool CheckPreparedStructureForTable(Tablix source)
		{
			// Rejects a corner, non-plain column members, more than one grouped member at any
			// level, and a header anywhere in the row hierarchy.
			return source.TablixCorner == null
					&& !HasGroupingOutsideFirstLevel(source.TablixColumnHierarchy.TablixMembers)
					&& !HasGroupingOnFirstLevelMulti(source.TablixRowHierarchy.TablixMembers)
					&& !HasTablixHeaders(source.TablixRowHierarchy.TablixMembers);
		}

		private static bool HasGroupingOnFirstLevelMulti(TablixItems<TablixMember> _)
		{
			return _.Count(x => x.Grouping != null) > 1 || _.Any(x => HasGroupingOnFirstLevelMulti(x.TablixMembers));
		}

		private static bool HasTablixHeaders(TablixItems<TablixMember> _)
		{
			return _.Flatten(x => x.TablixMembers).Any(x => x.TablixHeader != null);
		}

		private static bool HasGroupingOutsideFirstLevel(TablixItems<TablixMember> _)
		{
			// True when any member at this level has a grouping, children or a header, so a false
			// result means a flat list of plain members.
			return _.Any(x => (x.Grouping != null || x.TablixMembers.Count > 0 || x.TablixHeader != null));
		}
	}
}
