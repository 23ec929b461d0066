namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A report component that holds other components.
	/// </summary>
	public interface IReportComponentContainer : IReportComponent
	{
		/// <summary>
		/// The components held by the container.
		/// </summary>
		ReportComponentCollection Components { get; }
	}
}
