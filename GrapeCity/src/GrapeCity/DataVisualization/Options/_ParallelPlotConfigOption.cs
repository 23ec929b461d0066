/*
 * Plot configuration that carries a parallel chart option, filled from optional JSON once its
 * field is reset. It answers interface queries for IParallelPlotConfigOption itself and hands
 * every other name to the base plot configuration.
 */
using System;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _ParallelPlotConfigOption : _PlotConfigOption, IParallelPlotConfigOption
	{
		private IParallelOption _parallel;

		/// <summary>
		///	chart type __ property.
		///
		/// 
		/// - Type: <see cref="_ParallelOption">Reference Parallel</see>
		///
		/// - default : undefined.
		/// 
		/// </summary>
		[JsonConverter(typeof(_OptionConverter), false, "_ParallelOption")]
		public IParallelOption parallel
		{
			get
			{
				return _parallel;
			}
			set
			{
				if (_parallel != value)
				{
					_parallel = value;
				}
			}
		}
		public _ParallelPlotConfigOption(JsonElement? option = null, bool strictMode = false)
			: base(null, strictMode)
		{
			_parallel = null;
			// As in the axis config, the base gets null so the JSON is applied after _parallel is
			// cleared.
			if (null != option)
			{
				OptionSerializer.deserialize(this, option);
				return;
			}
		}
		public override IQueryInterface queryInterface(string name)
		{
			// Matching is by exact, case-sensitive string: "IParallelPlotConfigOption" returns
			// this object, and any other name goes on to _PlotConfigOption.
			switch ((name))
			{
				case ("IParallelPlotConfigOption"):
					return this;
				default:
					return base.queryInterface(name);
			}
		}
	}
}
