using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
	/// <summary>
	/// Represents a table cell.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TableCell : ReportComponentContainer, IValidateable
	{
		public MergePolicy AutoMergeMode { get; set; }

		private int _colspan = 1;
		private int _rowspan = 1;

		public TableCell() : base()
		{
		}

		/// <summary>
		/// Gets or sets the number of columns the cell should span. By default, a cell spans 1 column.
		/// </summary>
		public int ColSpan
		{
			get { return _colspan; }
			// Values below 1 are rejected by the validator, so a span is always at least one
			// column; the default of 1 means no merging.
			set { _colspan = ReportValidator.ValidateInteger(value, 1, int.MaxValue); }
		}

		/// <summary>
		/// Gets or sets the number of rows the cell should span. By default, a cell spans 1 row.
		/// </summary>
		public int RowSpan
		{
			get { return _rowspan; }
			// Same lower bound of 1 as ColSpan; a cell always covers at least its own row.
			set { _rowspan = ReportValidator.ValidateInteger(value, 1, int.MaxValue); }
		}

		#region IValidateable Members

		/// <summary>
		/// Returns array of all the validation errors for this TableCell.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of validation errors. If the TableCell is valid, the array is empty.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}
			var issues = new List<ValidationEntry>();

			if (ReportItems.Count > 1)
			{
                var message = AssemblyResources.Resources.TableCellContainsMoreThanOneReportItem;
                issues.Add(new ValidationEntry(Severity.Error, message,
					new InvalidOperationException(message), this));
			}

			return issues.ToArray();
		}
		#endregion
	}
}
