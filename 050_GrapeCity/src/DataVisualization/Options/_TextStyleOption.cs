namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Linq;
	using System.Text.Json;

	/// <summary>
	/// Options for text style.
	/// </summary>
	public class _TextStyleOption : GrapeCity.DataVisualization.Options._Option, GrapeCity.DataVisualization.Chart.ITextStyleOption, IInternalTextStyleOption
	{
		string _Color = null;
		double? _Opacity = null;
		string _FontSize = null;
		string _FontFamily = null;
		string _FontWeight = null;
		GrapeCity.DataVisualization.Chart.FontStyle? _FontStyle = null;
		/// <summary>
		/// Starts as a decoration object rather than null, so textDecoration returns an object even
		/// when JSON never supplied one.
		/// </summary>
		GrapeCity.DataVisualization.Chart.ITextDecorationOption _TextDecoration = new _TextDecorationOption(null, false);
		GrapeCity.DataVisualization.Chart.TextOverflow? _Overflow = null;
		GrapeCity.DataVisualization.Chart.TextWritingMode? _WritingMode = null;
		GrapeCity.DataVisualization.Chart.HAlign? _Alignment = null;

		/// <summary>
		/// The color value. This sets the text code for the text color value.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._StringColorValidator), true)]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._StringConverter), true)]
		public string color
		{
			get { return _Color; }
			set
			{
				// The value returned by validate, not the raw input, is what gets compared and
				// stored, so two inputs that validate to the same value count as no change.
				value = this.validate(value);
				if (this._Color == value)
					return;

				this._Color = value;
			}
		}

		/// <summary>
		/// The opacity value. This sets the text opacity.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator), true, 0, 1, true)]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._NumberConverter), true)]
		public Nullable<Double> opacity
		{
			get { return _Opacity; }
			set
			{
				// The validator attribute declares a range of 0 to 1 for opacity. The comparison
				// below runs only after validate, so it sees the checked value.
				value = this.validate(value);
				if (this._Opacity == value)
					return;

				this._Opacity = value;
			}
		}

		/// <summary>
		/// The font-size value. Sets the height of the font in CSS length units.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._FontSizeConverter), true)]
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._FontSizeValidator), true)]
		public string fontSize
		{
			get { return _FontSize; }
			set
			{
				// Font size is checked by the size validator before it is stored. Only the result
				// of validate is kept.
				value = this.validate(value);
				if (this._FontSize == value)
					return;

				this._FontSize = value;
			}
		}

		/// <summary>
		/// Specifies the font family.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._StringConverter), true)]
		public string fontFamily
		{
			get { return _FontFamily; }
			set
			{
				// Font family has no validator attribute and no validate call, so any string,
				// including null or empty, is stored as given.
				if (this._FontFamily == value)
					return;

				this._FontFamily = value;
			}
		}

		/// <summary>
		/// Specifies the font weight value. It corresponds to the font-weight style to set the weight (or boldness) of the font.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._FontWeightValidator), true)]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._FontWeightConverter), true)]
		public string fontWeight
		{
			get { return _FontWeight; }
			set
			{
				value = this.validate(value);
				if (this._FontWeight == value)
					return;

				this._FontWeight = value;
			}
		}

		/// <summary>
		/// Specifies the font style value. It corresponds to the font-style style to set whether a font should be styled with a normal, italic or oblique face from its font-family.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._EnumConverter), true, typeof(GrapeCity.DataVisualization.Chart.FontStyle))]
		public Nullable<GrapeCity.DataVisualization.Chart.FontStyle> fontStyle
		{
			get { return _FontStyle; }
			set
			{
				// Enum-typed members take no validate step; the nullable type alone limits their
				// values, and null means unset.
				if (this._FontStyle == value)
					return;

				this._FontStyle = value;
			}
		}


		/// <summary>
		/// Sets the text decoration, which specifies what effects and decorations to add to the text, such as overlines, strikethroughs, and underlining.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._TextDecorationOptionConverter), false)]
		public GrapeCity.DataVisualization.Chart.ITextDecorationOption textDecoration
		{
			get { return _TextDecoration; }
			set
			{
				// This compares references, so a different decoration object with equal settings
				// still replaces the stored one.
				if (this._TextDecoration == value)
					return;

				this._TextDecoration = value;
			}
		}

		/// <summary>
		/// Truncation of text.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._EnumConverter), true, typeof(TextOverflow))]
		public Nullable<GrapeCity.DataVisualization.Chart.TextOverflow> overflow
		{
			get { return _Overflow; }
			set
			{
				if (this._Overflow == value)
					return;

				this._Overflow = value;
			}
		}

		/// <summary>
		/// Writing mode of text(horizontal or vertical).
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._EnumConverter), true, typeof(TextWritingMode))]
		public Nullable<GrapeCity.DataVisualization.Chart.TextWritingMode> writingMode
		{
			get { return _WritingMode; }
			set
			{
				if (this._WritingMode == value)
					return;

				this._WritingMode = value;
			}
		}


		/// <summary>
		/// Horizontal alignment of the text within the element.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(GrapeCity.DataVisualization.Chart._EnumConverter), true, typeof(Chart.HAlign))]
		public Nullable<Chart.HAlign> alignment
		{
			get { return _Alignment; }
			set
			{
				if (this._Alignment == value)
					return;

				this._Alignment = value;
			}
		}

		/// <summary>
		/// The _get and _set pairs read and write the fields directly. They skip both validate and
		/// the equality check, so a value set here is never checked.
		/// </summary>
		public string _getColor()
		{
			return this._Color;
		}

		/// <summary>
		/// Stores the color even when it would not pass the color validator.
		/// </summary>
		public void _setColor(string value)
		{
			this._Color = value;
		}
		public Nullable<Double> _getOpacity()
		{
			return this._Opacity;
		}
		/// <summary>
		/// Values outside 0 to 1 are kept here, because the range check applies only through the
		/// opacity property.
		/// </summary>
		public void _setOpacity(Nullable<Double> value)
		{
			this._Opacity = value;
		}
		public string _getFontSize()
		{
			return this._FontSize;
		}

		public void _setFontSize(string value)
		{
			this._FontSize = value;
		}

		public string _getFontFamily()
		{
			return this._FontFamily;
		}

		public void _setFontFamily(string value)
		{
			this._FontFamily = value;
		}

		public string _getFontWeight()
		{
			return this._FontWeight;
		}
		public void _setFontWeight(string value)
		{
			this._FontWeight = value;
		}

		public Nullable<GrapeCity.DataVisualization.Chart.FontStyle> _getFontStyle()
		{
			return this._FontStyle;
		}

		public void _setFontStyle(Nullable<GrapeCity.DataVisualization.Chart.FontStyle> value)
		{
			this._FontStyle = value;
		}


		public GrapeCity.DataVisualization.Chart.ITextDecorationOption _getTextDecoration()
		{
			return this._TextDecoration;
		}

		/// <summary>
		/// Null is accepted here, which replaces the default decoration object created with the
		/// field.
		/// </summary>
		public void _setTextDecoration(GrapeCity.DataVisualization.Chart.ITextDecorationOption value)
		{
			this._TextDecoration = value;
		}

		public Nullable<GrapeCity.DataVisualization.Chart.TextOverflow> _getOverflow()
		{
			return this._Overflow;
		}

		public void _setOverflow(Nullable<GrapeCity.DataVisualization.Chart.TextOverflow> value)
		{
			this._Overflow = value;
		}

		public Nullable<GrapeCity.DataVisualization.Chart.TextWritingMode> _getWritingMode()
		{
			return this._WritingMode;
		}

		public void _setWritingMode(Nullable<GrapeCity.DataVisualization.Chart.TextWritingMode> value)
		{
			this._WritingMode = value;
		}

		public Nullable<GrapeCity.DataVisualization.Chart.HAlign> _getAlignment()
		{
			return this._Alignment;
		}

		public void _setAlignment(Nullable<GrapeCity.DataVisualization.Chart.HAlign> value)
		{
			this._Alignment = value;
		}

		/// <summary>
		///  Initializes a new instance of the class.
		/// </summary>
		public _TextStyleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
		{
			// With no option, every member stays at its field default: null, except the decoration
			// object.
			if (option != null)
				OptionSerializer.deserialize(this, option, null);
		}

		/// <summary>
		/// Delegates entirely to the base class and adds no text-style handling of its own.
		/// </summary>
		public override void _setOption(JsonElement? option)
		{
			base._setOption(option);
		}
	}
}
