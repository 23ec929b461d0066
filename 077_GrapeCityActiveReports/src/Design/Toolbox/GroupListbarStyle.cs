namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Defines listbar styles for controls in Toolbox of Designer
  /// </summary>
  internal enum GroupListbarStyle
  {
    /// <summary>
    /// Specifies that a control should have Office style
    /// </summary>
    Office,

    /// <summary>
    /// Specifies that a control should have VisualStudio style
    /// </summary>
    VisualStudio,
  }
}
