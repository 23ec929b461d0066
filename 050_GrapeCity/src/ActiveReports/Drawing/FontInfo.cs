using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Font style information.
	/// </summary>
	public sealed class FontInfo
	{
		#region Default fallbacks

		/// <summary>
		/// These defaults are used when no family is given or the size truncates to zero.
		/// </summary>
		private const string DefaultFontFamily = "Arial";
		private const float DefaultFontSize = 10f;
		private const FontStyle DefaultFontStyle = FontStyle.Normal;
		private const FontWeight DefaultFontWeight = FontWeight.Normal;
		private const FontDecoration DefaultFontDecoration = FontDecoration.None;

		#endregion

		#region Public fields

		/// <summary>
		/// Font family name.
		/// Default <see cref="DefaultFontFamily"/>
		/// </summary>
		public readonly string Family;

		/// <summary>
		/// Size of font.
		/// Default <see cref="DefaultFontSize"/>.
		/// </summary>
		public readonly float Size;

		/// <summary>
		/// Font weight.
		/// Default <see cref="DefaultFontWeight"/>.
		/// </summary>
		public readonly FontWeight Weight;

		/// <summary>
		/// Font style.
		/// Default <see cref="DefaultFontStyle"/>.
		/// </summary>
		public readonly FontStyle Style;

		/// <summary>
		/// Font decoration.
		/// Default <see cref="DefaultFontDecoration"/>.
		/// </summary>
		public readonly FontDecoration Decoration;

		#endregion

		#region Constructors

		/// <summary>
		/// The private constructor sets every default first. The public constructors chain through
		/// it and then overwrite what they are given.
		/// </summary>
		private FontInfo()
		{
			this.Family = DefaultFontFamily;
			this.Size = DefaultFontSize;
			this.Style = DefaultFontStyle;
			this.Weight = DefaultFontWeight;
			this.Decoration = DefaultFontDecoration;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="FontInfo"/> class.
		/// </summary>
		public FontInfo(string familyName, float size, FontStyle style, FontWeight weight, FontDecoration decoration) : this(familyName, size)
		{
			this.Style = style;
			this.Weight = weight;
			this.Decoration = decoration;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="FontInfo"/> class.
		/// </summary>
		public FontInfo(string familyName, float size) : this()
		{
			// A null family falls back to the default, but an empty string is kept as it is.
			this.Family = familyName ?? DefaultFontFamily;
			// The size is truncated before the test, so any size between -1 and 1 exclusive, such
			// as 0.5, becomes 10.
			this.Size = (int)size == 0 ? DefaultFontSize : size;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="FontInfo"/> class.
		/// </summary>
		public FontInfo(string familyName, float size, string style, string weight, string decoration) : this(familyName, size)
		{
			// The string style, weight and decoration are parsed after the family and size have
			// been set by the chained constructor.
			this.Style = StyleParsers.ParseFontStyle(style);
			this.Weight = StyleParsers.ParseFontWeight(weight);
			this.Decoration = StyleParsers.ParseFontDecoration(decoration);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Size is compared exactly as a float, so 10 and 10.0001 are not equal.
		/// </summary>
		private bool Equals(FontInfo other)
		{
			return string.Equals(this.Family, other.Family)
				&& this.Size.Equals(other.Size)
				&& this.Style == other.Style
				&& this.Weight == other.Weight
				&& this.Decoration == other.Decoration;
		}

		/// <summary>
		/// GetHashCode
		/// </summary>
		public override int GetHashCode() => this.Family.GetHashCode() ^
			(int)this.Size ^
			(byte)this.Style << 8 ^
			(short)this.Weight << 16 ^
			(byte)this.Decoration << 24;

		/// <summary>
		/// Equals
		/// </summary>
		public override bool Equals(object other)
		{
			// GetHashCode uses Family directly, so it relies on Family never being null, which the
			// constructors keep.
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return other is FontInfo info && Equals(info);
		}

		/// <summary>
		/// ToString
		/// </summary>
		public override string ToString()
		{
			// Weight is not included in this text, so two fonts that differ only in weight print
			// the same.
			return $"{this.Family}, {this.Size}pt, {this.Style}, {this.Decoration}";
		}

		#endregion
	}
}
