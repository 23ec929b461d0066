namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Button style of the controls in Toolbox of Designer
  /// </summary>
  internal enum ButtonStyle
  {
    /// <summary>
    /// Button without any extra styles
    /// </summary>
    Normal,

    /// <summary>
    /// Check button
    /// </summary>
    Check
  }
}
