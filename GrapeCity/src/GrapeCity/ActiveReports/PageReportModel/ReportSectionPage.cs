using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Describes a report section page of a page report.
	/// </summary>
	[ToolboxItem(false)]
	public class ReportSectionPage : ReportComponent, IReportComponentContainer
	{
		private Length _pageHeight;
		private Length _pageWidth;

		private PaperOrientation _paperOrientation;
		private Length _leftMargin;
		private Length _rightMargin;
		private Length _topMargin;
		private Length _bottomMargin;

		private int _columns = 1;
		private Length _columnSpacing;

		private PageHeaderFooter _pageHeader;
		private PageHeaderFooter _pageFooter;

		/// <summary>
		/// The paper orientation of the page.
		/// </summary>
		public PaperOrientation PaperOrientation
		{
			get { return _paperOrientation; }
			set { _paperOrientation = value; }
		}

		/// <summary>
		/// The height of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length PageHeight
		{
			get { return _pageHeight; }
			set
			{
				// Page height must lie between zero and 1000 inches.
				ReportValidator.ValidateLength(value, Length.Zero, new Length("1000in"));
				_pageHeight = value;
			}
		}

		/// <summary>
		///The width of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length PageWidth
		{
			get { return _pageWidth; }
			set { _pageWidth = ReportValidator.ValidateLength(value); }
		}

		/// <summary>
		/// The left margin of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length LeftMargin
		{
			get { return _leftMargin; }
			set { _leftMargin = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// The right margin of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length RightMargin
		{
			get { return _rightMargin; }
			set { _rightMargin = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// The top margin of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length TopMargin
		{
			get { return _topMargin; }
			set { _topMargin = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// The bottom margin of the page.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length BottomMargin
		{
			get { return _bottomMargin; }
			set { _bottomMargin = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// Number of columns per page. If PageWidth*Columns (plus margins and spacing between columns) exceeds the width the renderer supports, the renderer starts a new page to show subsequent columns.
		/// </summary>
		public int Columns
		{
			get { return _columns; }
			set
			{
				// Allowed range is 1 to 1000 columns.
				ReportValidator.ValidateInteger(value, 1, 1000);
				_columns = value;
			}
		}

		/// <summary>
		/// The distance between columns, if Columns is greater than 1.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length ColumnSpacing
		{
			get { return _columnSpacing; }
			set { _columnSpacing = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// Page header contents. Usually a structured gridlike layout. Content will be applied to top margin of pagination.
		/// </summary>
		public PageHeaderFooter PageHeader
		{
			get { return _pageHeader; }
			set
			{
				// The replaced header keeps its old Parent; only the new one is linked to this
				// page.
				_pageHeader = value;
				if (_pageHeader != null)
				{
					_pageHeader.Parent = this;
				}
			}
		}

		/// <summary>
		/// Page footer contents. Usually a structured gridlike layout. Content will be applied to bottom margin of pagination. When using a paginated renderer, visibility will be determined individually per page based on how content does or doesn't fit.
		/// </summary>
		public PageHeaderFooter PageFooter
		{
			get { return _pageFooter; }
			set
			{
				_pageFooter = value;
				if (_pageFooter != null)
				{
					_pageFooter.Parent = this;
				}
			}
		}

        /// <summary>
        /// An actually used enumerator of report items declared in either PageHeader or PageFooter. Invisible items will also be retrned.
        /// </summary>
        public ReportComponentCollection Components
        {
            // Contains only the header and footer themselves, never their items; each call returns
            // a new collection.
            get
            {
                var components = new List<IReportComponent>();
                if (_pageHeader != null)
                    components.Add(_pageHeader);

                if (_pageFooter != null)
                    components.Add(_pageFooter);
                return new ReportComponentCollection(components.ToArray());
            }
        }
    }
}
