using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// Creates a Moving Annual Total Trend line.
	/// </summary>
	/// <seealso cref="IMovingAnnualTotalTrendlineOverlayOption" />
	public class _MovingAnnualTotalTrendlineOverlayOption : _TrendlineOverlayOption, IMovingAnnualTotalTrendlineOverlayOption
	{
		/// <summary>
		/// Determines the overlay type
		/// </summary>
		[JsonConverter(typeof(_StringConverter), true)]
		public override string type
		{
			get
			{
				return __type;
			}
			// Assignments are discarded, so the overlay type always stays the value set in the
			// constructor.
			set
			{
			}
		}
		
		private double? _period;
		/// <summary>
		/// Indicates the number of years to use for calculating the trend.
		/// </summary>
		[JsonConverter(typeof(_NumberConverter), true, null, true)]
		[Validator(typeof(_NumberValidator), true, null, null, false, true)]
		public double? period
		{
			get
			{
				return _period;
			}
			set
			{
				// The value goes through the configured validator before being stored, and the
				// validator may alter it.
				value = this.validate<double?>(value);
				if (value !=  _period)
				{
					_period = value;
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="option">JsonElement to deserialize from.</param>
		/// <param name="strictMode">Whether to use strict mode to deserialize.
		/// If true, when encountering invalid setting values, an exception is thrown.
		/// Otherwise, these values are simply ignored.</param>
		public _MovingAnnualTotalTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
		{
			// This is set before deserializing so that the type setter, which ignores input,
			// cannot leave it empty.
			__type = "MovingAnnualTotalTrendline";
			_period = default(double?);
			// With no JSON element, period stays null and every inherited setting keeps its
			// default.
			if (option != null)
			{
				// The base constructor was given null, so this call is the only place the JSON is
				// read.
				OptionSerializer.deserialize(this, (JsonElement)option);
			}
		}
	}
}
