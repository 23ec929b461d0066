using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.DataBuilder
{
	/// <summary>
	/// Contains custom interactive features of the report item.
	/// </summary>
	public class GetInteractiveDefinitionArgs
	{
		/// <summary>
		/// Created only inside the library for each report item that is queried for interactive
		/// features.
		/// </summary>
		internal GetInteractiveDefinitionArgs(ReportItem reportItem)
		{
			ReportItem = reportItem;
		}

		/// <summary>
		/// Gets the report item for which to provide interactive features.
		/// </summary>
		public ReportItem ReportItem { get; }
	}
}
