/*
 * Resolves a report item name to name/value pairs for expressions that read other text boxes. With
 * a layout area, the indexer walks up the layout tree from that area and returns the nearest text
 * box with the name, searching hidden table columns and the given column items as well. In page
 * sections, or without a layout area, it asks the page information service for matching items on
 * the current page. Only text boxes ever produce results; any miss yields an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// Represents all the collection of ReportItems for the current report.
	/// </summary>
	public sealed class ReportItems
	{
		private static readonly ReportItem[] EmptyItems = new ReportItem[0];
		private readonly IPageInformationService _pageInfo;
		private readonly ILayoutArea _layoutArea;
		private readonly IEnumerable<ILayoutArea> _columnItems;
		/// <summary>
		/// Names whose page lookup is in progress on this instance, used to detect an item whose
		/// value depends on itself.
		/// </summary>
		private readonly HashSet<string> _requestedItems = new HashSet<string>();
		private readonly object _getPageItemsSync = new object();

		internal ReportItems(IPageInformationService pageInfo, ILayoutArea layoutArea, IEnumerable<ILayoutArea> columnItems = null)
		{
			_pageInfo = pageInfo;
			// The area is dropped only when the service implements IReportItemsStatus and reports
			// no report items; lookups then go to the page service.
			_layoutArea = (pageInfo as IReportItemsStatus)?.HasReportItems != false ? layoutArea : null;
			_columnItems = columnItems;
		}

		/// <summary>
		/// Gets a collection of report items for the current page of the report.
		/// </summary>
		/// <param name="reportItemName">Name of the report item.</param>
		/// <returns>Report items collection.</returns>
		public ReportItem[] this[string reportItemName]
		{
			get
			{
				if (_pageInfo == null)
					return EmptyItems;
				if (_layoutArea != null)
				{
					// Areas inside a layout section or a fixed-page range, reached through
					// rectangles only, resolve against the whole current page.
					if (InPageSection(_layoutArea))
						return GetPageItems(reportItemName);
					var regularTextBoxes = FindTextBoxes(_layoutArea, reportItemName, GetTextBoxes);
					var hiddenTextBoxes = FindTextBoxes(_layoutArea, reportItemName, GetHiddenTextBoxes);
					ITextBox sameColTextBoxes = null;
					if (_columnItems != null)
					{
						var textBoxesInCol = FindTextBoxesInColumn(reportItemName, _columnItems, GetTextBoxes);
						// Preference order: a column text box that is also found near the area,
						// then any column match, then the nearest regular one, then a
						// hidden-column one.
						sameColTextBoxes = textBoxesInCol.FirstOrDefault(t => regularTextBoxes.Contains(t) || hiddenTextBoxes.Contains(t));
						if (sameColTextBoxes == null)
							sameColTextBoxes = textBoxesInCol.FirstOrDefault();
					}

					if (sameColTextBoxes == null)
						sameColTextBoxes = regularTextBoxes.FirstOrDefault();
					if (sameColTextBoxes == null)
						sameColTextBoxes = hiddenTextBoxes.FirstOrDefault();

					return sameColTextBoxes == null
							? EmptyItems
							: new[] { new ReportItem(sameColTextBoxes.Name, sameColTextBoxes.Value) };
				}
				return GetPageItems(reportItemName);
			}
		}

		private static HashSet<ITextBox> FindTextBoxesInColumn(string name,
			IEnumerable<ILayoutArea> columnItems,
			Func<ILayoutArea, IEnumerable<ITextBox>> find) =>
			new HashSet<ITextBox>(
				from tb in columnItems.SelectMany(find)
				where tb.Name == name
				select tb);

		private static IEnumerable<ITextBox> FindTextBoxes(
			ILayoutArea area,
			string name,
			Func<ILayoutArea, IEnumerable<ITextBox>> selectAction)
		{
			ILayoutArea prev = null;
			while (area != null)
			{
				var children = area.Children;
				if (children != null)
				{
					// Excluding the child just climbed from keeps each higher level from searching
					// the same subtree again.
					var t = children.Except(new SingleItemList<ILayoutArea>(prev))
						.SelectMany(selectAction)
						.Where(tb => tb.Name == name)
						.ToArray();
					// The first level with any match wins, so nearer text boxes shadow farther
					// ones with the same name.
					if (t.Length > 0)
						return new HashSet<ITextBox>(t);
				}

				// climb up past grid cells and parents with at most one child
				do
				{
					prev = area;
					area = area.Parent;
					if (area == null)
						break;
					// Grid cells and parents with at most one child add nothing new to search, so
					// the climb continues past them; a parent whose Children is null ends this
					// climb step.
					if (area is GridCellList || area is GridCell2)
						continue;
					if (!(area.Children?.Count <= 1))
						break;
				}
				while (true);
			}

			return Array.Empty<ITextBox>();
		}

		private ReportItem[] GetPageItems(string reportItemName)
		{
			lock (_getPageItemsSync)
			{
				// The throw is outside the try block, so it reaches the caller instead of becoming
				// an empty result.
				if (!_requestedItems.Add(reportItemName))
					throw new InvalidOperationException("Circular reference detected");
				try
				{
					var result = _pageInfo.GetReportItemsOnCurrentPage(reportItemName);
					if (!result.ValueIsValid || !(result.Value is IEnumerable items))
						return EmptyItems;
					return items.OfType<ITextBox>().Select(t => new ReportItem(t.Name, t.Value)).ToArray();
				}
				catch
				{
					// Any failure from the page service yields no items, and finally frees the
					// name for later lookups.
					return EmptyItems;
				}
				finally
				{
					_requestedItems.Remove(reportItemName);
				}
			}
		}

		private static IEnumerable<ITextBox> GetTextBoxes(ILayoutArea area)
		{
			// A text box ends the descent; otherwise children are searched recursively, depth
			// first.
			if (area.ReportItem is ITextBox t)
				return new[] { t };
			if (area is GridCell2 cell)
			{
				t = cell.Content.ReportItem as ITextBox;
				if (t != null)
					return new[] { t };
			}
			if (area.Children != null && area.Children.Count() > 0)
				return area.Children.SelectMany(GetTextBoxes);
			return Array.Empty<ITextBox>();
		}

		private static IEnumerable<ITextBox> GetHiddenTextBoxes(ILayoutArea area)
		{
			// Finds the nearest ancestor whose content range is owned by a table; only tables with
			// hidden columns are searched.
			var table = area.Parent?.Flatten(x => x.Parent)
				.Select(x => x.ContentRange?.Owner)
				.OfType<ITable>()
				.FirstOrDefault();
			if (table != null && table.Columns.Any(c => c.Hidden))
			{
				// Detail, header and footer rows are kept only when their data scope id equals
				// that of the area's report item.
				var rows = table.Details.SelectMany(d => d.Rows)
					.OfType<ITableRow>()
					.Concat(table.Header.OfType<ITableRow>())
					.Concat(table.Footer.OfType<ITableRow>())
					.Where(d => ((TableRowComponent)d).DataScope.Id == ((IDataScopeInternal)area.ReportItem).Id);
				if (rows != null)
				{
					return rows.SelectMany(o => TableRowExtensions.GetCellsFromHiddenColumns(o)).SelectMany(o => o.ReportItems).OfType<ITextBox>();
				}
			}
			return Array.Empty<ITextBox>();
		}

		private static bool InPageSection(ILayoutArea area)
		{
			while (area != null)
			{
				if (area is ILayoutSection)
					return true;
				if (area.ContentRange is IFixedPageLayoutRange)
					return true;
				if (!(area.ReportItem is IRectangle))
					break;
				area = area.Parent;
			}
			return false;
		}
	}
}
