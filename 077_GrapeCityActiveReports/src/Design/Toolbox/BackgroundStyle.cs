namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Background style of the controls in Toolbox of Designer
  /// </summary>
  internal enum BackgroundStyle
  {
    /// <summary>
    /// Background without style
    /// </summary>
    Normal,

    /// <summary>
    /// Background for the gradient style with vertical direction
    /// </summary>
    GradientVertical,

    /// <summary>
    /// Background for the gradient style with horizontal direction
    /// </summary>
    GradientHorizontal,

    /// <summary>
    /// Background for the image. 
    /// </summary>
    Picture
  }
}
