/*
 * Holds bar-plot settings: optional numeric widths and overlap, a list of bar groups, connector
 * lines with their style, and a waterfall sub-option. Each setter stores a value only when it
 * differs from the current one. Most numeric setters pass the value through validate first. The
 * constructor gives every field its default, including an empty groups list, and only then
 * deserializes the supplied JSON into the properties, so parsed values replace the defaults.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System.Collections.Generic;
	using System.Text.Json;

	public class _PlotBarOption : _Option, IPlotBarOption
	{
		private double? _bottomWidth;

		[Validator(typeof(_NumberValidator), true, 0, 1, true)]
		[JsonConverter(typeof(_NumberConverter), true)]
		public double? bottomWidth
		{
			get
			{
				return this._bottomWidth;
			}
			set
			{
				// The value stored is what validate returns under the attached Validator, whose
				// arguments here are 0 and 1; topWidth and width follow the same form.
				value = this.validate<double?>(value);
				double? oldValue = this._bottomWidth;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._bottomWidth = value;
				}
			}
		}

		private double? _topWidth;

		[Validator(typeof(_NumberValidator), true, 0, 1, true)]
		[JsonConverter(typeof(_NumberConverter), true)]
		public double? topWidth
		{
			get
			{
				return this._topWidth;
			}
			set
			{
				value = this.validate<double?>(value);
				double? oldValue = this._topWidth;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._topWidth = value;
				}
			}
		}

		private double? _neckHeight;

		public double? neckHeight
		{
			get
			{
				return this._neckHeight;
			}
			set
			{
				// Unlike its neighbours, neckHeight carries no Validator or converter attribute
				// and stores the value as given.
				double? oldValue = this._neckHeight;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._neckHeight = value;
				}
			}
		}

		private double? _width;
		[Validator(typeof(_NumberValidator), true, 0, 1, true)]
		[JsonConverter(typeof(_NumberConverter), true)]
		public double? width
		{
			get
			{
				return this._width;
			}
			set
			{
				value = this.validate<double?>(value);
				double? oldValue = this._width;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._width = value;
				}
			}
		}

		private double? _overlap;

		[Validator(typeof(_NumberValidator), true, -1, 1, true)]
		[JsonConverter(typeof(_NumberConverter), true)]
		public double? overlap
		{
			get
			{
				return this._overlap;
			}
			set
			{
				// This follows the same pattern as the width setters, but the Validator arguments
				// are -1 and 1.
				value = this.validate<double?>(value);
				double? oldValue = this._overlap;
				double? newValue = value;
				if (oldValue != newValue)
				{
					this._overlap = value;
				}
			}
		}

		private List<IBarGroupOption> _groups;

		[JsonConverter(typeof(_ArrayOptionConverter), false, "_BarGroupOption")]
		public List<IBarGroupOption> groups
		{
			get
			{
				return this._groups;
			}
			set
			{
				if (this._groups != value)
				{
					this._groups = value;
					// Assigning null stores a fresh empty list instead, matching the empty list
					// the constructor starts with, so after either path groups can be added to
					// without a null check.
					if (value == null)
					{
						this._groups = new List<IBarGroupOption>();
					}
				}
			}
		}

		private bool _connectorLines;

		[JsonConverter(typeof(_BooleanConverter), true, false)]
		public bool connectorLines
		{
			get
			{
				return this._connectorLines;
			}
			set
			{
				if (this._connectorLines != value)
				{
					this._connectorLines = value;
				}
			}
		}

		private ILineStyleOption _connectorLineStyle;

		[JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
		public ILineStyleOption connectorLineStyle
		{
			get
			{
				return this._connectorLineStyle;
			}
			set
			{
				if (this._connectorLineStyle != value)
				{
					// Null becomes a new default _LineStyleOption only when it passes the
					// inequality check. While the constructor's null is still held, setting null
					// leaves the field null, but replacing an existing style with null yields a
					// fresh default.
					if (object.ReferenceEquals(value, null))
					{
						value = new _LineStyleOption();
					}
					this._connectorLineStyle = value;
				}
			}
		}

		private IWaterfallOption _waterfall;

		[JsonConverter(typeof(_OptionConverter), false, "_WaterfallOption")]
		public IWaterfallOption waterfall
		{
			get
			{
				return this._waterfall;
			}
			set
			{
				if (this._waterfall != value)
				{
					this._waterfall = value;
				}
			}
		}

		public _PlotBarOption(JsonElement? option = default(JsonElement?), bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this._bottomWidth = default(double?);
			this._topWidth = default(double?);
			this._neckHeight = default(double?);
			this._width = default(double?);
			this._overlap = default(double?);
			this._groups = new List<IBarGroupOption>();
			this._connectorLines = false;
			// The field starts null, so connectorLineStyle reads as null until something assigns
			// it.
			this._connectorLineStyle = default(ILineStyleOption);
			this._waterfall = default(IWaterfallOption);
			if (option != null)
			{
				OptionSerializer.deserialize(this, option, null);
			}
		}
	}
}
