using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Defines grand total of a Matrix.
	/// </summary>
	/// <seealso cref="ReportComponentContainer" />
	/// <seealso cref="System.ICloneable" />
	[ToolboxItem(false)]
	public sealed class Subtotal:ReportComponentContainer, IRdlContainer, IExpressionSource
	{
		private SubtotalPosition _position;
		/// <summary>
		/// The DefaultValue attribute on DataElementName refers to this constant, so the field
		/// initializer and the attribute stay in step.
		/// </summary>
		internal const string DataElementNameDefaultValue = "Total";
		private Style _style = new Style();
		private string _dataElementName = DataElementNameDefaultValue;
		/// <summary>
		/// Subtotals produce no data output unless this is changed.
		/// </summary>
		private DataElementOutput _dataElementOutput = DataElementOutput.NoOutput;

		/// <summary>
		/// Initializes a new instance of the <see cref="Subtotal" /> class.
		/// </summary>
		public Subtotal()
		{

		}

		/// <summary>
		/// Gets or sets the <see cref="Style" />.
		/// </summary>
		/// <value>The style.</value>
		public Style Style
		{
			get { return _style;}
			set { _style =value;}
		}

		/// <summary>
		/// Gets or sets a position of the subtotals in relation to the detail rows or columns.
		/// </summary>
		/// <value>The position.</value>
		public SubtotalPosition Position
		{
			get { return _position; }
			set
			{
				// Checked before assignment. The field is written only after ValidateEnum returns
				// for a SubtotalPosition value.
				ReportValidator.ValidateEnum(value, typeof(SubtotalPosition));
				_position =value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the element when this subtotal is output as data.
		/// </summary>
		/// <value>The name of the data element.</value>
		[DefaultValue(DataElementNameDefaultValue)]
		public string DataElementName
		{
			get { return _dataElementName;}
			
			set
			{
				// Null is stored as an empty string, not as the "Total" default. The getter never
				// returns null.
				if (value == null)
					value = "";

				_dataElementName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that defines how this root Matrix is rendered as data.
		/// </summary>
		/// <value>The data element output.</value>
		public DataElementOutput DataElementOutput
		{
			get { return _dataElementOutput; }
			set
			{
				_dataElementOutput = value;
			}
		}

		GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[] IExpressionSource.GetExpressions()
		{
			// Only the Style expressions are reported here. Expressions of the contained report
			// item are not included.
			return ((IExpressionSource)Style).GetExpressions();
		}

		#region IReportComponent Members

		/// <summary>
		/// Gets the name of the element in RDL for the subtotal.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			// The element name is fixed for every instance and cannot be set.
			get { return "Subtotal"; }
		}

		#endregion

		#region IValidateable Members

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>). This is not null.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> validationErrors = new List<ValidationEntry>();

			// Both an empty subtotal and one with several items produce this error.
			if (ReportItems.Count != 1)
			{
				// Subtotal must have exactly one child report item
				string message = Resources.ValidationSubtotalOneItem;
				validationErrors.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Style checks run even when the item count is wrong, so one pass reports every
			// problem.
			validationErrors.AddRange(this.Style.Validate(context));

			return validationErrors.ToArray();
		}

		#endregion
	}
}
