namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Border style of the controls in Toolbox of Designer
  /// </summary>
  internal enum BorderStyle
  {
    /// <summary>
    /// Frame with usual border
    /// </summary>
    Normal,

    /// <summary>
    /// Frame with flat border
    /// </summary>
    Flat
  }
}
