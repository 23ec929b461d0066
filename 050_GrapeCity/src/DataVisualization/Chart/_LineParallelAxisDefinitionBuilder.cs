/*
 * Registers an axis-definition plugin, named LineParallelAxis, with type Axis and priority 1. It
 * builds axes for parallel plots in vertical or horizontal parallel coordinates. The axis
 * orientation follows the plot's coordinate system type, and any other case returns null.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Semantics;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineParallelAxisDefinitionBuilder : IAxisDefinitionBuilder
	{
		/// <summary>
		/// Single shared instance; the builder keeps only its fixed name, type and priority.
		/// </summary>
		public static readonly _LineParallelAxisDefinitionBuilder _defaultBuilder = new _LineParallelAxisDefinitionBuilder();

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }

		public _LineParallelAxisDefinitionBuilder()
		{
			name = "LineParallelAxis";
			type = "Axis";
			priority = 1;
		}

		/// <param name="coordinateSystemDefinition"></param>
		/// <param name="plotDefinition"></param>
		/// <param name="axisOption"></param>
		/// <returns></returns>
		public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, GrapeCity.DataVisualization.Chart.IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IAxisOption axisOption)
		{
			// Non-parallel plots are declined before the coordinate system type is checked.
			if (plotDefinition is IParallelPlotDefinition)
			{
				// Example: a parallel plot in VerticalParallelXy gets a vertical axis and one in
				// HorizontalParallelXy gets a horizontal axis. Any other type, such as Xy, falls
				// through to null.
				if (plotDefinition._getCoordinateSystemType() == "VerticalParallelXy")
				{
					return new _LineParallelAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Vertical, null);
				}

				if (plotDefinition._getCoordinateSystemType() == "HorizontalParallelXy")
				{
					return new _LineParallelAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Horizontal, null);
				}
			}

			return null;
		}

		/// <param name="name"></param>
		/// <returns></returns>
		public IQueryInterface queryInterface(string name)
		{
			// Returns itself only for the axis builder and plugin interface names.
			if (name == "IAxisDefinitionBuilder" || name == "IPlugin")
			{
				return this;
			}

			return null;
		}
	}
}
