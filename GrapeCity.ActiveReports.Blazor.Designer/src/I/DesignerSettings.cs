using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer.I
{
  /// <summary>
  /// The settings object ReportDesigner hands to the designer script's initJsDesigner (written from
  /// ReportDesigner.MakeDesignerSettings and the handlers I.Designer reads); nulls are left out when serialized.
  /// </summary>
  internal class DesignerSettings
  {
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Language { get; set; }
    public Units Units { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public object[]? Fonts { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string[]? ImageMimeTypes { get; set; }
    public bool LockLayout { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Document? Document { get; set; }
    public bool StoreUnsavedReport { get; set; }
    public bool StoreUserPreferences { get; set; }
    public bool DisableFocusTimer { get; set; }
    public bool DisableSystemClipboard { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public EditorSettings? Editor { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public AppBarSettings? AppBar { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public MenuSettings? Menu { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public StatusBarSettings? StatusBar { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public PropertyGridSettings? PropertyGrid { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DocumentsSettings? Documents { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DataSettings? Data { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public StylesSettings? Styles { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ServerSettings? Server { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public TitleSettings? Title { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public PreviewSettings? Preview { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public RpxSettings? Rpx { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public RdlxSettings? Rdlx { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public GrapeCity.ActiveReports.Blazor.Viewer.ToolBarSettings? ToolBar { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ThemeSettings? Themes { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string[]? DateFormats { get; set; }
  }
}
