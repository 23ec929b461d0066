/*
 * Holds the style settings for a chart data point: opacities, colors, stroke width and dash
 * pattern, symbol shape, size and stroke, and border radius. Each setting lives in one field that
 * starts null and stays null until something writes it. Values reach those fields by three routes.
 * The public properties run the opacity and symbol stroke width values through the inherited
 * validate call first. The _get/_set pairs of the internal interface read and write the same
 * fields directly, with no validation. The constructor hands a JSON element to OptionSerializer.
 * Because every route shares one field per setting, a value written through one is read back
 * through the others.
 */
using System;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	// Class definition for data point style option.
	public class _DataPointStyleOption:_Option,IDataPointStyleOption,IOption,IInternalDataPointStyleOption
	{
		// opacity
		[Validator(typeof(_NumberValidator), new Object[]{true, 0, 1, true}), JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? opacity
		{
			get
			{
				return m_opacity;
			}
			set
			{
				// The value returned by validate replaces the caller's argument, so the checked
				// value, not the raw one, is what gets compared and stored.
				value = validate(value);
				// Lifted comparison on Double?: null against 0.5 counts as different and null
				// against null as equal, so re-setting an unchanged value leaves the field as it
				// was.
				if (m_opacity != value)
				{
					m_opacity = value;
				}
			}
		}
		/// <summary>
		/// Starting at null lets an unset opacity be told apart from an explicit 0.
		/// </summary>
		Double? m_opacity; // default value

		// strokeOpacity
		[Validator(typeof(_NumberValidator), new Object[]{true, 0, 1, true}), JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? strokeOpacity
		{
			get
			{
				return m_strokeOpacity;
			}
			set
			{
				// Same validate step as opacity, with the same attribute arguments.
				value = validate(value);
				if (m_strokeOpacity != value)
				{
					m_strokeOpacity = value;
				}
			}
		}
		Double? m_strokeOpacity; // default value

		// fill
		[JsonConverter(typeof(_ColorOptionConverter), new Object[]{true})]
		public IColorOption fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				// Interface references compare by identity here, so a new color object with the
				// same content as the current one still counts as different and is stored.
				if (m_fill != value)
				{
					m_fill = value;
				}
			}
		}
		IColorOption m_fill = default(IColorOption);

		// backgroundColor
		[JsonConverter(typeof(_ColorOptionConverter), new Object[]{true})]
		public IColorOption backgroundColor
		{
			get
			{
				return m_backgroundColor;
			}
			set
			{
				if (m_backgroundColor != value)
				{
					m_backgroundColor = value;
				}
			}
		}
		IColorOption m_backgroundColor = default(IColorOption);

		// stroke
		[JsonConverter(typeof(_ColorOptionConverter), new Object[]{true})]
		public IColorOption stroke
		{
			get
			{
				return m_stroke;
			}
			set
			{
				if (m_stroke != value)
				{
					m_stroke = value;
				}
			}
		}
		IColorOption m_stroke = default(IColorOption);

		// strokeWidth
		[JsonConverter(typeof(_StrokeWidthOptionConverter), new Object[]{false})]
		public IStrokeWidthOption strokeWidth
		{
			get
			{
				return m_strokeWidth;
			}
			set
			{
				if (m_strokeWidth != value)
				{
					m_strokeWidth = value;
				}
			}
		}
		/// <summary>
		/// Unlike the colors, the stroke width converter is given false rather than true as its
		/// argument.
		/// </summary>
		IStrokeWidthOption m_strokeWidth = default(IStrokeWidthOption);

		// strokeDasharray
		[JsonConverter(typeof(_StringConverter), new Object[]{true})]
		public String strokeDasharray
		{
			get
			{
				return m_strokeDasharray;
			}
			set
			{
				// String != compares by content, so assigning an equal string held in another
				// instance keeps the existing reference.
				if (m_strokeDasharray != value)
				{
					m_strokeDasharray = value;
				}
			}
		}
		String m_strokeDasharray = default(String);

		// symbolShape
		[JsonConverter(typeof(_StringConverter), new Object[]{true})]
		public String symbolShape
		{
			get
			{
				return m_symbolShape;
			}
			set
			{
				if (m_symbolShape != value)
				{
					m_symbolShape = value;
				}
			}
		}
		String m_symbolShape = default(String);

		// symbolOpacity
		[Validator(typeof(_NumberValidator), new Object[]{true, 0, 1, true}), JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? symbolOpacity
		{
			get
			{
				return m_symbolOpacity;
			}
			set
			{
				// Symbol opacity goes through the same validate step and attribute arguments as
				// the fill opacity.
				value = validate(value);
				if (m_symbolOpacity != value)
				{
					m_symbolOpacity = value;
				}
			}
		}
		Double? m_symbolOpacity; // default value

		// symbolStrokeOpacity
		[Validator(typeof(_NumberValidator), new Object[]{true, 0, 1, true}), JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? symbolStrokeOpacity
		{
			get
			{
				return m_symbolStrokeOpacity;
			}
			set
			{
				value = validate(value);
				if (m_symbolStrokeOpacity != value)
				{
					m_symbolStrokeOpacity = value;
				}
			}
		}
		Double? m_symbolStrokeOpacity; // default value

		// symbolFill
		[JsonConverter(typeof(_ColorOptionConverter), new Object[]{true})]
		public IColorOption symbolFill
		{
			get
			{
				return m_symbolFill;
			}
			set
			{
				if (m_symbolFill != value)
				{
					m_symbolFill = value;
				}
			}
		}
		IColorOption m_symbolFill = default(IColorOption);

		// symbolStroke
		[JsonConverter(typeof(_ColorOptionConverter), new Object[]{true})]
		public IColorOption symbolStroke
		{
			get
			{
				return m_symbolStroke;
			}
			set
			{
				if (m_symbolStroke != value)
				{
					m_symbolStroke = value;
				}
			}
		}
		IColorOption m_symbolStroke = default(IColorOption);

		// symbolStrokeWidth
		[Validator(typeof(_NumberValidator), new Object[]{true, 0, null, true}), JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? symbolStrokeWidth
		{
			get
			{
				return m_symbolStrokeWidth;
			}
			set
			{
				// Same validate step as the opacities, but this attribute passes null where the
				// opacities pass 1 as the third argument.
				value = validate(value);
				if (m_symbolStrokeWidth != value)
				{
					m_symbolStrokeWidth = value;
				}
			}
		}
		Double? m_symbolStrokeWidth; // default value

		// symbolStrokeDashArray
		[JsonConverter(typeof(_StringConverter), new Object[]{true})]
		public String symbolStrokeDasharray
		{
			get
			{
				return m_symbolStrokeDasharray;
			}
			set
			{
				if (m_symbolStrokeDasharray != value)
				{
					m_symbolStrokeDasharray = value;
				}
			}
		}
		String m_symbolStrokeDasharray = default(String);

		// symbolSize
		[JsonConverter(typeof(_NumberConverter), new Object[]{true})]
		public Double? symbolSize
		{
			get
			{
				return m_symbolSize;
			}
			set
			{
				// Unlike the other numeric settings, symbolSize has no Validator attribute and no
				// validate call, so any double is stored as given.
				if (m_symbolSize != value)
				{
					m_symbolSize = value;
				}
			}
		}
		Double? m_symbolSize; // default value

		// borderRadius
		[JsonConverter(typeof(_BorderRadiusOptionConverter), new Object[]{false})]
		public IBorderRadiusOption borderRadius
		{
			get
			{
				return m_borderRadius;
			}
			set
			{
				// Compared by reference, like the color and stroke width options.
				if (m_borderRadius != value)
				{
					m_borderRadius = value;
				}
			}
		}
		IBorderRadiusOption m_borderRadius = default(IBorderRadiusOption);

		// methods for interface IInternalDataPointStyleOption
		public System.Nullable<System.Double> _getOpacity()
		{
			// Returns null when the opacity was never set by property, setter method or
			// deserialization.
			return m_opacity;
		}
		/// <summary>
		/// Writes the field directly and skips the validate step the opacity property performs, so
		/// no attribute-driven check applies on this route.
		/// </summary>
		public void _setOpacity(System.Nullable<System.Double> value)
		{
			m_opacity = value;
		}
		public System.Nullable<System.Double> _getStrokeOpacity()
		{
			return m_strokeOpacity;
		}
		/// <summary>
		/// Like _setOpacity, this writes the field without the validate call the property uses.
		/// </summary>
		public void _setStrokeOpacity(System.Nullable<System.Double> value)
		{
			m_strokeOpacity = value;
		}
		public IColorOption _getFill()
		{
			return m_fill;
		}
		public void _setFill(IColorOption value)
		{
			m_fill = value;
		}
		public IColorOption _getBackgroundColor()
		{
			return m_backgroundColor;
		}
		public void _setBackgroundColor(IColorOption value)
		{
			m_backgroundColor = value;
		}
		public IColorOption _getStroke()
		{
			return m_stroke;
		}
		public void _setStroke(IColorOption value)
		{
			m_stroke = value;
		}
		public IStrokeWidthOption _getStrokeWidth()
		{
			return m_strokeWidth;
		}
		public void _setStrokeWidth(IStrokeWidthOption value)
		{
			m_strokeWidth = value;
		}
		public string _getStrokeDasharray()
		{
			return m_strokeDasharray;
		}
		public void _setStrokeDasharray(string value)
		{
			m_strokeDasharray = value;
		}
		public string _getSymbolShape()
		{
			return m_symbolShape;
		}
		public void _setSymbolShape(string value)
		{
			m_symbolShape = value;
		}
		public System.Nullable<System.Double> _getSymbolOpacity()
		{
			return m_symbolOpacity;
		}
		/// <summary>
		/// Bypasses validate, unlike the symbolOpacity property setter.
		/// </summary>
		public void _setSymbolOpacity(System.Nullable<System.Double> value)
		{
			m_symbolOpacity = value;
		}
		public System.Nullable<System.Double> _getSymbolStrokeOpacity()
		{
			return m_symbolStrokeOpacity;
		}
		/// <summary>
		/// Bypasses validate, unlike the symbolStrokeOpacity property setter.
		/// </summary>
		public void _setSymbolStrokeOpacity(System.Nullable<System.Double> value)
		{
			m_symbolStrokeOpacity = value;
		}
		public IColorOption _getSymbolFill()
		{
			return m_symbolFill;
		}
		public void _setSymbolFill(IColorOption value)
		{
			m_symbolFill = value;
		}
		public IColorOption _getSymbolStroke()
		{
			return m_symbolStroke;
		}
		public void _setSymbolStroke(IColorOption value)
		{
			m_symbolStroke = value;
		}
		public System.Nullable<System.Double> _getSymbolStrokeWidth()
		{
			return m_symbolStrokeWidth;
		}
		/// <summary>
		/// Bypasses the validate step of the symbolStrokeWidth property, so on this route the value
		/// is stored exactly as passed.
		/// </summary>
		public void _setSymbolStrokeWidth(System.Nullable<System.Double> value)
		{
			m_symbolStrokeWidth = value;
		}
		public string _getSymbolStrokeDasharray()
		{
			return m_symbolStrokeDasharray;
		}
		public void _setSymbolStrokeDasharray(string value)
		{
			m_symbolStrokeDasharray = value;
		}
		public System.Nullable<System.Double> _getSymbolSize()
		{
			return m_symbolSize;
		}
		/// <summary>
		/// Stores the size exactly as given, the same as the property, since neither route
		/// validates it.
		/// </summary>
		public void _setSymbolSize(System.Nullable<System.Double> value)
		{
			m_symbolSize = value;
		}
		public IBorderRadiusOption _getBorderRadius()
		{
			return m_borderRadius;
		}
		/// <summary>
		/// Direct write with no comparison; the stored reference is whatever the caller passes,
		/// including null.
		/// </summary>
		public void _setBorderRadius(IBorderRadiusOption value)
		{
			m_borderRadius = value;
		}


		/// <summary>
		/// With the default null option, every field stays null, and the base is set up with a null
		/// first argument and the given strictMode.
		/// </summary>
		public _DataPointStyleOption(Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false):base(null, strictMode)
		{
			// Deserialization runs only when a JSON element is supplied, and OptionSerializer
			// receives this instance as its target, with null serializer settings.
			if(option != null)
				OptionSerializer.deserialize<_DataPointStyleOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
