/*
 * Records, for each report definition object, the text box that toggles it, together with a scope
 * distance and a parent index that TryGetValue later returns. Keys are compared by
 * ToggleMapComparer rather than by reference, so separately obtained definition objects describing
 * the same item resolve to one entry. IsToggle answers the reverse question by scanning the stored
 * toggles for a matching text box.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Interactivity
{
	public class ToggleMap
	{
		private readonly IDictionary<object, Item> _toggleMap = new Dictionary<object, Item>(new ToggleMapComparer());

		public bool IsToggle(TextBox toggleItem)
		{
			// This is a linear scan over every entry: names match case-insensitively, and the
			// RomUtils.GetReportFrodalteVik results must be equal.
			return _toggleMap.Any(x => string.Equals(x.Value.Toggle.Name, toggleItem.Name, System.StringComparison.InvariantCultureIgnoreCase) && RomUtils.GetReportFrodalteVik(x.Value.Toggle) == RomUtils.GetReportFrodalteVik(toggleItem));
		}

		public void AddToggleItem(object definition, TextBox toggle, int steps, int parentIndex = 0)
		{
			// Uses indexer assignment, so a key the comparer deems equal to an existing one
			// replaces that entry instead of throwing.
			_toggleMap[definition] = new Item(toggle, steps, parentIndex);
		}

		public bool TryGetValue(object definition, out int steps)
		{
			// Both out values stay -1 when the definition is not found.
			steps = -1;
			if (_toggleMap.TryGetValue(definition, out var item))
			{
				steps = item.ScopeDistance;
				return true;
			}

			return false;
		}

		public bool TryGetValue(object definition, out int steps, out int parentIndex)
		{
			steps = -1;
			parentIndex = -1;
			if (_toggleMap.TryGetValue(definition, out var item))
			{
				steps = item.ScopeDistance;
				parentIndex = item.ParentIndex;
				return true;
			}
			return false;
		}


		private struct Item
		{
			public readonly TextBox Toggle;
			public readonly int ScopeDistance;
			public readonly int ParentIndex;
			public Item(TextBox toggle, int scopeDistance, int parentIndex)
			{
				Toggle = toggle;
				ScopeDistance = scopeDistance;
				ParentIndex = parentIndex;
			}
		}

		private class ToggleMapComparer : IEqualityComparer<object>
		{
			public bool Equals(object x, object y)
			{
				if (x is Page page1 && y is Page page2)
					return page1.Equals(page2) && RomUtils.GetReportFrodalteVik(page1) == RomUtils.GetReportFrodalteVik(page2);
				if (x is PageReportModel.ReportItem i1 && y is PageReportModel.ReportItem i2)
					return i1.Name == i2.Name && RomUtils.GetReportFrodalteVik(i1) == RomUtils.GetReportFrodalteVik(i2);
				// Members match on header item name, group name, group expressions joined with
				// "|", visibility toggle item, hidden setting and parent. The parent check calls
				// this comparer's own Equals, so the comparison recurses up the hierarchy.
				if (x is TablixMember m1 && y is TablixMember m2)
					return m1.TablixHeader?.CellContents?.ReportItem?.Name == m2.TablixHeader?.CellContents?.ReportItem?.Name &&
						   m1.Grouping?.Name == m2.Grouping?.Name &&
						   string.Join("|", m1.Grouping?.GroupExpressions?.Select(ex => (string)ex) ?? Enumerable.Empty<string>()) ==
							   string.Join("|", m2.Grouping?.GroupExpressions?.Select(ex => (string)ex) ?? Enumerable.Empty<string>()) &&
						   m1.Visibility?.ToggleItem == m2.Visibility?.ToggleItem &&
						   m1.Visibility?.Hidden == m2.Visibility?.Hidden &&
						   Equals(m1.Parent, m2.Parent);
				if (x is TablixHierarchy h1 && y is TablixHierarchy h2)
					return Equals(h1.Parent, h2.Parent);
				if (x is MatrixMember d1 && y is MatrixMember d2)
					return MatrixMember.EqualityComparer.Equals(d1, d2);

				return x == y;
			}

			public int GetHashCode(object obj)
			{
				// Report items hash by Name alone, which stays consistent with Equals because
				// Equals requires equal names.
				if (obj is PageReportModel.ReportItem i)
					return i.Name.GetHashCode();
				if (obj is TablixMember m)
					return string.Concat(
						m.TablixHeader?.CellContents?.ReportItem?.Name, ".",
						m.Grouping?.Name, ".",
						string.Join("|", m.Grouping?.GroupExpressions?.Select(ex => (string)ex) ?? Enumerable.Empty<string>())
					).GetHashCode();
				if (obj is MatrixMember d)
					return MatrixMember.EqualityComparer.GetHashCode(d);

				return obj.GetHashCode();
			}
		}
	}
}
