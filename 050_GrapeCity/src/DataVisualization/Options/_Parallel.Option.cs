/*
 * Holds the parallel options used in chart configuration: a config with an axis option, a plot
 * config with a parallel display option, and a parallel option with no members of its own. The
 * first two constructors pass null to their base, clear their field, then fill it from the JSON
 * element through OptionSerializer. The third passes the JSON straight to its base.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _ParallelConfigOption : _Option, IParallelConfigOption, IOption
	{
		IParallelAxisOption _axis;

		/// <summary>
		/// Parallel axis parameters 
		/// </summary>
		[JsonConverter(typeof(_OptionConverter), false, "_ParallelAxisOption")]
		public IParallelAxisOption axis
		{
			get
			{
				return _axis;
			}
			set
			{
				// Assigns only when a different instance is given, so setting the same object
				// again changes nothing.
				if (!object.ReferenceEquals(_axis, value))
				{
					_axis = value;
				}
			}
		}

		public _ParallelConfigOption(JsonElement? option = null, bool strictMode = false)
			: base(null, strictMode)
		{
			// Cleared before deserializing, so any axis it ends up holding comes from the JSON.
			_axis = null;

            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
		}
	}
	public class _ParallelPlotConfigOption : _PlotConfigOption, IParallelPlotConfigOption, IPlotConfigOption, IOption, IQueryInterface
	{
		IParallelOption _parallel;

		/// <summary>
		/// Parameters of the parallel series display 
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
				if (!object.ReferenceEquals(_parallel, value))
				{
					_parallel = value;
				}
			}
		}

		public _ParallelPlotConfigOption(JsonElement? option = null, bool strictMode = false)
			: base(null, strictMode)
		{
			// Cleared first, so any parallel value it ends up holding comes from the JSON.
			_parallel = null;

            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Answers its own interface name with itself and hands every other name to the base
			// lookup.
			switch (name)
			{
				case "IParallelPlotConfigOption":
					return this;
				default:
					return base.queryInterface(name);
			}
		}
	}

	public class _ParallelOption : _Option, IParallelOption, IOption
	{
		public _ParallelOption(JsonElement? option = null, bool strictMode = false)
			: base(option, strictMode)
		{
		}
	}
}
