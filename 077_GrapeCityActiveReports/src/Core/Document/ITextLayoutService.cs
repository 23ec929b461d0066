namespace GrapeCity.ActiveReports.Core.Document
{
  using GrapeCity.ActiveReports.Document.Drawing;

  /// <summary>
  /// Provides functionality to measure and fit the specified text string in a specified layout area with a certain font.
  /// </summary>
  public interface ITextLayoutService
  {
    /// <summary>
    /// Returns a result of the <paramref name="text"/> plain text layout.
    /// </summary>
    /// <param name="text">Source plain text that should be layouted.</param>
    /// <param name="font">Font formatting to lay the text out.</param>
    /// <param name="width">The width of of the area to fit the text in.</param>
    /// <param name="param">Layout parameters.</param>
    /// <returns><see cref="TextLayoutResult"/>.</returns>
    TextLayoutResult Layout(string text, Font font, float width, TextLayoutParams param);

    /// <summary>
    /// Scales <paramref name="font"/> down until the text fits in the specified <paramref name="width"/> and <paramref name="height"/>.
    /// Returns the layout result and the new font size.
    /// </summary>
    /// <param name="text">Plain text to layout.</param>
    /// <param name="font">Font formatting to start with for the text. The value is not changed.</param>
    /// <param name="width">The width of the box to lay the text out. 0 means there is no width limitation.</param>
    /// <param name="height">The height of the box to lay the text out. 0 means there is no height limitation.</param>
    /// <param name="param">Layout parameters.</param>
    /// <param name="fontSize">The new font size.</param>
    /// <returns><see cref="TextLayoutResult"/>.</returns>
    TextLayoutResult LayoutShrinkToFit(string text, Font font, float width, float height, TextLayoutParams param, out float fontSize);

    /// <summary>
    /// Trims last lines so the text fits in the specified <paramref name="width"/> and <paramref name="height"/>.
    /// </summary>
    /// <param name="text">Plain text to layout.</param>
    /// <param name="font">Font formatting to layout the text.</param>
    /// <param name="width">The width of the box to layout the text. 0 means there is no width limitation.</param>
    /// <param name="height">The height of the box to layout the text. 0 means there is no height limitation.</param>
    /// <param name="param">Layout parameters.</param>
    /// <returns>Returns <see cref="TextLayoutResult"/>.</returns>
    TextLayoutResult TrimTextLines(string text, Font font, float width, float height, TextLayoutParams param);
  }
}
