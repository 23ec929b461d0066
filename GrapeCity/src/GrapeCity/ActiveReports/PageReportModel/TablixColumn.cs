using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Width of an individual column in a TablixBody.
	/// </summary>
	public sealed class TablixColumn
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TablixColumn"/>
		/// </summary>
		public TablixColumn()
		{
		}

		#region Properties
		private Length _width;

		/// <summary>
		/// Width of the column.
		/// </summary>
		public Length Width
		{
			get { return _width; }
			set
			{
				// Validation runs before assignment, so a rejected value leaves the previous width
				// in place.
				ReportValidator.ValidateLength(value);
				_width = value;
			}
		}
		#endregion
	}
}
