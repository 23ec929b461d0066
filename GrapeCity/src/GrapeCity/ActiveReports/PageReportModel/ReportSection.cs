using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Describes a report section of a page report.
	/// </summary>
	[ToolboxItem(false)]
	public class ReportSection : ReportComponent, IReportComponentContainer, IReportComponent, IValidateable
	{
		private Length _width;

		private string _dataElementName = string.Empty;
		private DataElementOutput _dataElementOutput;
		Body _body;
		ReportSectionPage _page;

		/// <summary>
		/// Initializes a new <see cref="ReportSection"/> instance.
		/// </summary>
		public ReportSection()
		{
			// Assigning through the setters sets Parent on the new body and page.
			Body = new Body();
			Page = new ReportSectionPage();
		}

		/// <summary>
		/// Visibility of the page contents.
		/// </summary>
		public Visibility Visibility { get; set; } = new Visibility();

		/// <summary>
		/// Report contents.
		/// </summary>
		public Body Body
		{
			get { return _body; }
			set
			{
				// Setting a new body sets its Parent; the body being replaced keeps its old
				// Parent.
				_body = value;
				if (_body != null)
				{
					_body.Parent = this;
				}
			}
		}

		/// <summary>
		/// Page layout properties.
		/// </summary>
		public ReportSectionPage Page
		{
			get { return _page; }
			set
			{
				_page = value;
				if (_page != null)
				{
					_page.Parent = this;
				}
			}
		}

		/// <summary>
		/// The width of the report.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public Length Width
		{
			get { return _width; }
			set { _width = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// The name of the XML element or CSV column that data from this page will be written to. This name will override the default name of this report item.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public string DataElementName
		{
			get { return _dataElementName; }
			// Null is stored as an empty string, so the getter never returns null.
			set { _dataElementName = value ?? ""; }
		}

		/// <summary>
		/// A keyword that indicates to a renderer that data within this section should be written to XML attributes or XML elements. 
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not required for property setter")]
		public DataElementOutput DataElementOutput
		{
			get { return _dataElementOutput; }
			set { _dataElementOutput = ReportValidator.Validate(value); }
		}

		/// <summary>
		/// Component name.
		/// </summary>
		public string Name { get; set; }

        /// <summary>
        ///  The display name for the custom report item as it would appear in a menu of available report items. This property can be defined as a constant expression or an expression to get its value from a field or parameter value.
        /// </summary>
        [Obsolete("Use Label instead.")]
        public ExpressionInfo DisplayName
        {
            get { return Label; }
            // Null assignments are ignored and keep the current label.
            set { if (value != null) Label = value; }
        }

		/// <summary>
		/// Component label.
		/// </summary>
		public ExpressionInfo Label { get; set; }

		/// <summary>
		/// Gets the section's custom properties; the designers keep the section's paper kind here. Created on first read.
		/// </summary>
		public CustomPropertyDefinitionCollection CustomProperties => _customProperties ??= new CustomPropertyDefinitionCollection();

		private CustomPropertyDefinitionCollection _customProperties;

        /// <summary>
        /// Accesses all report component contained in the page section. Note that ReportItems of the page header/footer items are shared, 
        /// meaning there will not be multiple occurrences of a report item in the collection that shown up on the page multiple times.
        /// </summary>
        public ReportComponentCollection Components
        {
            // A new collection is built on every call, so adding to the result does not change the
            // section.
            get
            {
                var components = new List<IReportComponent>();
                if (Body != null)
                    components.Add(Body);

                if (Page != null)
                    components.AddRange(Page.Components);
                return new ReportComponentCollection(components.ToArray());
            }
        }

		/// <summary>
		/// Validates the element.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var validationEntries = new List<ValidationEntry>();

			// Body is the only required child; a missing page is not reported.
			if (Body == null)
			{
				var error = ValidationReportException.MissingRequiredElement("ReportSection", "Body");
				validationEntries.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
			}

			return validationEntries.ToArray();
		}
    }
}
