/*
 * A plugin entry: a name, a type string, and arguments held as any option.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IConfigPluginOption: IOption
    {
		string name { get; set; }

		string type { get; set; }

		IOption arguments { get; set; }
	}
}
