using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a Line, Rectangle, or Ellipse.
	/// </summary>
	public interface IShape : IReportItem
	{
		/// <summary>
		/// IRoundingRadius object contains whole information about rectangle rounding settings.
		/// </summary>
		/// <remarks>
		/// It's null for line and ellipse items.
		/// </remarks>
		IRoundingRadius RoundingRadius { get; }

		/// <summary>
		/// Shape style.
		/// </summary>
		ShapeStyle ShapeStyle { get; }
	}
}
