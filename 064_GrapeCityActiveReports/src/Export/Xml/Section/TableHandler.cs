/*
 * Flattens a table into page objects. For each cell of each row, the cell's page is converted to a
 * filtered page and passed to PageObjectBuilder.BuildPageObjects. The results are concatenated in
 * row order, then cell order, and the caller's text layout is carried into every cell context.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	internal class TableHandler
	{
		public static IList<PageObject> PageObjectsFromTable(GrapeCity.ActiveReports.Document.Section.Table table,
			PageObjectBuilder.PageContext handlerContext,
			GrapeCity.ActiveReports.IFontResolver fontResolver,
			GrapeCity.ActiveReports.Document.CompatibilityModes compatibilityMode, PreserveHiddenText preserveHiddenText)
		{
			var list = new List<PageObject>();
			foreach (Row row in table.Rows)
			{
				foreach (PageCell cell in row.Cells)
				{
					// A fresh copy of the table origin is taken per cell, so offsets from one cell
					// never carry into the next.
					var position = table.Bounds.Location;

					position.X += cell.Bounds.Location.X;
					position.Y += cell.Bounds.Location.Y;

					var l = PageObjectBuilder.BuildPageObjects(new PageObjectBuilder.PageContext(
						GrapeCity.ActiveReports.Document.Section.Document.Filters.FilteredDocumentFactory.ConvertToFilteredPage(cell.Page), position, handlerContext.TextLayout),
						fontResolver, compatibilityMode, preserveHiddenText);
					list.AddRange(l);
				}
			}

			return list;
		}
	}
}
