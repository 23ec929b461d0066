/*
 * Wraps a plugin together with a boolean _withoutOption flag.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPluginModel
	{
		IPlugin _plugin { get; }
		bool _withoutOption { get; }
	}
}
