/*
 * Converts a Tablix into a List or a Table data region when its shape allows, and returns null
 * otherwise. Both conversions copy every writable DataRegion property through reflection, skipping
 * null and default-valued ones, and then copy dataset parameters, filters and sorting. ToList
 * accepts only a single-cell tablix holding a Container under one grouped row member. ToTable
 * walks the row hierarchy with a shared row cursor, placing each tablix row into the table header
 * or footer, a group header or footer, or the details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  static class TablixExtensions2
  {
    public static List ToList(this Tablix source)
    {
      if (!source.IsBindedToDataSet())
      {
        return null;
      }

      List list = new List();
      foreach (var property in typeof(DataRegion).GetProperties())
      {
        var value = property.GetValue(source);
        // IsValueDefault skips nulls and value types equal to their default, e.g. false or 0, so
        // those target properties keep their own values; any non-null reference is copied.
        if (property.CanWrite && !value.IsValueDefault())
        {
          property.SetValue(list, value);
        }
      }

      if (source.DataSetParameters.Count > 0)
      {
        foreach (var parameter in source.DataSetParameters)
        {
          list.DataSetParameters.Add(parameter);
        }
      }

      foreach (var filter in source.Filters)
      {
        list.Filters.Add(filter);
      }

      list.Sorting.AddRange(source.Sorting);
      // Indexing at zero is safe because IsBindedToDataSet required exactly one row member, one
      // row and one cell. The sorting of the tablix and of its group member are both appended to
      // the list.
      list.Grouping = source.TablixRowHierarchy.TablixMembers[0].Grouping;
      list.Sorting.AddRange(source.TablixRowHierarchy.TablixMembers[0].Sorting);
      list.ReportItems.Add(source.TablixBody.TablixRows[0].TablixCells[0].CellContents.ReportItem);
      return list;
    }

    private static bool IsBindedToDataSet(this Tablix source)
    {
      // Requires no corner and no header-like column members, exactly one column, row and cell, a
      // Container as that cell's item, and exactly one row member that has a grouping, no header,
      // and either no children or children that are not header-like.
      return source.TablixCorner == null
             && !source.TablixColumnHierarchy.TablixMembers.HasHeader()
             && source.TablixBody.TablixColumns.Count == 1
             && source.TablixBody.TablixRows.Count == 1
             && source.TablixBody.TablixRows[0].TablixCells.Count == 1
             && source.TablixBody.TablixRows[0].TablixCells[0].CellContents.ReportItem is Container
             && source.TablixRowHierarchy.TablixMembers.Count == 1
             && source.TablixRowHierarchy.TablixMembers[0].Grouping != null
             && source.TablixRowHierarchy.TablixMembers[0].TablixHeader == null
             && (source.TablixRowHierarchy.TablixMembers[0].TablixMembers.Count == 0
                 || !source.TablixRowHierarchy.TablixMembers[0].TablixMembers.HasHeader());
    }

    private static bool IsValueDefault<T>(this T value)
    {
      if (value == null)
      {
        return true;
      }

      var type = value.GetType();
      if (!type.IsValueType)
      {
        return false;
      }

      // For a value type, Activator.CreateInstance yields its default value, and Equals on the
      // boxed values compares them by value.
      object instance = Activator.CreateInstance(type);
      return value.Equals(instance);
    }

    public static Table ToTable(this Tablix source)
    {
      if (!source.CanBeConvertedToTable())
      {
        return null;
      }

      Table table = new Table();
      // PreventOrphanedHeader is set on every converted table.
      table.PreventOrphanedHeader = true;

      foreach (var property in typeof(DataRegion).GetProperties())
      {
        var value = property.GetValue(source);
        if (property.CanWrite && !value.IsValueDefault())
        {
          property.SetValue(table, value);
        }
      }

      if (source.DataSetParameters.Count > 0)
      {
        foreach (var parameter in source.DataSetParameters)
        {
          table.DataSetParameters.Add(parameter);
        }
      }

      if (source.FixedRowHeaders)
      {
        // A fixed header freezes one row or column; a positive explicit frozen count is checked
        // afterwards and overrides it, e.g. FixedRowHeaders with FrozenColumns 3 yields 3.
        table.FrozenColumns = 1;
      }

      if (source.FixedColumnHeaders)
      {
        table.FrozenRows = 1;
      }

      if (source.FrozenColumns > 0)
      {
        table.FrozenColumns = source.FrozenColumns;
      }

      if (source.FrozenRows > 0)
      {
        table.FrozenRows = source.FrozenRows;
      }

      if (source.RepeatColumnHeaders)
      {
        table.Header.RepeatOnNewPage = true;
      }

      table.RepeatBlankRows = source.RepeatToFill ? RepeatBlankRows.FillPage : RepeatBlankRows.None;
      foreach (var filter in source.Filters)
      {
        table.Filters.Add(filter);
      }

      foreach (var tablixColumn in source.TablixBody.TablixColumns)
      {
        var column = new TableColumn();
        column.Width = tablixColumn.Width;
        table.TableColumns.Add(column);
      }

      int rowIndex = 0;
      // rowIndex is passed by reference through the recursion, so tablix rows are consumed
      // strictly in the order the hierarchy is visited.
      ReorganizeRows(
        table,
        source.TablixBody.TablixRows.ToList(),
        source.TablixRowHierarchy.TablixMembers.ToList(),
        null,
        ref rowIndex);

      table.Details.Sorting.AddRange(source.Sorting);
      return table;
    }

    private static void ReorganizeRows(
      Table table,
      List<TablixRow> rows,
      List<TablixMember> groups, 
      TableGroup parentGroup, 
      ref int rowIndex)
    {
      // Each member falls into one of three kinds: a static row with no grouping, a group whose
      // children include another grouping, or a detail member.
      for (int i = 0; i < groups.Count; i++)
      {
        var group = groups[i];
        if (group.Grouping == null)
        {
          // is a header or footer row of tablix
          TableRow row = Convert(rows[rowIndex]);
          if (group.Parent is TablixHierarchy)
          {
            // A top-level static row is a table header until any group or detail row has been
            // added, after which it becomes a footer.
            if (table.TableGroups.Any() || table.Details.TableRows.Any())
            {
              table.Footer.TableRows.Add(row);
            }
            else
            {
              table.Header.TableRows.Add(row);
            }
          }
          else
          {
            // Inside a group, a static row is a group header when a grouped sibling follows it,
            // and a group footer otherwise.
            if (groups.Skip(i + 1).Any(x => x.Grouping != null))
            {
              parentGroup.Header.TableRows.Add(row);
            }
            else
            {
              parentGroup.Footer.TableRows.Add(row);
            }
          }

          rowIndex++;
        }
        else if (group.TablixMembers.Any(x => x.Grouping != null))
        {
          // is a group of tablix
          TableGroup tableGroup = new TableGroup();
          Init(tableGroup, group);
          // Groups are appended to the flat TableGroups list in visiting order, outermost first,
          // and the recursion passes this group as the parent for its children's static rows.
          table.TableGroups.Add(tableGroup);
          ReorganizeRows(table, rows, group.TablixMembers.ToList(), tableGroup, ref rowIndex);
        }
        else
        {
          // is a content rows of tablix
          InitDetails(table.Details, group);
          // A detail member takes one row per child, or one row when it has no children; e.g. two
          // static children consume two rows.
          for (int j = group.TablixMembers.Count == 0 ? 1 : group.TablixMembers.Count; j > 0; j--)
          {
            TableRow row = Convert(rows[rowIndex]);
            table.Details.TableRows.Add(row);
            rowIndex++;
          }
        }
      }
    }

    private static TableRow Convert(TablixRow source)
    {
      TableRow row = new TableRow();
      row.Height = source.Height;
      for (int i = 0; i < source.TablixCells.Count; i++)
      {
        TablixCell cell = source.TablixCells[i];
        TableCell tableCell = new TableCell();
        tableCell.ColSpan = cell.CellContents.ColSpan;
        tableCell.RowSpan = cell.CellContents.RowSpan;
        tableCell.ReportItems.Add(cell.CellContents.ReportItem);
        row.TableCells.Add(tableCell);
        if (tableCell.ColSpan > 1)
        {
          // Skips the cells covered by a column span: with ColSpan 3 at index 0, i becomes 2 and
          // then 3, so the two covered cells produce no TableCell.
          i = i + tableCell.ColSpan - 1;
        }
      }

      return row;
    }

    private static void Init(TableGroup group, TablixMember member)
    {
      group.Grouping = member.Grouping;
      group.KeepTogether = member.KeepTogether;
      group.Visibility = member.Visibility;
      group.Sorting.AddRange(member.Sorting);
      // KeepWithGroup None sets both flags, After sets only the header flag and Before sets only
      // the footer flag.
      group.PreventOrphanedHeader = member.KeepWithGroup == KeepWithGroup.After || member.KeepWithGroup == KeepWithGroup.None;
      group.PreventOrphanedFooter = member.KeepWithGroup == KeepWithGroup.Before || member.KeepWithGroup == KeepWithGroup.None;
    }

    private static void InitDetails(Details details, TablixMember member)
    {
      details.Grouping = member.Grouping;
      details.KeepTogether = member.KeepTogether;
      details.Visibility = member.Visibility;
      details.Sorting.AddRange(member.Sorting);
    }

    private static bool CanBeConvertedToTable(this Tablix source)
    {
      // Rejects a corner, header-like column members, any level with more than one grouped
      // sibling, and any TablixHeader among the members reached by flattening the row hierarchy
      // through TablixMembers.
      return source.TablixCorner == null
             && !source.TablixColumnHierarchy.TablixMembers.HasHeader()
             && !source.TablixRowHierarchy.TablixMembers.HasHeaderMember()
             && !source.TablixRowHierarchy.TablixMembers.MembersBelowAlwaysRendered();
    }

    private static bool HasHeaderMember(this TablixItems<TablixMember> members)
    {
      // True when any level of the hierarchy has more than one grouped sibling, checked
      // recursively through the children.
      return members.Count(x => x.Grouping != null) > 1 || members.Any(x => x.TablixMembers.HasHeaderMember());
    }

    private static bool MembersBelowAlwaysRendered(this TablixItems<TablixMember> members)
    {
      return members.Flatten(x => x.TablixMembers).Any(x => x.TablixHeader != null);
    }

    private static bool HasHeader(this TablixItems<TablixMember> members)
    {
      // A member counts as header-like if it has a grouping, children or a header, so a passing
      // column hierarchy holds only plain leaf members.
      return members.Any(
        x => x.Grouping != null || x.TablixMembers.Count > 0 || x.TablixHeader != null);
    }
  }
}
