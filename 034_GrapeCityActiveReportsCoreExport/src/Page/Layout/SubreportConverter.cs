/*
 * Converts a subreport to a layout element, or null when it has no report. When NoRows is set and
 * the no-rows text is non-empty, that textbox fills one cell as wide as the report. Otherwise
 * several visible sections go to MultiSection. A single section flows its body items, or yields
 * one empty cell. The subreport's style, position, bookmark and height are then set on the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class SubreportConverter
	{
		public static ILayoutElement Convert(ISubreport subReport)
		{
			return Convert(subReport, System.Threading.CancellationToken.None);
		}

		public static ILayoutElement Convert(ISubreport subReport, System.Threading.CancellationToken cancel)
		{
			if (subReport.Report == null)
			{
				return null;
			}
			LayoutGrid result;
			List<ReportSectionBase> sections;
			if (subReport.NoRows && !string.IsNullOrEmpty(((ITextItem)subReport.NoRowsTextBox).ContentValue))
			{
				result = LayoutGrid.OneCell(subReport.NoRowsTextBox, ((IReportItem)subReport).Left, ((IReportItem)subReport).Top, subReport.Report.Width, ((IReportItem)subReport).Height);
				CellBuilder.SetReportItem(result[0, 0], subReport.NoRowsTextBox, cancel);
			}
			else
			{
				// sections is assigned here before MultiSection can run, since the local function
				// reads it.
				sections = ((ReportBase)(object)subReport.Report).VisibleReportSections.ToList();
				if (sections.Count > 1)
					return MultiSection();
				IEnumerable<IReportItem> items = sections.SelectMany(i => ((IReportItemContainer)i.Body).ReportItems);
				Length width = sections[0].Width;
				result = items.Any()
					? FlowLayout.vw(items, width, ((IReportItem)subReport).Height, cancel)
					: LayoutGrid.OneCell(subReport, ((IReportItem)subReport).Left, ((IReportItem)subReport).Top, width, ((IReportItem)subReport).Height);
			}

			result.Style = ((IReportItem)subReport).Style;
			result.Left = ((IReportItem)subReport).Left;
			result.Top = ((IReportItem)subReport).Top;
			result.Bookmark = ((IReportItem)subReport).Bookmark;
			result.Height = ((IReportItem)subReport).Height;
			return result;

			// Builds one grid per section, placed at zero offsets and sized to the section body,
			// inside a non-grid container.
			LayoutContainer MultiSection()
			{
				List<LayoutGrid> rects = new List<LayoutGrid>(sections.Count);
				foreach (var section in sections)
				{
					IEnumerable<IReportItem> reportItems = ((IReportItemContainer)section.Body).ReportItems;
					LayoutGrid rect = reportItems.Any()
						? FlowLayout.vw(reportItems, section.Width, section.Body.Height, cancel)
						: LayoutGrid.OneCell(subReport, Length.Zero, Length.Zero, section.Width, section.Body.Height);
					rect.Height = section.Body.Height;
					// A reference comparison sets a break after every section except the last, so
					// each section starts a new page.
					rect.PageBreakAfter = (object)section != (object)sections[sections.Count - 1];
					rect.Style = ((IReportItem)subReport).Style;
					rect.Bookmark = ((IReportItem)subReport).Bookmark;
					rects.Add(rect);
				}

				// The container spans the widest section and keeps the subreport's position and
				// height.
				return new LayoutContainer(rects.Cast<ILayoutElement>(), false)
				{
					Left = ((IReportItem)subReport).Left,
					Top = ((IReportItem)subReport).Top,
					Width = sections.Max(i => i.Width),
					Height = ((IReportItem)subReport).Height
				};
			}
		}
	}
}
