// Written for the build: the mail message layout of the page HTML export (declared in no version of the tree; the
// context's EmailPageRenderer and CellRegionCollector name it). Mail readers ignore positioned boxes, so a page section
// becomes a table whose column and row lines are the edges of its items; each item fills the cells it spans.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal class EmailRenderer : AreaRendererBase
    {
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags flags)
        {
            var writer = context.BodyWriter;
            var units = context.MainContext.Units;
            var columnLocations = new SortedList<float, object>();
            var rowLocations = new SortedList<float, object>();
            FillLocations(new[] { layoutArea.Left, layoutArea.Left + layoutArea.Width }, columnLocations);
            FillLocations(new[] { 0f, layoutArea.Height }, rowLocations);
            if (layoutArea.Children != null)
                foreach (var child in layoutArea.Children)
                {
                    if (HtmlFormatter.IsHiddenOrInlined(child))
                        continue;
                    GetGridLines(layoutArea.Top, child, out var childColumns, out var childRows);
                    FillLocations(childColumns, columnLocations);
                    FillLocations(childRows, rowLocations);
                }
            var columns = columnLocations.Keys;
            var rows = rowLocations.Keys;
            var starts = new Dictionary<(int, int), LayoutCell>();
            var covered = new HashSet<(int, int)>();
            foreach (var cell in CollectRegions(layoutArea, columns, rows))
            {
                var r = cell.Region;
                if (r.LastColumn < r.FirstColumn || r.LastRow < r.FirstRow || covered.Contains((r.FirstRow, r.FirstColumn)))
                    continue;
                starts[(r.FirstRow, r.FirstColumn)] = cell;
                for (var row = r.FirstRow; row <= r.LastRow; row++)
                    for (var column = r.FirstColumn; column <= r.LastColumn; column++)
                        covered.Add((row, column));
            }

            writer.BeginElement("td");
            writer.BeginElement("table", Table(true));
            writer.AddAttribute("style", "border-collapse:collapse;table-layout:fixed;width:" + HtmlFormatter.GetTranslatedLength(layoutArea.Width, units) + ";");
            for (var row = 0; row < rows.Count - 1; row++)
            {
                writer.BeginElement("tr");
                writer.AddAttribute("style", "height:" + HtmlFormatter.GetTranslatedLength(rows[row + 1] - rows[row], units) + ";");
                for (var column = 0; column < columns.Count - 1; column++)
                {
                    if (starts.TryGetValue((row, column), out var cell))
                    {
                        var renderer = context.MainContext.GetRenderer(cell.LayoutArea);
                        var region = cell.Region;
                        renderer?.RenderArea(context, cell.LayoutArea, new RenderFlags(RenderOptions.InTable | RenderOptions.NoPositioning,
                            region.LastRow - region.FirstRow + 1, region.LastColumn - region.FirstColumn + 1));
                    }
                    else if (!covered.Contains((row, column)))
                    {
                        writer.BeginElement("td");
                        writer.AddAttribute("style", "width:" + HtmlFormatter.GetTranslatedLength(columns[column + 1] - columns[column], units) + ";");
                        writer.EndElement();
                    }
                }
                writer.EndElement();
            }
            writer.EndElement();
            writer.EndElement();
        }

        /// <summary>The cells of the area's items on the grid.</summary>
        protected virtual ICollection<LayoutCell> CollectRegions(ILayoutArea area, IList<float> columns, IList<float> rows)
        {
            var cells = new List<LayoutCell>();
            if (area.Children != null)
                foreach (var child in area.Children)
                    if (!HtmlFormatter.IsHiddenOrInlined(child))
                        cells.Add(GetSpan(area.Top, child, columns, rows));
            return cells;
        }

        /// <summary>An item's edges: columns at its left and right, rows at its top and bottom below the section's top.</summary>
        protected virtual void GetGridLines(float top, ILayoutArea area, out ICollection<float> columns, out ICollection<float> rows)
        {
            columns = new[] { area.Left, area.Left + area.Width };
            rows = new[] { area.Top - top, area.Top - top + area.Height };
        }

        /// <summary>The grid cells an item covers: from the lines at its top left to those before its bottom right.</summary>
        protected LayoutCell GetSpan(float top, ILayoutArea area, IList<float> columns, IList<float> rows)
        {
            var firstColumn = columns.IndexOf(area.Left);
            var lastColumn = columns.IndexOf(area.Left + area.Width) - 1;
            var firstRow = rows.IndexOf(area.Top - top);
            var lastRow = rows.IndexOf(area.Top - top + area.Height) - 1;
            return new LayoutCell(new CellRange(firstColumn, firstRow, lastColumn, lastRow), area);
        }

        public static void FillLocations(ICollection<float> locations, SortedList<float, object> target)
        {
            foreach (var location in locations)
                if (!target.ContainsKey(location))
                    target.Add(location, null);
        }

        /// <summary>The attributes of a layout table: no padding or spacing between cells.</summary>
        public static NameValueCollection Table(bool noSpacing)
        {
            var attributes = new NameValueCollection();
            if (noSpacing)
            {
                attributes.Add("cellpadding", "0");
                attributes.Add("cellspacing", "0");
            }
            attributes.Add("border", "0");
            return attributes;
        }
    }
}
