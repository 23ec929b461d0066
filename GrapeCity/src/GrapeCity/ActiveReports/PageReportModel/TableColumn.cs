using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a table column.
	/// </summary>
	public sealed class TableColumn
	{
		private Length _width;

		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumn"/> class.
		/// </summary>
		public TableColumn()
		{
			// A new column always has a Visibility, but the setter accepts null, so GetExpressions
			// in Table still checks for it.
			Visibility = new Visibility();
		}

		/// <summary>
		/// Gets or sets the horizontal size of the table column.
		/// </summary>
		public Length Width
		{
			get { return _width; }
			// The width is stored as the validator returns it, not the raw value passed in.
			set { _width = ReportValidator.ValidateLength(value); }
		}

		/// <summary>
		/// Gets or sets whether the table column should be fixed when scrolling right. This can only set to the first or last column.
		/// </summary>
		public bool FixedHeader { get; set; }

		/// <summary>
		/// Determines whether to automatically adjust the column width.
		/// </summary>
		public AutoWidth AutoWidth { get; set; }

		/// <summary>
		/// Gets or sets the visibility information for the table column.
		/// </summary>
		public Visibility Visibility { get; set; }
	}
}
