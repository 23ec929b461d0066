using System.Collections.Generic;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// A MatrixCell specifies a <see  cref="ReportItem"/> which is to be rendered as a single matrix cell within a matrix.
	/// </summary>
	[ToolboxItem(false)]
	public sealed  class MatrixCell : ReportComponentContainer, IRdlContainer
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixCell" /> class.
		/// </summary>
		public MatrixCell()

		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixCell" /> class.
		/// </summary>
		/// <param name="items">The items.</param>
		public MatrixCell(IEnumerable<ReportItem> items)
		{
			// This constructor does not chain to the parameterless one. The items go straight into
			// the inherited ReportItems collection.
			ReportItems.AddRange(items);
		}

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

			// Zero items and more than one item are both errors; a cell holds exactly one report
			// item.
			if (ReportItems.Count != 1)
			{
				// MatrixCell must have exactly one child report item
				string message = Resources.ValidationMatrixCellOneItem;
				validationErrors.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// A page break inside a cell is reported only as Information and does not count as an
			// error.
			if( ReportComponentValidation.ContainsPageBreak( this ) )
			{
				string message = Resources.ValidationMatrixCellMaxNesting;
				validationErrors.Add( new ValidationEntry( Severity.Information, message, new InvalidOperationException( message ), this ) );
			}

			return validationErrors.ToArray();
		}

		#endregion
	}
}
