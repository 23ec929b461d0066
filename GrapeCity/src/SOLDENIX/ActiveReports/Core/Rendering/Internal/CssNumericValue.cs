namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// A single CSS value: a number, percentage or length, a color, a string or a keyword (written
	/// from its callers, which read it through ICssPrimitiveValue: PrimitiveType, GetFloatValue,
	/// GetStringValue and GetRgbColorValue).
	/// </summary>
	internal class CssNumericValue : CssValueItem, ICssPrimitiveValue
	{
		private static readonly Regex NumberRegex = new Regex("^(" + NumberPattern + @")(px|pt|pc|in|cm|mm|em|ex|rem|%)?$", RegexOptions.IgnoreCase);
		private static readonly Regex RgbRegex = new Regex(@"^rgb\(\s*([0-9.]+%?)\s*,\s*([0-9.]+%?)\s*,\s*([0-9.]+%?)\s*\)$", RegexOptions.IgnoreCase);

		private readonly CssPrimitiveType _primitiveType;
		private readonly double _number;
		private readonly string _string;
		private readonly Color _color;

		protected CssNumericValue(string cssText, CssPrimitiveType primitiveType, double number, string stringValue, Color color)
			: base(CssValueType.PrimitiveValue, cssText)
		{
			_primitiveType = primitiveType;
			_number = number;
			_string = stringValue;
			_color = color;
		}

		/// <summary>Reads one primitive value, or gives null for text that is not one.</summary>
		internal static CssNumericValue TryParse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			var number = NumberRegex.Match(text);
			if (number.Success)
			{
				return new CssNumericValue(text, UnitType(number.Groups[3].Value.ToLowerInvariant()), double.Parse(number.Groups[1].Value, CultureInfo.InvariantCulture), null, Color.Empty);
			}
			if ((text[0] == '"' || text[0] == '\'') && text.Length > 1 && text[text.Length - 1] == text[0])
			{
				return new CssNumericValue(text, CssPrimitiveType.String, 0, text.Substring(1, text.Length - 2), Color.Empty);
			}
			Color color;
			if (TryParseColor(text, out color))
			{
				return new CssNumericValue(text, CssPrimitiveType.RgbColor, 0, null, color);
			}
			if (Regex.IsMatch(text, @"^-?[A-Za-z_][A-Za-z0-9_-]*$"))
			{
				return new CssNumericValue(text, CssPrimitiveType.Ident, 0, text, Color.Empty);
			}
			return null;
		}

		public virtual CssPrimitiveType PrimitiveType => _primitiveType;

		/// <summary>
		/// The value in the unit asked for: absolute lengths (px, pt, pc, in, cm, mm) convert into
		/// each other, any other kind only gives its value in its own unit.
		/// </summary>
		public virtual double GetFloatValue(CssPrimitiveType unitType)
		{
			if (unitType == _primitiveType)
			{
				return _number;
			}
			double from = InchesPerUnit(_primitiveType), to = InchesPerUnit(unitType);
			if (from > 0 && to > 0)
			{
				return _number * from / to;
			}
			// A bare 0 is a length in every unit.
			if (_primitiveType == CssPrimitiveType.Number && _number == 0 && to > 0)
			{
				return 0;
			}
			throw new DomException(DomExceptionType.InvalidAccessErr, "The value " + CssText + " is no " + unitType + " value.");
		}

		/// <summary>The length in twips (20 to the point), as the box layout measures.</summary>
		public float GetAbsoluteValue()
		{
			return (float)(GetFloatValue(CssPrimitiveType.Pt) * 20);
		}

		public float ToTwips()
		{
			return GetAbsoluteValue();
		}

		public string GetStringValue()
		{
			if (_primitiveType == CssPrimitiveType.String || _primitiveType == CssPrimitiveType.Ident)
			{
				return _string;
			}
			throw new DomException(DomExceptionType.InvalidAccessErr, "The value " + CssText + " is no string.");
		}

		public IRgbColorValue GetRgbColorValue()
		{
			if (_primitiveType == CssPrimitiveType.RgbColor)
			{
				return new RgbColorValue(_color);
			}
			throw new DomException(DomExceptionType.InvalidAccessErr, "The value " + CssText + " is no color.");
		}

		public ICounterValue GetCounterValue()
		{
			throw new DomException(DomExceptionType.InvalidAccessErr, "The value " + CssText + " is no counter.");
		}

		public IRectValue GetRectValue()
		{
			throw new DomException(DomExceptionType.InvalidAccessErr, "The value " + CssText + " is no rect.");
		}

		private static CssPrimitiveType UnitType(string unit)
		{
			switch (unit)
			{
				case "px": return CssPrimitiveType.Px;
				case "pt": return CssPrimitiveType.Pt;
				case "pc": return CssPrimitiveType.Pc;
				case "in": return CssPrimitiveType.In;
				case "cm": return CssPrimitiveType.Cm;
				case "mm": return CssPrimitiveType.Mm;
				case "em": return CssPrimitiveType.Ems;
				case "ex": return CssPrimitiveType.Exs;
				case "rem": return CssPrimitiveType.Rems;
				case "%": return CssPrimitiveType.Percentage;
				default: return CssPrimitiveType.Number;
			}
		}

		private static double InchesPerUnit(CssPrimitiveType unit)
		{
			switch (unit)
			{
				case CssPrimitiveType.Px: return 1.0 / 96;
				case CssPrimitiveType.Pt: return 1.0 / 72;
				case CssPrimitiveType.Pc: return 1.0 / 6;
				case CssPrimitiveType.In: return 1;
				case CssPrimitiveType.Cm: return 1 / 2.54;
				case CssPrimitiveType.Mm: return 1 / 25.4;
				default: return 0;
			}
		}

		/// <summary>#rgb, #rrggbb, #rrggbbaa, rgb(r, g, b) with numbers or percentages, or a color keyword.</summary>
		private static bool TryParseColor(string text, out Color color)
		{
			color = Color.Empty;
			if (text[0] == '#')
			{
				var hex = text.Substring(1);
				if (!Regex.IsMatch(hex, "^([0-9A-Fa-f]{3}|[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$"))
				{
					return false;
				}
				if (hex.Length == 3)
				{
					hex = new string(hex.SelectMany(c => new[] { c, c }).ToArray());
				}
				int value = int.Parse(hex.Substring(0, 6), NumberStyles.HexNumber);
				int alpha = hex.Length == 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : 255;
				color = Color.FromArgb(alpha, (value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF);
				return true;
			}
			var rgb = RgbRegex.Match(text);
			if (rgb.Success)
			{
				color = Color.FromArgb(Channel(rgb.Groups[1].Value), Channel(rgb.Groups[2].Value), Channel(rgb.Groups[3].Value));
				return true;
			}
			var name = text.ToLowerInvariant();
			if (Array.IndexOf(CssColorNames.boxj, name) >= 0)
			{
				color = name == "rebeccapurple" ? Color.FromArgb(0x66, 0x33, 0x99) : Color.FromName(name);
				return color.IsKnownColor || color.A > 0;
			}
			return false;
		}

		private static int Channel(string text)
		{
			double value = text.EndsWith("%") ? double.Parse(text.TrimEnd('%'), CultureInfo.InvariantCulture) * 255 / 100 : double.Parse(text, CultureInfo.InvariantCulture);
			return (int)Math.Round(Math.Max(0, Math.Min(255, value)));
		}

		private sealed class RgbColorValue : IRgbColorValue
		{
			public RgbColorValue(Color color)
			{
				Color = color;
			}

			public ICssPrimitiveValue Red => Component(Color.R);

			public ICssPrimitiveValue Green => Component(Color.G);

			public ICssPrimitiveValue Blue => Component(Color.B);

			public Color Color { get; }

			private static ICssPrimitiveValue Component(byte value)
			{
				return new CssNumericValue(value.ToString(CultureInfo.InvariantCulture), CssPrimitiveType.Number, value, null, Color.Empty);
			}
		}
	}
}
