namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums
{

  /// <summary>
  /// Gets or sets whether to use a Unicode bi-directional algorithm with respect to the layout direction of text within the text box.
  /// </summary>
  internal enum UnicodeBiDi
  {
    /// <summary>
    /// Neutral directional characters are ordered separately by the
    /// algorithm according to the most common direction in the text.
    /// </summary>
    Normal,
    /// <summary>
    /// Neutral directional characters are ordered between the
    /// separate characters according to the language order.
    /// </summary>
    Embed,
    /// <summary>
    /// Characters ordered by the algorithm will be overridden by
    /// the language order within the current text box.
    /// </summary>
    BidiOverride,
  }
}
