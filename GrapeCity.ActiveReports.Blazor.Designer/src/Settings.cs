using System;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  // The settings and document info classes ReportDesigner, Documents, App and I.Designer name, declared nowhere: written
  // from their callers. Each is handed to or read from the designer script as JSON; the members are those the callers
  // use (the handlers I.Designer invokes, the server address ReportDesigner resolves), the rest is the script's.

  /// <summary>Configures the main part of the designer interface.</summary>
  public class EditorSettings { }

  /// <summary>Configures the appbar of the designer interface.</summary>
  public class AppBarSettings { }

  /// <summary>Configures display of menu items in the designer user interface.</summary>
  public class MenuSettings { }

  /// <summary>Configures the status bar of the designer interface.</summary>
  public class StatusBarSettings { }

  /// <summary>Configures the properties panel of the designer interface.</summary>
  public class PropertyGridSettings { }

  /// <summary>Configures the data panel of the designer interface.</summary>
  public class DataSettings { }

  /// <summary>Configures settings for the designer dialog window title.</summary>
  public class TitleSettings { }

  /// <summary>Configures settings for the .rpx reports.</summary>
  public class RpxSettings { }

  /// <summary>Configures settings for the .rdlx reports.</summary>
  public class RdlxSettings { }

  /// <summary>Specifies the designer theme settings.</summary>
  public class ThemeSettings { }

  /// <summary>The type of default report the designer shows.</summary>
  public class Document
  {
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public SupportedDocumentType? Type { get; set; }
  }

  /// <summary>Configures the reports panel: the handlers the designer calls around saving, opening and creating.</summary>
  public class DocumentsSettings
  {
    [JsonIgnore]
    public DocumentsHandlers? Handlers { get; set; }
  }

  /// <summary>The document handlers I.Designer invokes; a before-handler's false stops the action.</summary>
  public class DocumentsHandlers
  {
    public Func<SaveDocumentInfo, bool>? OnBeforeSave { get; set; }
    public Action<SaveDocumentInfo>? OnAfterSave { get; set; }
    public Func<bool>? OnBeforeOpen { get; set; }
    public Action? OnAfterOpen { get; set; }
    public Func<bool>? OnBeforeCreate { get; set; }
    public Action? OnAfterCreate { get; set; }
    public Action<UpdateDocumentOptions>? OnInfoUpdate { get; set; }
    public Action<ChangedDocumentOptions>? OnDocumentChanged { get; set; }
  }

  /// <summary>Configures server settings: where the designer sends its requests, and a hook on each request.</summary>
  public class ServerSettings
  {
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Url { get; set; }
    [JsonIgnore]
    public Func<RequestInit, RequestInit>? OnBeforeRequest { get; set; }
  }

  /// <summary>Configures settings for the preview window: the handler that opens the viewer.</summary>
  public class PreviewSettings
  {
    [JsonIgnore]
    public Action<ViewerSettings>? OpenViewer { get; set; }
  }

  /// <summary>The settings the designer hands for previewing the current report.</summary>
  public class ViewerSettings { }

  /// <summary>A request the designer is about to send, handed to ServerSettings.OnBeforeRequest.</summary>
  public class RequestInit { }

  /// <summary>Information about the designer version and copyright.</summary>
  public class About { }

  /// <summary>The report open in the designer.</summary>
  public class CurrentDocumentInfo { }

  /// <summary>What Documents.Create asks for.</summary>
  public class CreateDocumentOptions { }

  /// <summary>The report Documents.Create made.</summary>
  public class CreateDocumentInfo { }

  /// <summary>The report Documents.OpenById opened.</summary>
  public class OpenDocumentInfo { }

  /// <summary>The report saved (handed to the save handlers and answered by SaveById/SaveByName).</summary>
  public class SaveDocumentInfo { }

  /// <summary>The report info update handed to OnInfoUpdate.</summary>
  public class UpdateDocumentOptions { }

  /// <summary>The report change handed to OnDocumentChanged.</summary>
  public class ChangedDocumentOptions { }
}

namespace GrapeCity.ActiveReports.Blazor.Viewer
{
  /// <summary>Configures settings for the toolbar on the preview window (the Blazor viewer's, declared nowhere).</summary>
  public class ToolBarSettings { }
}
