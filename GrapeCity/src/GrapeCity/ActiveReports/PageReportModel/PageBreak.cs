using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents instructions for the behavior of explicit page break between groups.
	/// </summary>
	public  class PageBreak
	{
		private BreakLocation _breakLocation;
		private StartNewPage _newPage;

		/// <summary>
		/// Disabled and ResetPageNumber both start as the constant expression false, which matches
		/// their DefaultValue(false) attributes.
		/// </summary>
		private ExpressionInfo _disabled = ExpressionInfo.Parse("false");
		private ExpressionInfo _resetPageNumber = ExpressionInfo.Parse("false");



		/// <summary>
		/// Initializes a new instance of the <see cref="PageBreak" /> class.
		/// </summary>
		public PageBreak()
		{
		}

		/// <summary>
		/// Gets or sets the location of the page break associated with this grouping.
		/// </summary>
		/// <value>The break location.</value>
		[System.ComponentModel.DefaultValue(BreakLocation.None)]
		public BreakLocation BreakLocation
		{
			get { return _breakLocation; }
			set
			{
				_breakLocation = value;
			}
		}

		/// <summary>
		/// Gets or sets an expression that determines whether a page break should be disabled.
		/// </summary>
		/// <value>The disabled.</value>
		[ExpressionBaseType(typeof(bool)), System.ComponentModel.DefaultValue(false)]
		public ExpressionInfo Disabled
		{
			get { return _disabled; }
			set
			{
				// The field is written only after ValidateBoolean returns, so a rejected
				// expression never replaces the stored one.
				ReportValidator.ValidateBoolean(value);
				_disabled = value;
			}
		}

		/// <summary>
		/// Gets or sets an expression that determines how page numbering should be handled when a group instance encounters a page break.
		/// </summary>
		/// <value>Returns true if page numbering should restart at 1 after each page break, false to allow page numbers to be sequential. Default is false.</value>
		[ExpressionBaseType(typeof(bool)), System.ComponentModel.DefaultValue(false)]
		public ExpressionInfo ResetPageNumber
		{
			get { return _resetPageNumber; }
			set
			{
				// Same check as Disabled: the field is written only after ValidateBoolean returns.
				ReportValidator.ValidateBoolean(value);
				_resetPageNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the control should start a new page when this page is active.
		/// </summary>
		/// <value>The new page.</value>
		public StartNewPage NewPage
		{
			get { return _newPage; }
			set
			{
				_newPage = value;
			}
		}
	}
}
