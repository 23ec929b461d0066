namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums
{

  /// <summary>
  /// Specifies the vertical alignment of text in a control.
  /// </summary>
  internal enum VerticalAlign
  {
    /// <summary>
    /// <para>The text is aligned at the top of the area.</para>
    /// <para>For <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> this flag set to: "Top", a <seealso cref="GrapeCity.ActiveReports.VerticalAlignment">VerticalAlignment</seealso> property of the <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> is set to the "Top".</para>
    /// </summary>
    Top,
    /// <summary>
    /// <para>The text is aligned in the middle of the area.</para>
    /// <para>For <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> this flag set to: "Middle", a <seealso cref="GrapeCity.ActiveReports.VerticalAlignment">VerticalAlignment</seealso> property of the <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> is set to the "Middle".</para>
    /// </summary>
    Middle,
    /// <summary>
    /// <para>The text is aligned at the bottom of the area.</para>
    /// <para>For <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> this flag set to: "Bottom", a <seealso cref="GrapeCity.ActiveReports.VerticalAlignment">VerticalAlignment</seealso> property of the <seealso cref="GrapeCity.ActiveReports.PageReportModel.TextBox">TextBox</seealso> is set to the "Bottom".</para>
    /// </summary>
    Bottom,
  }
}
