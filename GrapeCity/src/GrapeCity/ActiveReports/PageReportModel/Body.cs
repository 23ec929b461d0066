using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines the body for a report.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class Body : ReportComponentContainer, IValidateable
	{
		/// <summary>
		/// Height and column spacing start at the default Length until set.
		/// </summary>
		private Length _height;
		private Length _columnSpacing;
		/// <summary>
		/// Starts at 1 because the Columns setter rejects anything below 1.
		/// </summary>
		private int _columns = 1;
		private Style _style = new Style();

		/// <summary>
		/// Height of the body. The default is the sum of the heights of the layout items on the page excluding the headers and footers.
		/// </summary>
		public Length Height
		{
			get { return _height; }
			set
			{
				// Setting a height outside zero to 340 inches is rejected by the validator before
				// the field changes.
				ReportValidator.ValidateLength(value, Length.Zero, new Length("340in"));
				_height = value;
			}
		}

		/// <summary>
		/// The number of columns. This must be at least 1. The default is 1.
		/// </summary>
		public int Columns
		{
			get { return _columns; }
			set
			{
				// Accepted range is 1 to 1000 columns inclusive.
				ReportValidator.ValidateInteger(value, 1, 1000);
				_columns = value;
			}
		}

		/// <summary>
		/// The spacing between columns. The default is 0.
		/// </summary>
		public Length ColumnSpacing
		{
			get { return _columnSpacing; }
			set
			{
				ReportValidator.ValidateLength(value);
				_columnSpacing = value;
			}
		}

		/// <summary>
		/// The style of the body.
		/// </summary>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

		#region IValidateable Members
		/// <summary>
		/// Validate the object.
		/// </summary>
		/// <param name="context">Context object that holds state of validation.</param>
		/// <returns>Array of ValidationEntry.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			// Only the style contributes validation entries; height, columns and spacing are
			// already checked in their setters.
			ArrayList entries = new ArrayList();
			entries.AddRange(Style.Validate(context));
			return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
		}
		#endregion
	}
}
