namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Area between the page header and footer containing the main set of report data.
	/// The body typically contains data regions containing groups of data. 
	/// </summary>
	public interface IBody : IReportItemContainer
	{
		/// <summary>
		/// Height of body.
		/// </summary>
		Length Height { get; }

		/// <summary>
		/// Number of columns in body.
		/// </summary>
		int Columns { get; }

		/// <summary>
		/// If there are multiple columns, the space between adjacent columns.
		/// </summary>
		Length ColumnSpacing { get; }

		/// <summary>
		/// Style applied to the body element.
		/// </summary>
		IStyle Style { get; }
	}
}
