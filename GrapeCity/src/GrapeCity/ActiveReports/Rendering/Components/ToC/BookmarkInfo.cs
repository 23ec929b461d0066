using System.Diagnostics.CodeAnalysis;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.ToC
{
	/// <summary>
	/// Represents information about a bookmark in report output during report generation process.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Data type is a small data object. Not selected for comparison.")]
	public sealed class BookmarkInfo
	{
		/// <summary>
		/// Built only inside this assembly. A bookmark's position is fixed once it has been
		/// recorded.
		/// </summary>
		internal BookmarkInfo(int physicalPageNumber, int logicalPageNumber)
		{
			this.PhysicalPageNumber = physicalPageNumber;
			this.LogicalPageNumber = logicalPageNumber;
		}

		/// <summary>
		/// Gets physical page number where the bookmark is anchored.
		/// </summary>
		public int PhysicalPageNumber { get; }

		/// <summary>
		/// Gets logical page number where the bookmark is anchored.
		/// </summary>
		public int LogicalPageNumber { get; }
	}
}
