/*
 * Chart marker: its shape type, style and size.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IMarker
	{
		MarkerType Type { get; }
		IStyle Style { get; }
		PageReportModel.Length Size { get; }
	}
}
