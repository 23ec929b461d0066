using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a table row.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TableRow : ReportComponent, IReportComponentContainer, IValidateable
	{
		private Length _height;
		private readonly TableCellCollection _tableCells = new TableCellCollection();
		private Visibility _visibility = new Visibility();
		private Action _action = new Action();

		/// <summary>
		/// Initializes a new instance of the TableRow.
		/// </summary>
		public TableRow()
		{
			// Cells added to the row are re-parented to it and reset the cached CanShrink result.
			_tableCells.ItemAdded += _tableCells_ItemAdded;
		}

		private void _tableCells_ItemAdded(object sender, ItemChangeEventArgs<TableCell> e)
		{
			e.Value.Parent = this;
			// The result is rebuilt lazily on each add, so it reflects all cells at the time
			// CanShrink is first read after the last add. Removing cells or changing a text box
			// later does not reset it.
			_canShrink = new Lazy<bool>(() => TableCells.All(cell =>
			{
				var textBox = cell.ReportItems.FirstOrDefault() as TextBox;
				// A cell counts only if its first report item is a TextBox with CanShrink; any
				// other item or an empty cell makes the whole row non-shrinkable.
				return textBox != null && textBox.CanShrink;
			}));
		}

		/// <summary>
		/// Gets the cell collection.
		/// </summary>
		public TableCellCollection TableCells
		{
			get { return _tableCells; }
		}

		/// <summary>
		/// Gets or sets the vertical size of the row.
		/// </summary>
		public Length Height
		{
			get { return _height; }
			set
			{
				// The validator's result is discarded; the raw value is stored, unlike
				// TableColumn.Width.
				ReportValidator.ValidateLength(value);
				_height = value;
			}
		}

		/// <summary>
		/// Gets or sets the visibility information for the row.
		/// </summary>
		public Visibility Visibility
		{
			get { return _visibility; }
			set { _visibility = value; }
		}

		/// <summary>
		/// Gets or sets a hyperlink for the row.
		/// </summary>
		public Action Action
		{
			get { return _action; }
			set { _action = value; }
		}

		/// <summary>
		/// Gets table components.
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				var components = new List<IReportComponent>();
				for (int i = 0; i < _tableCells.Count; i++)
				{
					components.Add(_tableCells[i]);
				}
				return new ReportComponentCollection(components.ToArray());
			}
		}

		#region IValidateable Members

		/// <summary>
		/// Returns array of all the validation errors for this TableRow.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of validation errors. If the TableRow is valid, the array is empty.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var issues = new List<ValidationEntry>();

			if (TableCells.Count == 0)
			{
				var ex = ValidationReportException.MissingRequiredElement(nameof(TableRow), nameof(TableCells));
				issues.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			foreach (TableCell tableCell in TableCells)
			{
				issues.AddRange(tableCell.Validate(context));
			}

			return issues.ToArray();
		}

		#endregion

		/// <summary>
		/// Before any cell is added the row never shrinks.
		/// </summary>
		private Lazy<bool> _canShrink = new Lazy<bool>(false);

		public bool CanShrink => _canShrink.Value;
	}
}
