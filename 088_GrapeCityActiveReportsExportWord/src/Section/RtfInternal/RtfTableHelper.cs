using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfInternal
{
	/// <summary>
	/// Writes a table canvas item as an RTF table: a row of cells a table row, each cell's content written by the
	/// export as a small page of its own.
	/// </summary>
	internal sealed class RtfTableHelper
	{
		private const float TwipsPerInch = 1440;
		private readonly GrapeCity.ActiveReports.Document.Section.Table _table;
		private readonly IFilteredPage _page;
		private readonly RtfExport _export;
		private readonly RtfHelper _rtfGen;
		private readonly PointF _offset;

		public RtfTableHelper(GrapeCity.ActiveReports.Document.Section.Table table, IFilteredPage page, RtfExport export, RtfHelper rtfGen, PointF offset)
		{
			_table = table;
			_page = page;
			_export = export;
			_rtfGen = rtfGen;
			_offset = offset;
		}

		public void Render(RtfExportContext rtfContext, IFontNameResolver fontNameResolver)
		{
			if (_table == null)
				return;
			bool fontsAdded = false;
			float tableLeft = _table.Bounds.X + _offset.X - _page.Margins.Left;
			foreach (Row row in _table.Rows)
			{
				_rtfGen.OutputTextRaw(string.Format(CultureInfo.InvariantCulture, "\\trowd\\trgaph0\\trleft{0}", (int)(tableLeft * TwipsPerInch)));
				foreach (PageCell cell in row.Cells)
				{
					int right = (int)((tableLeft + cell.Bounds.Right) * TwipsPerInch);
					_rtfGen.OutputTextRaw(string.Format(CultureInfo.InvariantCulture, "\\cellx{0}", right));
				}
				foreach (PageCell cell in row.Cells)
				{
					_rtfGen.OutputTextRaw("\\pard\\intbl");
					_rtfGen.controlWordUnDelimited();
					if (cell.Page != null)
					{
						var cellPage = FilteredDocumentFactory.ConvertToFilteredPage(cell.Page);
						// The cells' fonts follow the page's in the font table (the context's PageCellFontOffSet).
						if (!fontsAdded)
						{
							foreach (GrapeCity.ActiveReports.Document.Drawing.Font font in cellPage.Fonts)
								_rtfGen.FontList.Add(font);
							fontsAdded = true;
						}
						_export.GenPage(true, cellPage, _rtfGen, rtfContext, fontNameResolver);
					}
					_rtfGen.OutputTextRaw("\\cell");
					_rtfGen.controlWordUnDelimited();
				}
				_rtfGen.OutputTextRaw("\\row\r\n");
			}
			_rtfGen.ResetParagraph();
		}
	}
}
