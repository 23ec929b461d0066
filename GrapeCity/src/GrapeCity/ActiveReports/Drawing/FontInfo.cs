using System;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Defines a particular font and contains information that can be used to create the font.
	/// </summary>
	public sealed class FontInfo
	{
		#region Constants
		/// <summary>
		/// The defaults apply when the family name is null or the size truncates to 0.
		/// </summary>
		private const string DefaultFontFamily = "Arial";
		private const float DefaultFontSize = 10f;
		private const FontStyle DefaultFontStyle = FontStyle.Normal;
		private const FontWeight DefaultFontWeight = FontWeight.Normal;
		private const FontDecoration DefaultFontDecoration = FontDecoration.None;

		#endregion

		#region Fields

		/// <summary>
		/// Font family properties
		/// </summary>
		public readonly string Family;

		/// <summary>
		/// Font size
		/// </summary>
		public readonly float Size;
		/// <summary>
		/// Font weight
		/// </summary>
		public readonly FontWeight Weight;
		/// <summary>
		/// Font style
		/// </summary>
		public readonly FontStyle Style;
		/// <summary>
		/// Font decorations
		/// </summary>
		public readonly FontDecoration Decoration;

		#endregion

		#region Constructors

		/// <summary>
		/// This sets every field to its default, so each public constructor only has to override
		/// what it receives.
		/// </summary>
		private FontInfo()
		{
			this.Family = DefaultFontFamily;
			this.Size = DefaultFontSize;
			this.Style = FontStyle.Normal;
			this.Weight = FontWeight.Normal;
			this.Decoration = FontDecoration.None;
		}

		/// <summary>
		/// Creates a new font from the given info
		/// </summary>
		/// <param name="familyName">Font family name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		/// <param name="weight">Font weight</param>
		/// <param name="decoration">Font decoration</param>
		public FontInfo(string familyName, float size, FontStyle style, FontWeight weight, FontDecoration decoration)
			: this(familyName, size)
		{
			this.Style = style;
			this.Weight = weight;
			this.Decoration = decoration;
		}

		/// <summary>
		/// Creates a new font from the given info
		/// </summary>
		/// <param name="familyName">Font family name</param>
		/// <param name="size">Font size</param>
		public FontInfo(string familyName, float size)
			: this()
		{
			this.Family = familyName ?? DefaultFontFamily;
			// Any size whose integer part is 0 falls back to 10, so 0.5 becomes 10. Negative sizes
			// like -3 are kept.
			this.Size = (int)size == 0 ? DefaultFontSize : size;
		}

		/// <summary>
		/// Creates a new font from the given info
		/// </summary>
		/// <param name="familyName">Font family name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		/// <param name="weight">Font weight</param>
		/// <param name="decoration">Font decoration</param>
		public FontInfo(string familyName, float size, string style,
			string weight, string decoration)
			: this(familyName, size)
		{
			// Parsing of the style strings is left to StyleParser. Family and Size have already
			// been set by the chained constructor.
			this.Style = GrapeCity.ActiveReports.Core.Rendering.Internal.StyleParser.ParseFontStyle(style);
			this.Weight = GrapeCity.ActiveReports.Core.Rendering.Internal.StyleParser.ParseFontWeight(weight);
			this.Decoration = GrapeCity.ActiveReports.Core.Rendering.Internal.StyleParser.ParseFontDecoration(decoration);
		}
		#endregion

		#region Methods

		/// <summary>
		/// This is private and assumes other is not null; the public Equals checks that first.
		/// </summary>
		private bool Equals(FontInfo other)
		{
			return
				String.Equals(this.Family, other.Family) &&
				this.Size.Equals(other.Size) &&
				this.Style == other.Style &&
				this.Weight == other.Weight &&
				this.Decoration == other.Decoration;
		}

		/// <summary>
		/// Returns hash code for this object.
		/// </summary>
		/// <returns>Hash code for this object.</returns>
		public override int GetHashCode()
		{
			// The size is truncated to int for hashing, so 10.2 and 10.7 hash alike, which is
			// consistent with Equals. The parts are shifted into different bytes to spread them.
			return this.Family.GetHashCode() ^
				(int)this.Size ^
				((byte)this.Style << 8) ^
				((short)this.Weight << 16) ^
				((byte)this.Decoration << 24);
		}

		/// <summary>
		/// Compares this object with the specified one.
		/// </summary>
		/// <param name="other">The object to compare with.</param>
		/// <returns>true, if this object is equal to another one; false, otherwise.</returns>
		public override bool Equals(object other)
		{
			if(other == null)
				return false;

			if(ReferenceEquals(this, other))
				return true;

			var otherInfo = other as FontInfo;
			return otherInfo != null && this.Equals(otherInfo);
		}

		/// <summary>
		/// Returns string representation of this object.
		/// </summary>
		/// <returns>String representation of this object.</returns>
		public override string ToString()
		{
			// Weight is left out, so two fonts that differ only in weight print the same text.
			return String.Format("{0}, {1}pt, {2}, {3}", this.Family, this.Size, this.Style, this.Decoration);
		}
		#endregion
	}
}
