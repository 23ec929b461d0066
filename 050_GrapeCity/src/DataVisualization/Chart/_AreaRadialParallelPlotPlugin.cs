/*
 * Registers the radial parallel area plot as a plot-definition plugin, named Area, with type Plot
 * and priority 2. For an option whose type is Area, it builds a definition wired to the matching
 * view, data and legend builders. It keeps that definition only if its first value encoding is a
 * parallel one; otherwise it returns null to decline the option.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.Components;
using GrapeCity.DataVisualization.CoordinateSystem;
using GrapeCity.DataVisualization.CoordinateSystem.Polar;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart.Options.DataEncoding;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Area plot definition builder.
	/// </summary>
	public class _AreaRadialParallelPlotPlugin : IPlotDefinitionBuilder
	{
		/// <summary>
		/// Shared instance; the builder holds only its fixed name, type and priority, so one object
		/// can serve every call.
		/// </summary>
		public static readonly _AreaRadialParallelPlotPlugin _defaultPlugin = new _AreaRadialParallelPlotPlugin();

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }

		public _AreaRadialParallelPlotPlugin()
		{
			name = "Area";

			type = "Plot";

			priority = 2;
		}

		/// <param name="layoutDefinition"></param>
		/// <param name="option"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public IPlotDefinition _buildPlotDefinition(GrapeCity.DataVisualization.Chart.IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, GrapeCity.DataVisualization.Chart.IPlotDefinitionBuildContext context)
		{
			// Only Area options are considered; any other type returns null at once.
			if (option.type == "Area")
			{
				// The definition must be built before the check below, because the value
				// definitions are read from it. The coordinate system type passed is Xy, and the
				// legend builder is told not to show symbols and not to use symbol style.
				var plotDefinition = new _AreaRadialParallelPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, "Xy", new _AreaRadialParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _AreaRadialParallelLegendSymbolViewBuilder(false, false), null);

				var valueDefinitions = plotDefinition._getValueDefinitions();

				// Example: for an Area option whose first value definition is not a parallel
				// encoding, the definition is built but discarded, and null is returned.
				if (valueDefinitions != null && valueDefinitions.Length > 0 && ArrayExtension.@get(valueDefinitions, 0) is IParallelValueEncodingDefinition)
				{
					return plotDefinition;
				}
			}

			return null;
		}

		/// <param name="name"></param>
		/// <returns></returns>
		public IQueryInterface queryInterface(string name)
		{
			// Returns itself for the builder and plugin interface names, and null for any other
			// name.
			if (name == "IPlotDefinitionBuilder" || name == "IPlugin")
			{
				return this;
			}

			return null;
		}
	}
}
