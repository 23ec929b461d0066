using System.ComponentModel;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// Represents an ARGB color.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct Color {
		/// <summary>
		/// Represents a null color.
		/// </summary>
		public static readonly Color Empty = new Color(true);
		/// <summary>
		/// Represents a blue color.
		/// </summary>
		public static readonly Color Blue = new Color(0xFF0000FF);
		/// <summary>
		/// Represents a transparent color.
		/// </summary>
		public static readonly Color Transparent = new Color(0);
		/// <summary>
		/// Represents a white color.
		/// </summary>
		public static readonly Color White = new Color(0xFFFFFFFF);
		/// <summary>
		/// Represents a black color.
		/// </summary>
		public static readonly Color Black = new Color(0xFF000000);
		/// <summary>
		/// Represents a red color.
		/// </summary>
		public static readonly Color Red = new Color(0xFFFF0000);
		/// <summary>
		/// Represents a gray color.
		/// </summary>
		public static readonly Color Gray = new Color(0xFF808080);
		/// <summary>
		/// Represents a dark blue color.
		/// </summary>
		public static readonly Color DarkBlue = new Color(0xFF00008B);

		/// <summary>
		/// This flag tells Empty apart from Transparent. Both have value 0, so the value alone
		/// cannot distinguish them.
		/// </summary>
		private readonly bool _empty;
		/// <summary>
		/// The value is stored as a long so that a full 32-bit ARGB value such as 0xFF0000FF fits
		/// without going negative.
		/// </summary>
		private readonly long _value;

		/// <summary>
		/// Only Empty is built through this constructor. Every other color has _empty set to false.
		/// </summary>
		private Color(bool empty)
		{
			_empty = empty;
			_value = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Color"/> struct.
		/// </summary>
		/// <param name="value">Integer value of color.</param>
		public Color(long value)
		{
			// Any long is accepted as is. Bits above 32 are kept in Value but ignored by the
			// channel getters and cut off by ToArgb.
			_value = value;
			// A color built from a value is never empty, even when the value is 0.
			_empty = false;
		}
		/// <summary>
		/// Integer value of color.
		/// </summary>
		/// <value>The value.</value>
		public long Value => _value;

		/// <summary>
		/// Red
		/// </summary>
		/// <value>The r.</value>
		public byte R => (byte)((Value >> 16) & 0xff);
		/// <summary>
		/// Green
		/// </summary>
		/// <value>The g.</value>
		public byte G => (byte)((Value >> 8) & 0xff);

		/// <summary>
		/// Blue
		/// </summary>
		/// <value>The b.</value>
		public byte B => (byte)((Value) & 0xff);

		/// <summary>
		/// The alpha channel.
		/// </summary>
		/// <value>The a.</value>
		public byte A => (byte)((Value >> 24) & 0xff);

		/// <summary>
		/// Gets a value indicating whether this <see cref="Color"/> is empty.
		/// </summary>
		/// <value><c>true</c> if is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty => _empty;
		/// <summary>
		/// Compare two colors.
		/// </summary>
		/// <returns><c>true</c>, if colors are different, <c>false</c> otherwise.</returns>
		/// <param name="color1">First color.</param>
		/// <param name="color2">Second color.</param>
		public static bool operator !=(Color color1, Color color2) => color1.Value != color2.Value || color1._empty != color2._empty;
		/// <summary>
		/// Compare two colors.
		/// </summary>
		/// <returns><c>true</c>, if colors are same, <c>false</c> otherwise.</returns>
		/// <param name="color1">First color.</param>
		/// <param name="color2">Second color.</param>
		public static bool operator ==(Color color1, Color color2) => !(color1 != color2);

		/// <summary>
		/// Create a color from the given ARGB color value.
		/// </summary>
		/// <returns>The color.</returns>
		/// <param name="value">ARGB value.</param>
		public static Color FromArgb(int value) => new Color((uint)value);
		/// <summary>
		/// The value of this color as an integer.
		/// </summary>
		/// <returns>The argb.</returns>
		public int ToArgb() => (int) Value;

		/// <summary>
		/// The layout is alpha in bits 24-31, red 16-23, green 8-15 and blue 0-7. For example,
		/// (255, 0, 0, 255) gives 0xFF0000FF, which is Blue.
		/// </summary>
		private static long MakeArgb(byte alpha, byte red, byte green, byte blue) => ((uint)red << 16 | (uint)green << 8 | (uint)blue | ((uint)alpha << 24));

		/// <summary>
		/// Create a color from another color with an additional alpha channel.
		/// </summary>
		/// <returns>The color.</returns>
		/// <param name="a">Alpha value.</param>
		/// <param name="c">Source Color.</param>
		public static Color FromArgb(int a, Color c) => FromArgb(a, c.R, c.G, c.B);

		/// <summary>
		/// Create a color from explicit ARGB 
		/// </summary>
		/// <returns>The color.</returns>
		/// <param name="a">Alpha.</param>
		/// <param name="r">Red.</param>
		/// <param name="g">Green.</param>
		/// <param name="b">Blue.</param>
		public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(MakeArgb(a, r, g, b));

		/// <summary>
		/// Create a color from explicit RGB values.
		/// </summary>
		/// <returns>The color.</returns>
		/// <param name="r">Red.</param>
		/// <param name="g">Green.</param>
		/// <param name="b">Blue.</param>
		public static Color FromArgb(int r, int g, int b) => new Color(MakeArgb(255, (byte) r, (byte) g, (byte) b));

		/// <summary>
		/// Create a color from explicit ARGB values.
		/// </summary>
		/// <returns>The color.</returns>
		/// <param name="a">Alpha.</param>
		/// <param name="r">Red.</param>
		/// <param name="g">Green.</param>
		/// <param name="b">Blue.</param>
		public static Color FromArgb(int a, int r, int g, int b) => new Color(MakeArgb((byte) a, (byte) r, (byte) g, (byte) b));

		/// <summary>
		/// Equals the specified obj.
		/// </summary>
		/// <returns>The equals.</returns>
		/// <param name="obj">Object.</param>
		public bool Equals(Color obj) => obj._empty.Equals(_empty) && obj._value == _value;

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="Color"/>.
		/// </summary>
		/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="Color"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
		/// <see cref="Color"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj) {
			// The exact type is compared, so a boxed Color of any other type, and null, are
			// unequal.
			if (obj == null || obj.GetType() != typeof (Color)) {
				return false;
			}
			return Equals((Color) obj);
		}
		/// <summary>
		/// Serves as a hash function for a <see cref="Color"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode() {
			// 397 is an odd multiplier that spreads the flag's bit away from the low value bits
			// before the XOR.
			return (_empty.GetHashCode()*397) ^ _value.GetHashCode();
		}
		/// <summary>
		/// Performs an implicit conversion from <see cref="Color"/> to <see cref="uint"/>.
		/// </summary>
		/// <returns>The result of the conversion.</returns>
		/// <param name="color">Color.</param>
		[System.CLSCompliant (false)] 
		public static implicit operator uint(Color color) => (uint) color.ToArgb();

		/// <summary>
		/// Produces the string representation of the color.
		/// </summary>
		/// <returns>A <see cref="string"/> that represents the current <see cref="Color"/></returns>
		public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
	}
}
