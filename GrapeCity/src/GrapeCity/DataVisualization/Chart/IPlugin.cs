/*
 * Identifies a plugin by name and type and gives it a numeric priority; other capabilities are
 * found through IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlugin : IQueryInterface
	{
		string PluginName { get; }
		string PluginType { get; }
		double priority { get; }
	}
}
