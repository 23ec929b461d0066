using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// This interface represents the set of properties that come from 
	/// the dataRegion and the scrollableRectangles that are between the 
	/// closest parent and the dataRegion itself.
	/// </summary>
	public interface IScrollableRectangle
	{
		/// <summary>
		/// Whether the content of this rectangle is allowed to grow with its content.
		/// </summary>
		[System.Obsolete]
		bool CanGrow { get; }

		/// <summary>
		/// Overflow behavior of the rectangle.
		/// </summary>
		Overflow Overflow { get; }
	}
}
