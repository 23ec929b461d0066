using System.Collections.Generic;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// MatrixRow specifies the height of a row in a Matrix and defines a collection of <see cref="MatrixCell"/> objects that make up the row.
	/// </summary>
	/// <seealso cref="ReportComponent" />
	/// <seealso cref="IReportComponentContainer" />
	[ToolboxItem(false)]
	public sealed  class MatrixRow : ReportComponent, IReportComponentContainer
	{
		private Length _height;
		private readonly MatrixCellCollection _matrixCells;

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixRow" /> class.
		/// </summary>
		public MatrixRow()
		{
			_matrixCells = new MatrixCellCollection();
			// Every cell added through the collection gets this row as Parent, including those
			// added by the second constructor.
			this._matrixCells.ItemAdded += MatrixCellsItemAddedHandler;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixRow" /> class.
		/// </summary>
		/// <param name="height">The height.</param>
		/// <param name="cells">The cells.</param>
		public MatrixRow(Length height, IEnumerable<MatrixCell> cells):this()
		{
			// The height is written to the field directly, so it does not pass through the
			// ValidateLength call in the Height setter.
			_height = height;
			// this() has already hooked ItemAdded, so these cells get their Parent set as they are
			// added.
			_matrixCells.AddRange(cells);
		}

		private void MatrixCellsItemAddedHandler(object sender, ItemChangeEventArgs<MatrixCell> e)
		{
			// Null event args and null cells are skipped rather than dereferenced.
			if (e != null)
				if (e.Value != null)
					e.Value.Parent = this;

		}

		/// <summary>
		/// Gets or sets the height of the row.
		/// </summary>
		/// <value>The height.</value>
		public Length Height
		{
			get { return _height; }
			set
			{
				ReportValidator.ValidateLength(value);
				_height =value;
			}
		}

		/// <summary>
		/// Gets the collection of MatrixCells which defines this row.
		/// </summary>
		/// <value>The MatrixCells.</value>
		public MatrixCellCollection MatrixCells
		{
			get { return _matrixCells; }
		}

		/// <summary>
		/// Gets a collection of report components in this MatrixRow (Read Only).
		/// </summary>
		/// <value>The components.</value>
		public ReportComponentCollection Components
		{
			get
			{
				// A new array is built on each call, with cells in collection order.
				IReportComponent[] components = this.MatrixCells.ToArray();
				return new ReportComponentCollection(components);
			}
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

			// A row with no cells is an error. There is no upper limit on the cell count here.
			if (this.MatrixCells.Count == 0)
			{
				// Must contain at least one matrix cell
				string error = Resources.ValidationMatrixCellRequired;
				validationErrors.Add(new ValidationEntry(Severity.Error, error, new InvalidOperationException(error), this));
			}
			return validationErrors.ToArray();
		}

		#endregion
	}
}
