/*
 * Resolves a ReportItems["name"] lookup in an expression to the text box that the name refers to,
 * relative to where the expression is evaluated. With no layout area, or when the area lies in a
 * page section or fixed-page range, it asks the page information service for every matching item
 * on the current page. Otherwise it searches outward from the current layout area for same-named
 * text boxes, also looks in cells of hidden table columns, and favours matches within the supplied
 * column areas. Results are wrapped in ReportItem, which exposes only Name and Value.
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
    /// Name and value pair for one text box, set only at construction.
    /// </summary>
    public sealed class ReportItem
    {
        internal ReportItem(string name, object value)
        {
            Value = value;
            Name = name;
        }

        public object Value { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Matches "Value" and "Name" case-insensitively; any other property name yields null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Properties")]
        public object this[string name]
        {
            get
            {
                if (String.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
                    return Value;
                if (String.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
                    return Name;
                return null;
            }
        }
    }

    public sealed class ReportItems
    {
        /// <summary>
        /// Shared result for every no-match case, so callers get an empty array rather than null.
        /// </summary>
        private static readonly ReportItem[] EmptyItems = new ReportItem[0];

        private readonly IPageInformationService _pageInfo;
        private readonly ILayoutArea _layoutArea;
        /// <summary>
        /// Optional areas of the current column; when given, matches inside them take priority.
        /// </summary>
        private readonly IEnumerable<ILayoutArea> _columnItems;

        internal ReportItems(IPageInformationService pageInfo, ILayoutArea layoutArea, IEnumerable<ILayoutArea> columnItems = null)
        {
            _pageInfo = pageInfo;
            _layoutArea = layoutArea;
            _columnItems = columnItems;
        }


        public ReportItem[] this[string reportItemName]
        {
            get
            {
                // Both lookup paths need the page information service, so without it nothing can
                // be found.
                if (_pageInfo == null)
                    return EmptyItems;
                if (_layoutArea == null)
                    return GetPageItems(reportItemName);
                // Items in a page section or fixed-page range resolve against the whole current
                // page.
                if (InPageSection(_layoutArea))
                    return GetPageItems(reportItemName);
                ITextBox ftb = null;
                var regularTextBoxes = FindTextBoxes(_layoutArea, reportItemName, GetTextBoxes);
                var hiddenTextBoxes = FindTextBoxes(_layoutArea, reportItemName, GetHiddenTextBoxes);
                if (_columnItems != null)
                {
                    var columnTextBoxes = FindTextBoxesInColumn(reportItemName, _columnItems, GetTextBoxes);
                    // A column match that the outward or hidden search also found wins; for
                    // example, if the column holds two "Total" boxes and the outward search found
                    // the second, that one is used, otherwise whichever column match the set
                    // yields first.
                    ftb = columnTextBoxes.FirstOrDefault(a => regularTextBoxes.Contains(a) || hiddenTextBoxes.Contains(a));
                    if (ftb == null)
                        ftb = columnTextBoxes.FirstOrDefault();
                }
                // Fallback order is nearest outward match, then a hidden-column match.
                if (ftb == null)
                    ftb = regularTextBoxes.FirstOrDefault();
                if (ftb == null)
                    ftb = hiddenTextBoxes.FirstOrDefault();
                if (ftb == null)
                    return EmptyItems;
                // This path returns at most one item, even when several text boxes share the name.
                return new[] { new ReportItem(ftb.Name, ftb.Value) };
            }
        }

        private static IEnumerable<ITextBox> FindTextBoxesInColumn(string name, IEnumerable<ILayoutArea> layoutAreas, Func<ILayoutArea, IEnumerable<ITextBox>> func)
        {
            // Name comparison is exact and case-sensitive; the HashSet removes duplicates
            // collected from overlapping areas.
            return new HashSet<ITextBox>(layoutAreas.SelectMany(func).Where(by => by.Name == name));
        }

        private static IEnumerable<ITextBox> FindTextBoxes(ILayoutArea layoutArea, string name, Func<ILayoutArea, IEnumerable<ITextBox>> func)
        {
            // Tracks the child the walk just climbed out of, so its subtree, already searched, is
            // skipped at the next level; on the first pass it is null and only excludes null
            // children.
            ILayoutArea currentLayoutArea = null;
            while (layoutArea != null)
            {
                if (layoutArea.Children != null)
                {
                    // Stops at the closest level with any match and returns all matches from that
                    // level.
                    var items = layoutArea.Children.Except(new[] { currentLayoutArea }).SelectMany(func).Where(by => by.Name == name).ToArray();
                    if (items.Length > 0)
                        return new HashSet<ITextBox>(items);
                }
                // Climbs past grid cell wrappers and parents with at most one child, since those
                // hold nothing beyond the branch just searched; the climb stops at a parent with
                // several children.
                do {
                    currentLayoutArea = layoutArea;
                    layoutArea = layoutArea.Parent;
                    if (layoutArea == null)
                        break;
                    if (layoutArea is CellCollection2)
                        continue;
                    if (layoutArea is GridCell3)
                        continue;
                    // The lifted comparison is false for null Children, so such a parent also ends
                    // the climb.
                    if (!(layoutArea.Children?.Count <= 1))
                        break;
                }
                while (true);
            }
            // Reached the root without a match.
            return new ITextBox[0];
        }

        private ReportItem[] GetPageItems(string name)
        {
            // An invalid result gives no items; a non-enumerable value is treated as empty and
            // only ITextBox entries are kept.
            var result = _pageInfo.GetReportItemsOnCurrentPage(name);
            if (!result.ValueIsValid)
                return EmptyItems;
            return (result.Value as IEnumerable ?? new object[0])
                .OfType<ITextBox>()
                .Select(cb => new ReportItem(cb.Name, cb.Value))
                .ToArray();
        }

        /// <summary>
        /// Flattens an area to text boxes: the area's own text box, a grid cell's content text box,
        /// otherwise all descendants recursively.
        /// </summary>
        private static IEnumerable<ITextBox> GetTextBoxes(ILayoutArea layoutArea)
        {
            if (layoutArea.ReportItem is ITextBox tb)
                return new[] { tb };
            var ch = layoutArea as GridCell3;
            if (ch != null)
            {
                if (ch.Content.ReportItem is ITextBox rb)
                    return new[] { rb };
            }
            if (layoutArea.Children != null && layoutArea.Children.Count() > 0)
            {
                return layoutArea.Children.SelectMany(GetTextBoxes);
            }
            return new ITextBox[0];
        }

        /// <summary>
        /// Finds the nearest enclosing table through the parent chain; only when it has a hidden
        /// column are text boxes gathered from hidden-column cells of detail, header and footer
        /// rows whose data scope id equals that of this area's report item, which must therefore
        /// implement IDataScopeInternal.
        /// </summary>
        private static IEnumerable<ITextBox> GetHiddenTextBoxes(ILayoutArea layoutArea)
        {
            var currArea = layoutArea;
            var table = currArea.Parent
                ?.Flatten(a => a.Parent)
                .Select(ce => ce.ContentRange?.Owner)
                .OfType<ITable>()
                .FirstOrDefault();
            if (table != null && table.Columns.Any(cg => cg.Hidden))
            {
                var rows = table.Details.SelectMany(ch => ch.Rows).OfType<ITableRow>()
                    .Concat(table.Header.OfType<ITableRow>())
                    .Concat(table.Footer.OfType<ITableRow>())
                    .Where(cp => ((TableRowComponent)cp).DataScope.Id == ((IDataScopeInternal)layoutArea.ReportItem).Id);
                if (rows != null)
                    return rows
                        .SelectMany(cr => TableRowCellExtensions.GetCellsFromHiddenColumns(cr))
                        .SelectMany(cs => cs.ReportItems)
                        .OfType<ITextBox>();
            }
            return new ITextBox[0];
        }

        /// <summary>
        /// Checks the start area and moves to its parent only while the current area holds a
        /// rectangle; a layout section or fixed-page range anywhere in that chain gives true.
        /// </summary>
        private static bool InPageSection(ILayoutArea layoutArea)
        {
            for (; layoutArea != null; layoutArea = layoutArea.Parent)
            {
                if (layoutArea is ILayoutSection)
                    return true;
                if (layoutArea.ContentRange is IFixedPageLayoutRange)
                    return true;
                if (!(layoutArea.ReportItem is IRectangle))                
                    break;
            }
            return false;
        }
    }
}
