/*
 * Supplies a layout engine instance on request.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutEngineFactory
	{
		ILayoutEngine GetLayoutEngine();
	}
}
