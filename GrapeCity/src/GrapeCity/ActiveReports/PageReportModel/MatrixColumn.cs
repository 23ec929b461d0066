using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// MatrixColumn specifies the width of a column in a matrix.
	/// </summary>
	public sealed  class MatrixColumn
	{
		private Length _width;

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixColumn" /> class.
		/// </summary>
		public MatrixColumn()
		{
		}

		/// <summary>
		/// Gets or sets the width of the column.
		/// </summary>
		/// <value>The width.</value>
		public Length Width
		{
			get { return _width;}
			set
			{
				// The length is checked before storing. The field is written only after
				// ValidateLength returns.
				ReportValidator.ValidateLength(value);
				_width =value;
			}
		}
	}
}
