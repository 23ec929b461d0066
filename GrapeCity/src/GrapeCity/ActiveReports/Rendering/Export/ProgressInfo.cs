namespace GrapeCity.ActiveReports.Rendering.Export
{
	/// <summary>
	///   Represents a progress info.
	/// </summary>
	public sealed class ProgressInfo
	{
		/// <summary>
		///   Number of document pages processed.
		/// </summary>
		public readonly int PageNumber;

		/// <summary>
		/// The document is fully processed.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		public readonly bool IsLast;
		
		/// <summary>
		/// pageNumber counts pages processed so far. isLast marks the end of the document.
		/// </summary>
		public ProgressInfo(int pageNumber, bool isLast)
		{
			PageNumber = pageNumber;
			IsLast = isLast;
		}
	}
}
