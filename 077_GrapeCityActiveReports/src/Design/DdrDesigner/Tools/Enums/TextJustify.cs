namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums
{
  /// <summary>
  /// Specifies the break condition of text in a <see cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</see>.
  /// </summary>
  internal enum TextJustify
  {
    /// <summary>
    /// Text justification is determined by the layout of the text.
    /// </summary>
    Auto,
    /// <summary>
    /// Text is spaced to align with the right and left margins of the text block.
    /// </summary>
    Distribute,
    /// <summary>
    /// When the text is aligned, the last line will also stretch. If this property is not set and the
    /// <see cref="Justify">justify</see> value is true, the last line is justified by word spacing.
    /// </summary>
    DistributeAllLines,
  }
}
