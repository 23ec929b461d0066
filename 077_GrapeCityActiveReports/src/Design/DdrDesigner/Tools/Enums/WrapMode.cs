namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums
{
  /// <summary>
  /// Specifies when additional text should be placed on a new line in a control.
  /// </summary>
  internal enum WrapMode
  {
    /// <summary>
    /// No wrapping.
    /// </summary>
    NoWrap,
    /// <summary>
    /// Wrap text when there is a space (' ') or a minus ('-') character.
    /// </summary>
    WordWrap,
    /// <summary>
    /// Wrap text wherever the text extends beyond the box's width.
    /// </summary>
    CharWrap,
  }
}
