/*
 * Holds the size, numbering and paper settings of one laid-out page, along with its group and
 * theme indexes and its first-in-section and last-in-document flags, all fixed at construction.
 * The page numbers are stored 1-based from zero-based arguments. Header, body and footer areas are
 * not constructor arguments: they stay null until SetSections fills them.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class LayoutPage : ILayoutPage, ILayoutPrintPage, IReportSectionLayoutPage
	{
		internal readonly int columnIndex;
		internal readonly int rowIndex;
		internal readonly int sectionIndex;
		internal readonly int layoutIndex;

		private readonly bool _isFirstInSection;
		public bool IsFirstInSection => _isFirstInSection;

		/// <summary>
		/// Unlike the paper values, the label is not set by the constructor and can be changed at
		/// any time.
		/// </summary>
		private string _sectionLabel;

		public string SectionLabel
		{
			get { return _sectionLabel; }
			set { _sectionLabel = value; }
		}

		/// <summary>
		/// Both numbers are shifted to 1-based and can differ, for example pageIndex 4 with
		/// pageNumber 2 gives OriginalPageNumber 5 and PageNumber 3.
		/// </summary>
		public LayoutPage(SizeF size, int pageIndex, int pageNumber, int groupIndex, int themeIndex, int leftIndent, int topIndent, int rightIndent, int bottomIndent,
			bool isLastPageInDocument, PaperOrientation orientation, float paperWidth, float paperHeight, float paperLeftMargin,
			float paperTopMargin, float paperrRightMargin, float paperBottomMargin, bool isFirstInSection)
		{
			OriginalPageNumber = pageIndex + 1;
			PageNumber = pageNumber + 1;
			IsLastInDocument = isLastPageInDocument;
			GroupIndex = groupIndex;
			ThemeIndex = themeIndex;
			Width = size.Width;
			Height = size.Height;

			// The four indent arguments are stored, in order left, top, right and bottom, into the
			// column, row, section and layout index fields.
			columnIndex = leftIndent;
			rowIndex = topIndent;
			sectionIndex = rightIndent;
			layoutIndex = bottomIndent;

			_paperOrientation = orientation;
			_paperWidth = paperWidth;
			_paperHeight = paperHeight;
			_paperLeftMargin = paperLeftMargin;
			_paperTopMargin = paperTopMargin;
			_paperRightMargin = paperrRightMargin;
			_paperBottomMargin = paperBottomMargin;
			_isFirstInSection = isFirstInSection;
		}

		private readonly PaperOrientation _paperOrientation;

		public PaperOrientation PaperOrientation => _paperOrientation;

		private readonly float _paperWidth;
		public float PaperWidth => _paperWidth;

		private readonly float _paperHeight;
		public float PaperHeight => _paperHeight;

		private readonly float _paperLeftMargin;
		public float PaperLeftMargin => _paperLeftMargin;

		private readonly float _paperTopMargin;
		public float PaperTopMargin => _paperTopMargin;

		private readonly float _paperRightMargin;
		public float PaperRightMargin => _paperRightMargin;

		private readonly float _paperBottomMargin;
		public float PaperBottomMargin => _paperBottomMargin;

		public int GroupIndex { get; private set; }
		public int ThemeIndex { get; private set; }
		public int OriginalPageNumber { get; private set; }
		public int PageNumber { get; private set; }
		public bool IsLastInDocument { get; private set; }

		public ILayoutArea BodyArea { get; private set; }

		public float Width { get; private set; }

		public float Height { get; private set; }

		public ILayoutArea Header { get; private set; }

		public ILayoutArea Footer { get; private set; }

		/// <summary>
		/// Takes exactly three sections in the order header, body, footer. A null array throws
		/// ArgumentNullException and any other length throws ArgumentException, in both cases
		/// before any area is changed. A later call replaces all three.
		/// </summary>
		public void SetSections(ILayoutSection[] sections)
		{
			if (sections == null)
			{
				throw new System.ArgumentNullException(nameof(sections));
			}
			else if (sections.Length != 3)
			{
				throw new System.ArgumentException($"Expected 3 page sections got {sections.Length}", nameof(sections));
			}

			Header = sections[0];
			BodyArea = sections[1];
			Footer = sections[2];
		}
	}
}
