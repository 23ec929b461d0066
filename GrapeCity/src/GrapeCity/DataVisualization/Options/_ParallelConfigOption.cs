/*
 * Holds the axis settings of a parallel chart configuration. The object is built empty, or is
 * filled from an optional JSON element that OptionSerializer applies to it.
 */
using System;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _ParallelConfigOption : _Option, IParallelConfigOption
	{
		private IParallelAxisOption _axis;

		/// <summary>
		///	Axis options.
		///
		///- Type: <see cref="_ParallelAxisOption">Parallel axis configurations</see>
		///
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
				if (_axis != value)
				{
					_axis = value;
				}
			}
		}
		public _ParallelConfigOption(JsonElement? option = null, bool strictMode = false)
			: base(null, strictMode)
		{
			_axis = null;
			// The base receives null and the JSON is applied here, after _axis is reset, so that
			// reset cannot clear a value read from the JSON.
			if (null != option)
			{
				OptionSerializer.deserialize(this, option);
				return;
			}
		}
	}
}
