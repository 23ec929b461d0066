using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents an RDL &lt;Section> element.
	/// </summary>
	[ToolboxItem(false)]
	public class ReportSection : ReportComponent, IReportComponentContainer, IValidateable
	{
		private Length _width;

		private DataElementOutput _dataElementOutput;

		private Body _body;

		private ReportSectionPage _page;

		private CustomPropertyDefinitionCollection _customProperties;

		private string _dataElementName = string.Empty;

		/// <summary>
		/// Gets or sets the visibility of the section.
		/// </summary>
		public Visibility Visibility { get; set; } = new Visibility();

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSection"/> class with an empty body and page.
		/// </summary>
		public ReportSection()
		{
			// Assigning through the properties sets the Parent of the new body and page to this
			// section.
			this.Body = new Body();
			this.Page = new ReportSectionPage();
		}

		/// <summary>
		/// Gets or sets a <see cref="GrapeCity.ActiveReports.PageReportModel.Body"/> specifying the contents
		/// of the body for this section of a report. This property is required.
		/// </summary>
		public Body Body
		{
			get { return this._body; }
			set
			{
				// When a body is replaced, the old body keeps its Parent pointing here; only the
				// new one is re-parented.
				this._body = value;
				if (this._body != null)
					this._body.Parent = this;
			}
		}

		/// <summary>
		/// Represents the page of a section of a report. This property is required.
		/// <para>
		///	If any of the margin sizes is negative, you will get a Validation Exception.
		/// </para>
		/// </summary>
		public ReportSectionPage Page
		{
			get { return this._page; }
			set
			{
				this._page = value;
				if (this._page != null)
					this._page.Parent = this;
			}
		}

		/// <summary>
		/// Sets or gets the width of a section of a report.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If width should not be negative or equal to zero.
		/// </exception>
		public Length Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Represents the execution-time XML element name of this Section’s underlying
		/// or piecewise data (<see cref="T:GrapeCity.ActiveReports.PageReportModel.Body"/>, page headers, and page footers).
		/// <para>
		/// An empty string indicates that the element name is undefined.
		/// </para>
		/// </summary>
		/// <value>The name of an execution-time Element.</value>
		/// <remarks>
		/// If the value is not set, the default value is an empty string.
		/// </remarks>
		public string DataElementName
		{
			get
			{
				return this._dataElementName;
			}
			set
			{
				this._dataElementName = value ?? "";
			}
		}

		/// <summary>
		/// Specifies whether a Section includes parent group and detail row values.
		/// </summary>
		/// <remarks>
		///	<para>
		/// The value of this property is a <see cref="T:GrapeCity.ActiveReports.PageReportModel.DataElementOutput"/> enumeration. You can set it
		/// to one of the following values:
		/// </para>
		///	<para>
		/// <see cref="F:GrapeCity.ActiveReports.PageReportModel.DataElementOutput.ContentsOnly"/> (1) - Value or placeholder has no meaning in body-level data.
		/// </para>
		///	<para>
		/// <see cref="F:GrapeCity.ActiveReports.PageReportModel.DataElementOutput.ElementOnly"/> (2) - Value or placeholder has no meaning in body-level data.
		/// </para>
		///	<para>
		/// <see cref="F:GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output"/> (3) - The body-level data will be output even if there is no data for the section’s body.
		/// </para>
		///	<para>
		/// <see cref="F:GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NoOutput"/> (4) - The body-level data will not be output if there is no data for the section’s body.
		/// </para>
		///	<para>
		/// <see cref="F:GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Auto"/> (0) - Defaults to Output if the data element name is specified; otherwise, defaults to NoOutput.
		/// </para>
		/// </remarks>
		public DataElementOutput DataElementOutput
		{
			get
			{
				return this._dataElementOutput;
			}
			set
			{
				this._dataElementOutput = ValidationUtils.Validate(value);
			}
		}

		/// <summary>
		/// Gets or sets the name of the ReportSection, which must be a valid ReportSection identifier.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets a locale-specific display name (translated name) of the ReportSection, which must be a valid ReportSection identifier.
		/// </summary>
		[System.Obsolete("Use Label instead.")]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo DisplayName
		{
			get
			{
				return this.Label;
			}
			set
			{
				// A null value is ignored here and leaves Label unchanged, but Label itself can
				// still be set to null.
				if (value != null)
					this.Label = value;
			}
		}

		/// <summary>
		/// Gets an instance of <see cref="CustomPropertyDefinitionCollection"/> containing a set of custom
		/// properties.
		/// </summary>
		public CustomPropertyDefinitionCollection CustomProperties
		{
			get
			{
				// Created lazily on first read, so this getter never returns null.
				return this._customProperties ?? (this._customProperties = new CustomPropertyDefinitionCollection());
			}
		}

		/// <summary>
		/// Gets or sets a locale-specific display name (translated name) of the ReportSection, which must be a valid ReportSection identifier.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Label { get; set; }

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
		/// <seealso cref="ReportSectionPage.Components"/>
		/// <seealso cref="Report.Components"/>
		/// <seealso cref="ReportComponentCollection"/>
		public ReportComponentCollection Components
		{
			get
			{
				// A new collection is built on every call: the body first, then the page header
				// and footer, so changing the result does not change the section.
				var reportComponents = new List<IReportComponent>();
				if (this.Body != null)
					reportComponents.Add(this.Body);
				if (this.Page != null)
					reportComponents.AddRange(this.Page.Components);
				return new ReportComponentCollection(reportComponents.ToArray());
			}
		}

		/// <summary>
		/// Performs validation on the report section and its components.
		/// </summary>
		/// <param name="context">A ValidationContext class.</param>
		/// <exception cref="GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException">
		/// If the ReportSection does not conform to the validation rules for RDL.
		/// </exception>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) throw new System.ArgumentNullException(nameof(context));
			var validationEntries = new List<ValidationEntry>();
			// Only a missing Body is reported; a missing Page is not checked here.
			if (this.Body == null)
			{
				var validationException =
					ValidationReportException.MissingRequiredElement("ReportSection", "Body");
				validationEntries.Add(new ValidationEntry(Severity.Error, validationException.Message, validationException, this));
			}

			return validationEntries.ToArray();
		}
	}
}
