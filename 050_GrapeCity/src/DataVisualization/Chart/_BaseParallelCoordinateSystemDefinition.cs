/*
 * Resolves, once at construction, the parallel axis option for a coordinate system from its plot
 * area option, and keeps it for later reads through _getParallelAxisOption. The option comes
 * either from a typed parallel plot area option or from a "parallel" property in the option's raw
 * JSON. In both cases a found axis has its plots list emptied and its type set to Y before it is
 * cached.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;
	using System.Text.Json;

	public abstract class _BaseParallelCoordinateSystemDefinition : _BaseCoordinateSystemDefinition, IParallelCoordinateSystemDefinition
	{
		private GrapeCity.DataVisualization.Options.IParallelAxisOption _parallelAxisOption;
		public _BaseParallelCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, GrapeCity.DataVisualization.Options.HAlign? hAlign, GrapeCity.DataVisualization.Options.VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder) : base(layoutDefinition, type, hAlign, vAlign, coordinateSystemViewBuilder)
		{
			// Runs after the base constructor and reads the inherited _plotAreaOption, so the
			// cached axis stays fixed from then on.
			this._parallelAxisOption = this._getParallelAxisOptionFromPlotAreaOption(this._plotAreaOption);
		}
		private GrapeCity.DataVisualization.Options.IParallelAxisOption _getParallelAxisOptionFromPlotAreaOption(GrapeCity.DataVisualization.Options.IPlotAreaOption plotAreaOption)
		{
			if (plotAreaOption is GrapeCity.DataVisualization.Options.IParallelPlotAreaOption)
			{
				var parallelConfig = ((GrapeCity.DataVisualization.Options.IParallelPlotAreaOption)plotAreaOption).parallel;
				var axis = parallelConfig != null ? parallelConfig.axis : null;
				if (axis != null)
				{
					// Truncates the plots array in place, so the change lands on the option object
					// itself.
					ArrayExtension.setLength<string>(axis.plots, 0d);
					axis.type = GrapeCity.DataVisualization.Options.AxisType.Y;
				}
				return axis;
			}
			var params_ = plotAreaOption.option();
			if (params_.HasValue)
			{
				if (_JsonElementUtility._hasProperty(params_.Value, "parallel"))
				{
					var junk = _JsonElementUtility._getProperty(params_.Value, "parallel");
					// The raw JSON path needs the "parallel" element wrapped in a config option
					// object before its axis can be read.
					var params__ = new GrapeCity.DataVisualization.Options._ParallelConfigOption(junk, false);
					var params___ = params__.axis;
					if (params___ != null)
					{
						ArrayExtension.setLength<string>(params___.plots, 0d);
						params___.type = GrapeCity.DataVisualization.Options.AxisType.Y;
					}
					return params___;
				}
			}
			// Neither source supplied a parallel section, so this coordinate system has no
			// parallel axis option.
			return null;
		}
		public GrapeCity.DataVisualization.Options.IParallelAxisOption _getParallelAxisOption()
		{
			return this._parallelAxisOption;
		}
	}
}
