/*
 * Holds the layout settings of one band of a banded list: grow and shrink flags, page-break flags,
 * repeat and print-at-bottom flags, and the report items placed in it. BandedListConverter reads
 * these to write header, footer and detail band XML.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal class Band : ReportItem
	{
		/// <summary>
		/// All flags default to false. The converter writes CanGrow only when it is false, so a
		/// freshly built Band emits a CanGrow element of False unless CanGrow is set.
		/// </summary>
		private bool _canGrow;
		private bool _canShrink;
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private bool _repeatOnNewPage;
		private ReportItemCollection _subReportItems;
		private bool _printAtBottom;

		/// <summary>
		/// Default constructor
		/// </summary>
		public Band()
		{
			// Visibility must stay non-null because the converter reads Visibility.Hidden without
			// checking it for null.
			Style = new Style();
			Visibility = new Visibility();
			ReportItems = new ReportItemCollection();
		}

		/// <summary>
		/// CanGrow Property
		/// </summary>
		public bool CanGrow { get { return _canGrow; } set { _canGrow = value; } }

		/// <summary>
		/// CanShrink Property
		/// </summary>
		public bool CanShrink { get { return _canShrink; } set { _canShrink = value; } }

		public bool PageBreakAtStart { get { return _pageBreakAtStart; } set { _pageBreakAtStart = value; } }

		public bool PageBreakAtEnd { get { return _pageBreakAtEnd; } set { _pageBreakAtEnd = value; } }

		/// <summary>
		/// RepeatOnNewPage Property
		/// </summary>
		public bool RepeatOnNewPage { get { return _repeatOnNewPage; } set { _repeatOnNewPage = value; } }

		/// <summary>
		/// ReportItems Property
		/// </summary>
		public ReportItemCollection ReportItems { get { return _subReportItems; } private set { _subReportItems = value; } }

		/// <summary>
		/// PrintAtBottom Property
		/// </summary>
		public bool PrintAtBottom { get { return _printAtBottom; } set { _printAtBottom = value; } }
	}
}
