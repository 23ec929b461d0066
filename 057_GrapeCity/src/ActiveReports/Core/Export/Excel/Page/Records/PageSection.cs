/*
 * Describes a run of report pages placed on one worksheet: first page number, boundaries, page
 * layouts and an optional name. The worksheet is assigned after construction through the Worksheet
 * property.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class PageSection
	{
		public readonly int StartPageNumber;
		public readonly int PageCount;
		public readonly PageBoundaries BoundaryInfo;
		public readonly ICollection<PageLayout> PageAreas;
		public readonly string Name;
		private ExcelWorksheet worksheet;

		public PageSection(int startPageNumber, PageBoundaries boundaryInfo, ICollection<PageLayout> pageAreas, string name = null)
		{
			this.StartPageNumber = startPageNumber;
			this.BoundaryInfo = boundaryInfo;
			this.PageAreas = pageAreas;
			this.Name = name;

			// PageCount is captured once here, so items added to pageAreas later do not change it.
			this.PageCount = pageAreas.Count;
		}

		public ExcelWorksheet Worksheet
		{
			get => worksheet;
			set => worksheet = value;
		}
	}
}
