namespace GrapeCity.ActiveReports.Rendering.Export
{
	/// <summary>
	/// Holds page's index and flag indicating whether the page is last.
	/// </summary>
	public sealed class ProgressInfo
	{
		public ProgressInfo(int pageNumber, bool isLast)
		{
			PageNumber = pageNumber;
			IsLast = isLast;
		}

		/// <summary>
		/// Number of the page this report refers to.
		/// </summary>
		public int PageNumber { get; }

		public bool IsLast { get; }
	}
}
