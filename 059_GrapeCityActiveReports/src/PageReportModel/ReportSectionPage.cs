using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the RDL &lt;Page> element.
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

		private Length _columnSpacing;

		private PageHeaderFooter _pageHeader;

		private PageHeaderFooter _pageFooter;

		/// <summary>
		/// Gets or sets PaperOrientation, which represents the paper orientation of the current page.
		/// </summary>
		public PaperOrientation PaperOrientation
		{
			get
			{
				return this._paperOrientation;
			}
			set
			{
				this._paperOrientation = value;
			}
		}

		/// <summary>
		/// Height of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.PageHeight"/> is less than zero.
		///	</exception>
		public Length PageHeight
		{
			get
			{
				return this._pageHeight;
			}
			set
			{
				// Page height must be between zero and 1000 inches; values outside that range fail
				// here.
				ValidationUtils.ValidateLength(value, Length.Zero, new Length("1000in"));
				this._pageHeight = value;
			}
		}

		/// <summary>
		/// Width of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.PageWidth"/> value should not be negative.
		/// </exception>
		public Length PageWidth
		{
			get
			{
				return this._pageWidth;
			}
			set
			{
				this._pageWidth = ValidationUtils.ValidateLength(value);
			}
		}

		/// <summary>
		/// Length of the left margin of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.LeftMargin"/> is negative.
		/// </exception>
		public Length LeftMargin
		{
			get
			{
				return this._leftMargin;
			}
			set
			{
				this._leftMargin = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Length of the right margin of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.RightMargin"/> is negative.
		/// </exception>
		public Length RightMargin
		{
			get
			{
				return this._rightMargin;
			}
			set
			{
				this._rightMargin = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Length of the top margin of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.TopMargin"/> is negative.
		/// </exception>
		public Length TopMargin
		{
			get
			{
				return this._topMargin;
			}
			set
			{
				this._topMargin = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Length of the bottom margin of the current page.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.BottomMargin"/> is negative.
		/// </exception>
		public Length BottomMargin
		{
			get
			{
				return this._bottomMargin;
			}
			set
			{
				this._bottomMargin = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Gets or sets the number of report columns if the ReportSection uses the multi-column layout.
		/// </summary>
		/// <remarks>
		/// If the value is not set, the default value is 1.
		/// This value specifies the desired number of columns, but the number that is returned might be less, depending on the available space on the page.
		/// </remarks>
		///	<exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		///     If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.Columns"/> is less than 1 or greater than 1000.
		///	</exception>
		public int Columns
		{
			get
			{
				return this._columns;
			}
			set
			{
				// Columns accepts 1 to 1000; the field starts at 1.
				ValidationUtils.ValidateInteger(value, 1, 1000);
				this._columns = value;
			}
		}

		/// <summary>
		/// Distance between columns specified by <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.Columns"/>.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		///		If the <see cref="P:GrapeCity.ActiveReports.PageReportModel.ReportSectionPage.ColumnSpacing"/> is negative.
		///	</exception>
		public Length ColumnSpacing
		{
			get
			{
				return this._columnSpacing;
			}
			set
			{
				this._columnSpacing = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Gets or sets the ReportSectionPageHeader element contained on this page.
		/// </summary>
		public PageHeaderFooter PageHeader
		{
			get
			{
				return this._pageHeader;
			}
			set
			{
				this._pageHeader = value;
				if (this._pageHeader != null)
					this._pageHeader.Parent = this;
			}
		}

		/// <summary>
		/// Gets or sets the ReportSectionPageFooter element contained on this page.
		/// </summary>
		public PageHeaderFooter PageFooter
		{
			get
			{
				return this._pageFooter;
			}
			set
			{
				this._pageFooter = value;
				if (this._pageFooter != null)
					this._pageFooter.Parent = this;
			}
		}

		/// <summary>
		/// Returns a <see cref="ReportComponentCollection"/> containing the given report components that are in this container but not included
		/// as a member of this collection (e.g. header or Body content).
		/// </summary>
		/// <remarks>
		/// With a <see cref="ReportComponentCollection"/> object, it is easy to iterate through all the report components in this container uniformly.
		/// </remarks>
		/// <returns>
		/// A <see cref="ReportComponentCollection"/> object that can be used to iterate through nested objects of a ReportSection.
		/// </returns>
		/// <seealso cref="ReportSection.Components"/>
		/// <seealso cref="Report.Components"/>
		/// <seealso cref="ReportComponentCollection"/>
		public ReportComponentCollection Components
		{
			get
			{
				// The header comes before the footer, and any part that is null is left out.
				var reportComponents = new List<IReportComponent>();
				if (this._pageHeader != null)
					reportComponents.Add(this._pageHeader);
				if (this._pageFooter != null)
					reportComponents.Add(this._pageFooter);
				return new ReportComponentCollection(reportComponents.ToArray());
			}
		}

		private int _columns = 1;
	}
}
