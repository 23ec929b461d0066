using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Blazor.Designer.I;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies the toolbox items for RDLX reports.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum RdlxToolBoxItem
  {
    /// <summary>
    /// Specifies the Textbox tool.
    /// </summary>
    textbox,
    /// <summary>
    /// Specifies the CheckBox tool.
    /// </summary>
    checkbox,
    /// <summary>
    /// Specifies the Container tool.
    /// </summary>
    container,
    /// <summary>
    /// Specifies the Line tool.
    /// </summary>
    line,
    /// <summary>
    /// Specifies the Shape tool.
    /// </summary>
    shape,
    /// <summary>
    /// Specifies the TableOfContents tool.
    /// </summary>
    tableofcontents,
    /// <summary>
    /// Specifies the Image tool.
    /// </summary>
    image,
    /// <summary>
    /// Specifies the List tool.
    /// </summary>
    list,
    /// <summary>
    /// Specifies the Table tool.
    /// </summary>
    table,
    /// <summary>
    /// Specifies the Tablix tool.
    /// </summary>
    tablix,
    /// <summary>
    /// Specifies the Chart tool.
    /// </summary>
    chart,
    /// <summary>
    /// Specifies the Bullet tool.
    /// </summary>
    bullet,
    /// <summary>
    /// Specifies the Barcode tool.
    /// </summary>
    barcode,
    /// <summary>
    /// Specifies the FormattedText tool.
    /// </summary>
    formattedtext,
    /// <summary>
    /// Specifies the Sparkline tool.
    /// </summary>
    sparkline,
    /// <summary>
    /// Specifies the SubReport tool.
    /// </summary>
    subreport,
    /// <summary>
    /// Specifies the OverflowPlaceholder tool.
    /// </summary>
    overflowplaceholder,
    /// <summary>
    /// Specifies the BandedList tool.
    /// </summary>
    bandedlist,
    /// <summary>
    /// Specifies the InputField tool.
    /// </summary>
    inputfield,
  }
}
