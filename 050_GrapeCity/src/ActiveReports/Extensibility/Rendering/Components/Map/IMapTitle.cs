/*
 * Dockable map title: name, text, angle and text shadow offset.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapTitle : IMapDockableSubItem
	{
		string Name { get; }
		double Angle { get; }
		string Text { get; }
		PageReportModel.Length TextShadowOffset { get; }
	}
}
