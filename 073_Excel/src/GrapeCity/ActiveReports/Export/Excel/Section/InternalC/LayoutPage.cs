using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A report page laid out as rows and columns of the sheet.</summary>
	internal sealed class LayoutPage
	{
		public LayoutPage(SizeF size, Margins margins, bool appendPageBreak)
			: this(size, margins, appendPageBreak, new List<LayoutRow>(), new List<LayoutColumn>())
		{
		}

		public LayoutPage(SizeF size, Margins margins, bool appendPageBreak, List<LayoutRow> layoutRows, List<LayoutColumn> layoutColumns)
		{
			Size = size;
			Margins = margins;
			AppendPageBreak = appendPageBreak;
			LayoutRows = layoutRows;
			LayoutColumns = layoutColumns;
		}

		public SizeF Size { get; }

		public Margins Margins { get; }

		/// <summary>A page break goes below the page's last row.</summary>
		public bool AppendPageBreak { get; }

		public List<LayoutRow> LayoutRows { get; set; }

		public List<LayoutColumn> LayoutColumns { get; set; }
	}
}
