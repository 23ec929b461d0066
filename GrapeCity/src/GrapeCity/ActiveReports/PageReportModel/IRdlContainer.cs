namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A container whose children are report items.
	/// </summary>
	public interface IRdlContainer : IReportComponentContainer
	{
		/// <summary>
		/// The report items of the container.
		/// </summary>
		ReportItemCollection ReportItems { get; }

		/// <summary>
		/// Sorts the report items.
		/// </summary>
		void SortReportItems();
	}
}
