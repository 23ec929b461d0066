using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes the visual shape of a report item.
	/// </summary>
	public interface IVisualShape
	{
		/// <summary>
		/// Gets the bounds in inches in the report item's local coordinate system.
		/// </summary>
		RectangleF GetBounds();

		/// <summary>
		/// Is the given point inside the report item.
		/// </summary>
		bool IsVisible(PointF point);

		/// <summary>
		/// Gets the ImageMapArea from the shape's local bounds.
		/// </summary>
		ImageMapArea GetImageMapArea();
	}
}
