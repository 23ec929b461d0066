using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Specifies the contents of a page header/footer.
	/// </summary>
	/// <seealso cref="ReportComponentContainer" />
	/// <seealso cref="System.ICloneable" />
	[ToolboxItem(false)]
	public sealed class PageHeaderFooter : ReportComponentContainer, IValidateable
	{
		private Length _height;
		private bool _printOnFirstPage;
		private bool _printOnLastPage;
		private Style _style = new Style();

		/// <summary>
		/// Initializes a new instance of the <see cref="PageHeaderFooter" /> class.
		/// </summary>
		public PageHeaderFooter()
		{
		}

		/// <summary>
		/// Gets or sets the height of the page header/footer.
		/// </summary>
		/// <value>The height.</value>
		public Length Height
		{
			get { return _height; }
			set
			{
				// The height is written only after ValidateLength returns.
				ReportValidator.ValidateLength(value);
				_height =value;
			}
		}

		/// <summary>
		/// Gets or sets whether this header/footer should be printed on the first page of the report.
		/// </summary>
		/// <value>The print on first page.</value>
		public bool PrintOnFirstPage
		{
			get { return _printOnFirstPage; }
			set { _printOnFirstPage = value;}
		}

		/// <summary>
		/// Gets or sets whether this header/footer should be printed on the last page of the report.
		/// </summary>
		/// <value>The print on last page.</value>
		public bool PrintOnLastPage
		{
			get { return _printOnLastPage; }
			set { _printOnLastPage = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="Style" /> of the page header/footer.
		/// </summary>
		/// <value>The style.</value>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>).</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// An untyped list is used here. Every element added must be a ValidationEntry, because
			// the typed copy at the end casts each one.
			ArrayList validationErrors = new ArrayList();

			// Subreports and data regions found in the header or footer make the whole section
			// invalid.
			if (ReportComponentValidation.ContainsSubreportOrDataRegion(this))
			{
				string message = Resources.ValidationInvalidPageHeaderFooter;
				validationErrors.Add(new ValidationEntry( Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Style checks run even when the content error was already added.
			validationErrors.AddRange(this.Style.Validate(context));

			// ToArray(Type) builds a ValidationEntry[]. An element of another type would throw
			// InvalidCastException here.
			return (ValidationEntry[])validationErrors.ToArray(typeof(ValidationEntry));
		}
	}
}
