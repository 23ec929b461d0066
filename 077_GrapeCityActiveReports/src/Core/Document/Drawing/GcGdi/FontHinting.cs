namespace GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi
{
  /// <summary>
  /// Represents a hinting character options passed into <see cref="GrapeCity.ActiveReports.Document.Drawing.Font"/>, <see cref="TextLayoutParams"/> during text layout.
  /// Represents hinting algorithm used for a glyph during text layout.
  /// Hinting allows the font to define alternate glyphs called bitmaps to be rendered at different pixel resolutions. It turns out that bitmaps are best
  /// for characters that have small features and details,
  /// such as an asterisk '*' or an ampersand '&amp;' , which can be differentiated by the addition or removal of an extra pixel
  /// or two at specific pixel resolutions. Generating a bitmap means invoking a hinting algorithm, which is designed to take a scalable font outline
  /// and transform it appropriately into a bitmap.
  /// </summary>
  public enum FontHinting
  {
    /// <summary>
    /// The default character options. Provides the best readability at onscreen resolutions.
    /// </summary>
    Default,
    /// <summary>
    /// Mimics GDI+ TextRenderingHint.SingleBitPerPixel mode. Representation with best use of bitmap fonts.
    /// </summary>
    TrueType,
  }
}
