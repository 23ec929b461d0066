/*
 * Describes plot-area styling on top of the general style option by adding an inner stroke colour,
 * width and dash pattern. The constructor resets these three fields and then fills them through
 * OptionSerializer.deserialize. _setOption rejects a held option that is not a JSON object before
 * passing on to the base.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System.Text.Json;

	public class _PlotAreaStyleOption : _StyleOption, IPlotAreaStyleOption
	{
		private IColorOption _innerStroke;

		[JsonConverter(typeof(_ColorOptionConverter), true)]
		public IColorOption innerStroke
		{
			get
			{
				return this._innerStroke;
			}
			set
			{
				if (this._innerStroke != value)
				{
					this._innerStroke = value;
				}
			}
		}

		private double? _innerStrokeWidth;

		[Validator(typeof(_NumberValidator), true, 0, null, true)]
		[JsonConverter(typeof(_NumberConverter), true)]
		public double? innerStrokeWidth
		{
			get
			{
				return this._innerStrokeWidth;
			}
			set
			{
				// The value stored is whatever validate returns under this property's Validator
				// attribute, not the raw input.
				value = this.validate<double?>(value);
				double? oldValue = this._innerStrokeWidth;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._innerStrokeWidth = value;
				}
			}
		}

		private string _innerStrokeDasharray;

		[JsonConverter(typeof(_StringConverter), true)]
		public string innerStrokeDasharray
		{
			get
			{
				return this._innerStrokeDasharray;
			}
			set
			{
				if (this._innerStrokeDasharray != value)
				{
					this._innerStrokeDasharray = value;
				}
			}
		}

		public override void _setOption(JsonElement? option = default(JsonElement?))
		{
			// The check reads the held option() value rather than the option argument, and a
			// non-object raises OptionError with ErrorCode.StyleRequired.
			var value = this.option();
			if (value != null)
			{
				value = this.option();
				if (!_JsonElementUtility._isObject(value.Value))
				{
					throw new OptionError(ErrorCode.StyleRequired, this.option());
				}
			}
			base._setOption(option);
		}

		/// <summary>
		/// The base receives no JSON, so deserialization runs here after the fields are reset and
		/// the reset cannot overwrite parsed values.
		/// </summary>
		public _PlotAreaStyleOption(JsonElement? option = default(JsonElement?), bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this._innerStroke = null;
			this._innerStrokeWidth = default(double?);
			this._innerStrokeDasharray = null;
			if (option != null)
			{
				OptionSerializer.deserialize(this, option, null);
			}
		}
	}
}
