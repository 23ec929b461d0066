/*
 * Describes a font as an immutable value. The family name, size, style, unit, GDI character set
 * and vertical flag live in readonly fields that only the constructors set. Each constructor fills
 * a subset and leaves the rest at their defaults, so the unit falls back to Point and the
 * character set to 1. Equals compares all six fields, while GetHashCode mixes only three.
 * SizeInPoints converts the stored size using the stored unit. Clone hands back the same instance,
 * and Dispose does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <preliminary/>
	[TypeConverter(typeof(FontTypeConverters))]
	[Serializable]
	public sealed class Font : IDisposable, System.ICloneable
	{
		#region public methods

		/// <summary>
		/// Style is left at the enum's zero value, and the unit and character set keep their field
		/// initializers.
		/// </summary>
		public Font(string familyName, float emSize)
		{
			_originalFontName = familyName;
			_fontSize = emSize;
		}

		public Font(string familyName, float emSize, FontStyle style)
		{
			_originalFontName = familyName;
			_fontSize = emSize;
			_fontStyle = style;
		}

		public Font(string familyName, float emSize, GraphicsUnit unit)
		{
			_originalFontName = familyName;
			_fontSize = emSize;
			_fontUnit = unit;
		}

		public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit)
		{
			_originalFontName = familyName;
			_fontSize = emSize;
			_fontStyle = style;
			_fontUnit = unit;
		}

		public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont)
		{
			_originalFontName = familyName;
			_fontSize = emSize;
			_fontStyle = style;
			_fontUnit = unit;
			_gdiCharSet = gdiCharSet;
			_gdiVerticalFont = gdiVerticalFont;
		}

		#endregion

		/// <inheritdoc cref="ICloneable.Clone"/>
		public object Clone()
		{
			// Returns this instance, not a copy; sharing it is harmless because every field is
			// readonly.
			return this;
		}

		public void Dispose()
		{
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			if (!(obj is Font other)) return false;
			// Names compare with string equality, which is ordinal and case-sensitive, so "Arial"
			// and "arial" count as different fonts.
			return other._originalFontName == _originalFontName
				   && other._gdiVerticalFont == _gdiVerticalFont
				   && other._gdiCharSet == _gdiCharSet
				   && other._fontStyle == _fontStyle
				   && other._fontSize == _fontSize
				   && other._fontUnit == _fontUnit;
		}

		public override int GetHashCode()
		{
			// Only style, unit and the truncated size feed the hash; for example, size 12.5
			// becomes 12, and 12 << 7 is 1536. Equal fonts still hash alike because Equals checks
			// these fields too.
			return ((int)_fontStyle << 13 | (int)_fontStyle >> 19) ^ ((int)_fontUnit << 26 | (int)_fontUnit >> 6) ^ ((int)_fontSize << 7 | unchecked((int)((uint)_fontSize >> 25)));
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[Font: Name={0}, Size={1}, Units={2}, GdiCharSet={3}, GdiVerticalFont={4}]", _originalFontName, _fontSize, _fontUnit, _gdiCharSet, _gdiVerticalFont);
		}

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Bold => (_fontStyle & FontStyle.Bold) != 0;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte GdiCharSet => _gdiCharSet;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool GdiVerticalFont => _gdiVerticalFont;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Italic => (_fontStyle & FontStyle.Italic) != 0;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		[TypeConverter(typeof(FontTypeConverters.FontNameConverter))]
		public string Name => _originalFontName;

		[Browsable(false)]
		public string OriginalFontName => _originalFontName;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Strikeout => (_fontStyle & FontStyle.Strikeout) != 0;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Underline => (_fontStyle & FontStyle.Underline) != 0;

		[Browsable(false)]
		public FontStyle Style => _fontStyle;

		public float Size => _fontSize;

		[Browsable(false)]
		public float SizeInPoints
		{
			get
			{
				if (_fontUnit == GraphicsUnit.Point)
				{
					return _fontSize;
				}

				switch (_fontUnit)
				{
				case GraphicsUnit.Pixel:
					// Treats a pixel as 3/4 of a point, i.e. 96 pixels per inch: 16 pixels gives
					// 12 points.
					return _fontSize * 3f / 4f;
				case GraphicsUnit.Inch:
					return _fontSize * 72f;
				default:
					// Any other unit throws, so reading this property fails for fonts built with
					// such a unit.
					throw new NotImplementedException("Font unit is not implemented");
				}
			}
		}

		[TypeConverter(typeof(FontTypeConverters.FontUnitConverter))]
		public GraphicsUnit Unit => _fontUnit;

		#endregion Properties

		#region Fields

		private readonly float _fontSize;
		private readonly FontStyle _fontStyle;
		private readonly GraphicsUnit _fontUnit = GraphicsUnit.Point;
		private readonly byte _gdiCharSet = 1;
		private readonly bool _gdiVerticalFont;
		private readonly string _originalFontName;

		#endregion Fields
	}
}
