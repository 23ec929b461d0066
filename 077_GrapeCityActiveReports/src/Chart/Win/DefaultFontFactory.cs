namespace GrapeCity.ActiveReports.Chart.Win
{
  using System;
  using System.ComponentModel;

  using System.Drawing;
  using GrapeCity.ActiveReports.Chart.Win.Globalization;

  /// <summary>
  /// Contains methods and properties for default Win fonts.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class DefaultFontFactory
  {
    /// <summary>
    /// When set, this replaces the built-in font family for every default font; null restores the
    /// resource family.
    /// </summary>
    private static Func<float, FontStyle, Font> _fontFactory;

    /// <summary>
    /// Gets default Win Forms font.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Font DefaultWinFormsFont => GetDefaultWinFormsFont(float.Parse(strings.DefaultWinFormsNetFrameworkFontSize));

    /// <summary>
    /// Gets the default font applied to tabs and their label text.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Font DefaultTabsFont => GetDefaultWinFormsFont(float.Parse(strings.DefaultTabsNetFrameworkFontSize));

    /// <summary>
    /// Gets default font using given size and style.
    /// </summary>
    /// <param name="fontSize">Font size.</param>
    /// <param name="fontStyle">Font style.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Font GetDefaultWinFormsFont(float fontSize, FontStyle fontStyle = FontStyle.Regular)
    {
      if (_fontFactory != null)
      {
        // The factory receives only size and style; choosing the family is left to it.
        return _fontFactory(fontSize, fontStyle);
      }

      return new Font(strings.DefaultWinFormsNetFrameworkFontFamily, fontSize, fontStyle);
    }

    /// <summary>
    /// Sets default win forms font.
    /// </summary>
    /// <param name="fontFactory">Font factory to set.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void SetDefaultWinFormsFont(Func<float, FontStyle, Font> fontFactory)
    {
      // Takes effect for all later calls in the process; passing null brings back the
      // resource-defined family.
      _fontFactory = fontFactory;
    }
  }
}
