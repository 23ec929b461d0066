using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides information about the state of report processing.
	/// </summary>
	public sealed class ProgressInfo
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ProgressInfo"/>.
		/// </summary>
		/// <param name="pageNumber"></param>
		/// <param name="isLast"></param>
		public ProgressInfo(int pageNumber, bool isLast)
		{
			// Both values are stored as given; the constructor neither checks that the page number
			// is positive nor that a last page was reached.
			PageNumber = pageNumber;
			IsLast = isLast;
		}

		/// <summary>Page number that has just been processed.</summary>
		public int PageNumber { get; }

		/// <summary>Determines whether the last page is processed.</summary>
		public bool IsLast { get; }
	}
}
