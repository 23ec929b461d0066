namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Represents a Page Header/Footer of a report
	/// </summary>
	public interface IPageSection : IReportItemContainer
	{
		/// <summary>
		/// Whether to print section on the first page.
		/// </summary>
		bool PrintOnFirstPage { get; }

		/// <summary>
		/// The height of the page section.
		/// </summary>
		Length Height { get; }

		/// <summary>
		/// Whether to print section on the last page.
		/// </summary>
		bool PrintOnLastPage { get; }

		/// <summary>
		/// Style applied to the page section element.
		/// </summary>
		IStyle Style { get; }
	}
}
