using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Blazor.Designer.I;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies the toolbox items for RPX reports.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum RpxToolBoxItem
  {
    /// <summary>
    /// Specifies the Label tool.
    /// </summary>
    Label,
    /// <summary>
    /// Specifies the TextBox tool.
    /// </summary>
    TextBox,
    /// <summary>
    /// Specifies the CheckBox tool.
    /// </summary>
    CheckBox,
    /// <summary>
    /// Specifies the RichTextBox tool.
    /// </summary>
    RichTextBox,
    /// <summary>
    /// Specifies the Shape tool.
    /// </summary>
    Shape,
    /// <summary>
    /// Specifies the Picture tool.
    /// </summary>
    Picture,
    /// <summary>
    /// Specifies the Line tool.
    /// </summary>
    Line,
    /// <summary>
    /// Specifies the PageBreak tool.
    /// </summary>
    PageBreak,
    /// <summary>
    /// Specifies the Barcode tool.
    /// </summary>
    Barcode,
    /// <summary>
    /// Specifies the SubReport tool.
    /// </summary>
    SubReport,
    /// <summary>
    /// Specifies the ReportInfo tool.
    /// </summary>
    ReportInfo,
    /// <summary>
    /// Specifies the CrossSectionLine tool.
    /// </summary>
    CrossSectionLine,
    /// <summary>
    /// Specifies the CrossSectionBox tool.
    /// </summary>
    CrossSectionBox,
    /// <summary>
    /// Specifies the InputFieldText tool.
    /// </summary>
    InputFieldText,
    /// <summary>
    /// Specifies the InputFieldCheckBox tool.
    /// </summary>
    InputFieldCheckBox,
  }
}
