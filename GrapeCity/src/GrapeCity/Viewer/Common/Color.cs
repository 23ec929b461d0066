namespace GrapeCity.Viewer.Common
{
  /// <summary>
  ///   UInt32 ARGB 格式的颜色
  /// </summary>
  public struct Color
  {
    #region Private Members

    /// <summary>
    /// Kept apart from the value so that Empty differs from Transparent, whose value is also 0.
    /// </summary>
    private readonly bool _empty;
    /// <summary>
    /// Stored as long so the full unsigned 32-bit ARGB range fits without a sign; for example
    /// 0xFF0000FF stays positive.
    /// </summary>
    private readonly long _value;

    #endregion

    #region Private Constructors

    /// <summary>
    ///   NoColor 构造方法，不应作为常规构造方法
    /// </summary>
    /// <param name="empty">默认为 true</param>
    private Color(bool empty)
    {
      _empty = empty;
      _value = (long) 0;
    }

    #endregion

    #region Constructors

    /// <summary>
    ///   构造方法, 数值当成ARGB格式读取
    /// </summary>
    /// <param name="value">UInt32 ARGB值</param>
    public Color(long value)
    {
      _value = value;
      _empty = false;
    }

    #endregion

    #region Public Properties

    /// <summary>
    ///   数值. UInt32 格式: ARGB
    /// </summary>
    public long Value => _value;

    /// <summary>
    ///   Red 颜色值, 0-255
    /// </summary>
    public byte R => (byte)((Value >> 16) & 0xFF);

    /// <summary>
    ///   Green 颜色值, 0-255
    /// </summary>
    public byte G => (byte)((Value >> 8) & 0xFF);

    /// <summary>
    ///   Blue 颜色值, 0-255
    /// </summary>
    public byte B => (byte)(Value & 0xFF);

    /// <summary>
    ///   Alpha 透明度, 0-255
    /// </summary>
    public byte A => (byte)((Value >> 24) & 0xFF);

    /// <summary>
    ///   Indicates whether this object is NoColor.
    /// </summary>
    public bool IsEmpty => _empty;

    #endregion

    #region Operators

    /// <summary>
    ///   Gets a value indicating whether the specified color objects are not equal.
    /// </summary>
    /// <param name="color1">First color to test.</param>
    /// <param name="color2">Second color to test.</param>
    /// <returns>True if <paramref name="color1" /> and <paramref name="color2" /> are not equal; otherwise, false.</returns>
    public static bool operator !=(Color color1, Color color2)
    {
      // Compares the whole value including alpha, unlike Equals, which ignores alpha; so == and
      // Equals can disagree.
      return color1.Value != color2.Value ||
             color1._empty != color2._empty ||
             false;
    }

    /// <summary>
    ///   Gets a value indicating whether the specified color objects are equal.
    /// </summary>
    /// <param name="color1">First color to test.</param>
    /// <param name="color2">Second color to test.</param>
    /// <returns>True if <paramref name="color1" /> and <paramref name="color2" /> are equal; otherwise, false.</returns>
    public static bool operator ==(Color color1, Color color2)
    {
      return !(color1 != color2);
    }

    #endregion

    #region Predefined Colors

    /// <summary>
    ///   表示不存在的颜色，无初始化构造方式，可用来判断 Color 对象是否是初始化默认构建的00000000颜色
    /// </summary>
    public static readonly Color Empty = new Color(true);

    /// <summary>
    ///   Blue
    /// </summary>
    public static readonly Color Blue = new Color(0xFF0000FF);

    /// <summary>
    ///   Transparent
    /// </summary>
    public static readonly Color Transparent = new Color(0x00000000);

    /// <summary>
    ///   White
    /// </summary>
    public static readonly Color White = new Color(0xFFFFFFFF);

    /// <summary>
    ///   Black
    /// </summary>
    public static readonly Color Black = new Color(0xFF000000);

    /// <summary>
    ///   Red
    /// </summary>
    public static readonly Color Red = new Color(0xFFFF0000);

    /// <summary>
    ///   Gray
    /// </summary>
    public static readonly Color Gray = new Color(0xFF808080);

    /// <summary>
    ///   DarkBlue
    /// </summary>
    public static readonly Color DarkBlue = new Color(0xFF00008B);

    #endregion

    #region Methods

    /// <summary>
    ///   Returns a Color value based on the ARGB value.
    /// </summary>
    /// <param name="value">A value specifying the ARGB value.</param>
    /// <returns>The Color value this method creates.</returns>
    public static Color FromArgb(int value)
    {
      // A negative int, for example opaque colours with alpha 0xFF, is read as its unsigned 32-bit
      // bits, so Value matches one built with the same bits as a long.
      return new Color((long)(uint)value);
    }

    /// <summary>
    ///   Returns the 32-bit ARGB value of this Color.
    /// </summary>
    /// <returns>The 32-bit ARGB value of this Color.</returns>
    public int ToArgb()
    {
      // Truncates to the low 32 bits, so 0xFF0000FF returns -16776961.
      return (int)Value;
    }

    /// <summary>
    ///   Creates an ARGB value from 4 bytes
    /// </summary>
    /// <returns>long, UInt32 ARGB value</returns>
    private static long MakeArgb(byte alpha, byte red, byte green,
        byte blue)
    {
      // Casting to uint before shifting keeps alpha 0xFF from producing a negative value.
      return (long)(((uint)red << 16) | ((uint)green << 8) | (uint)blue
          | ((uint)alpha << 24));
    }

    /// <summary>
    ///   颜色扩展属性: Alpha
    /// </summary>
    /// <param name="a">Alpha 值 0-255</param>
    public static Color FromArgb(int a, Color c)
    {
      // Keeps the RGB of c and replaces alpha; a is cut to its low byte, so 256 becomes 0.
      return FromArgb(a, c.R, c.G, c.B);
    }

    /// <summary>
    ///   颜色初始化, 保持和 .NET System.Drawing.Color 一致
    /// </summary>
    /// <param name="a">Byte Alpha 值 0-255</param>
    public static Color FromArgb(byte a, byte r, byte g, byte b)
    {
      return new Color(MakeArgb(a, r, g, b));
    }

    /// <summary>
    ///   颜色初始化, 保持和 .NET System.Drawing.Color 一致
    /// </summary>
    public static Color FromArgb(int r, int g, int b)
    {
      // Opaque; each channel is truncated to a byte with no range check, so 256 becomes 0.
      return FromArgb((byte)255, (byte)r, (byte)g, (byte)b);
    }

    /// <summary>
    ///   颜色初始化, 保持和 .NET Drawing.Color 一致
    /// </summary>
    /// <param name="a">Alpha 值</param>
    public static Color FromArgb(int a, int r, int g, int b)
    {
      return FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
    }

    /// <summary>
    ///   比较是否相等, 仅判断RGB相等, 无Alpha值
    /// </summary>
    /// <param name="obj">Color 比较元素</param>
    /// <returns>true or false</returns>
    public bool Equals(Color obj)
    {
      // Masking with 0xFFFFFF drops alpha, so opaque red equals transparent red here.
      return (obj._empty.Equals(_empty) &&
              ((obj._value & 0xFFFFFF) == (_value & 0xFFFFFF)));
    }

    /// <summary>
    ///   重写的方法. (推荐使用)
    ///   比较是否相等, 仅判断RGB相等, 无Alpha值
    /// </summary>
    /// <param name="obj">object 比较元素</param>
    /// <returns>true or false</returns>
    public override bool Equals(object obj)
    {
      // Exact type test; boxed Color is the only match.
      return obj != null && (obj.GetType() == typeof(Color)) &&
             Equals((Color)obj);
    }

    /// <summary>
    ///   获取 hash 值
    /// </summary>
    /// <returns>hash 值</returns>
    public override int GetHashCode()
    {
      unchecked
      {
        var result = _empty.GetHashCode();
        // Hashes only the RGB part, matching Equals, which ignores alpha.
        result = (result * 397) ^ (_value & 0xFFFFFF).GetHashCode();
        return result;
      }
    }

    #endregion

    #region Implicit Operators

    public static implicit operator uint(Color color)
    {
      // Empty converts to 0, the same as Transparent.
      return (uint)color.ToArgb();
    }

    public override string ToString()
    {
      // Prints alpha first, for example #FF0000FF for Blue.
      return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    #endregion
  }
}
