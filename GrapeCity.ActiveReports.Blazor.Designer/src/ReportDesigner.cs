using System;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Blazor.Designer.I;
using GrapeCity.ActiveReports.Blazor.Viewer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DesignerInterop = GrapeCity.ActiveReports.Blazor.Designer.I.Designer;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Represents the {{DesignerName}} for Blazor component.
  /// </summary>
  public partial class ReportDesigner: ComponentBase, IAsyncDisposable
  {
    /// <summary>
    /// Stays null until the first render has imported the script module; App, Documents and
    /// Notifications throw before that.
    /// </summary>
    private DesignerInterop? _designer;
    /// <summary>
    /// The static counter gives each instance its own element id (designer-0, designer-1, ...), so
    /// several designers on one page don't collide. The static field is initialized before any
    /// instance, so its later declaration is harmless.
    /// </summary>
    private string _designerId = $"designer-{_index++}";
    private static int _index = 0;
    /// <summary>
    /// Sequence numbers 0 to 14 must stay constant and ascending so the renderer can diff this tree
    /// across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "link");
        __builder.AddAttribute(1, "rel", "stylesheet");
        // Static assets of a referenced library are served under _content/<assembly name>, so the
        // path follows the assembly name rather than a fixed string.
        __builder.AddAttribute(2, "href", "_content/" + typeof(GrapeCity.ActiveReports.Blazor.Designer.ReportDesigner).Assembly.GetName().Name + "/vendor/css/fonts-googleapis.css");
        __builder.AddAttribute(3, "type", "text/css");
        // Scope attribute that ties these elements to the component's isolated CSS; it must match
        // the scope id used in that stylesheet.
        __builder.AddAttribute(4, "b-cvscy3757h");
        __builder.CloseElement();
        __builder.AddMarkupContent(5, "\r\n");
        
        // Loaded after the font stylesheet so the designer styles can use those fonts.
        __builder.OpenElement(6, "link");
        __builder.AddAttribute(7, "href", "_content/" + typeof(GrapeCity.ActiveReports.Blazor.Designer.ReportDesigner).Assembly.GetName().Name + "/web-designer.css");
        __builder.AddAttribute(8, "rel", "stylesheet");
        __builder.AddAttribute(9, "b-cvscy3757h");
        __builder.CloseElement();
        __builder.AddMarkupContent(10, "\r\n");
        
        // The designer script mounts into this empty div by id; its content is filled by script,
        // not by Blazor.
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "id", _designerId);
        // A null Height or Width gives an empty value such as "height:; width:", which the browser
        // drops, so the div keeps its default size.
        __builder.AddAttribute(13, "style", "height:" + Height + "; width:" + Width);
        __builder.AddAttribute(14, "b-cvscy3757h");
        __builder.CloseElement();
    }

    /// <summary>
    /// Determines the height of the designer viewport.
    /// </summary>
    [Parameter]
    public string? Height { get; set; }

    /// <summary>
    /// Determines the width of the designer viewport.
    /// </summary>
    [Parameter]
    public string? Width { get; set; }

    /// <summary>
    /// Specifies the language to be used for the designer user interface.
    /// The available values are one of the supported locales.
    /// </summary>
    [Parameter]
    public string? Language { get; init; }

    /// <summary>
    /// Specifies custom fonts to be displayed in the dropdown lists of fonts.
    /// You can also use embedded fonts.
    /// </summary>
    [Parameter]
    public object[]? Fonts { get; init; }

    /// <summary>
    /// Determines additional image MIME types that the user can add to the report via the designer user interface.           These images are files.
    /// </summary>
    [Parameter]
    public string[]? ImageMimeTypes { get; init; }

    /// <summary>
    /// Determines the measurement units used in the designer interface.
    /// </summary>
    [Parameter]
    public Units Units { get; init; }
    
    /// <summary>
    /// Determines if it is not possible to change layout a report item by drag and drop or sizing it by sizable borders.
    /// </summary>
    [Parameter]
    public bool LockLayout { get; init; }

    /// <summary>
    /// Determines the type of default report to be displayed in the report designer by default.
    /// </summary>
    [Parameter]
    public Document? Document { get; init; }
    
    /// <summary>
    /// Determines if the late-saved report is restored to the designer canvas after the page refresh. If true, the report is restored; if false, the report is not restored.
    /// </summary>
    [Parameter]
    public bool StoreUnsavedReport { get; init; }
    
    /// <summary>
    /// Determines if the user preferences are stored between user sessions.
    /// If this property is set to true, {{DesignerName}} stores user preferences in a profile that is specified in the ServerSettings.               
    /// If this property is set to false, user preferences are not stored between user sessions, but notification preferences can still be stored.
    /// </summary>
    [Parameter]
    public bool StoreUserPreferences { get; init; }

    /// <summary>
    /// Determines if the timed events occurring when the control panel has focus are disabled.
    /// </summary>
    [Parameter]
    public bool DisableFocusTimer { get; init; }
    
    /// <summary>
    /// Determines if the usage of the system clipboard in the designer interface is disabled.
    /// </summary>
    [Parameter]
    public bool DisableSystemClipboard { get; init; }
    
    /// <summary>
    /// Configures the main part of the designer interface.
    /// </summary>
    [Parameter]
    public EditorSettings? EditorSettings { get; init; }
    
    /// <summary>
    /// Configures the appbar of the designer interface.
    /// </summary>
    [Parameter]
    public AppBarSettings? AppBarSettings { get; init; }
    
    /// <summary>
    /// Configures display of menu items in the designer user interface.
    /// </summary>
    [Parameter]
    public MenuSettings? MenuSettings { get; init; }
    
    /// <summary>
    /// Configures the status bar of the designer interface.
    /// </summary>
    [Parameter]
    public StatusBarSettings? StatusBarSettings { get; init; }
    
    /// <summary>
    /// Configures the properties panel of the designer interface.
    /// </summary>
    [Parameter]
    public PropertyGridSettings? PropertyGridSettings { get; init; }

    /// <summary>
    /// Configures the reports panel of the designer interface.
    /// </summary>
    [Parameter]
    public DocumentsSettings? DocumentsSettings { get; init; }

    /// <summary>
    /// Configures the data panel of the designer interface.
    /// </summary>
    [Parameter]
    public DataSettings? DataSettings { get; init; }

    /// <summary>
    /// Configures styling settings of the Sylesheet tab and its items.
    /// </summary>
    [Parameter]
    [Obsolete("Use RPX styles settings instead.")]
    public StylesSettings? StylesSettings { get; init; }

    /// <summary>
    /// Configures server settings.
    /// </summary>
    [Parameter]
    public ServerSettings? ServerSettings { get; init; }

    /// <summary>
    /// Configures settings for the designer dialog window title.
    /// </summary>
    [Parameter]
    public TitleSettings? TitleSettings { get; init; }

    /// <summary>
    /// Configures settings for the preview window.
    /// </summary>
    [Parameter]
    public PreviewSettings? PreviewSettings { get; init; }

    /// <summary>
    /// Configures settings for the .rpx reports.
    /// </summary>
    [Parameter]
    public RpxSettings? RpxSettings { get; init; }

    /// <summary>
    /// Configures settings for the .rdlx reports.
    /// </summary>
    [Parameter]
    public RdlxSettings? RdlxSettings { get; init; }

    /// <summary>
    /// Occurs after the designer is initialized.
    /// </summary>
    [Parameter]
    public Action? DesignerInitialized { get; init; }

    /// <summary>
    /// Configures settings for the toolbar on the preview window.
    /// </summary>
    [Parameter]
    public ToolBarSettings? ToolBarSettings { get; init; }

    /// <summary>
    /// Specifies a list of supported date formats.
    /// </summary>
    [Parameter]
    public string[]? DateFormats { get; init; }

    /// <summary>
    /// Configures localization resources for setting the language that a report user interface is displayed in.
    /// </summary>
    [Parameter]
    public LocalizationResources[]? LocalizationResources { get; init; }

    /// <summary>
    /// Specifies the {{DesignerName}} theme settings.
    /// </summary>
    [Parameter]
    public ThemeSettings? Themes { get; init; }

    /// <summary>
    /// Set this component IJSRuntime DI.
    /// </summary>
    [Inject]
    IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// OnAfterRenderAsync
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
      // The module is imported and the designer is built only once, and only after the div exists
      // in the DOM, which is why this runs after rendering.
      if (firstRender)
      {
        // The import path is relative to the page and mirrors the _content path used for the
        // stylesheets.
        var designerModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/" + typeof(GrapeCity.ActiveReports.Blazor.Designer.ReportDesigner).Assembly.GetName().Name + "/designerWrapper.js");
        _designer = new DesignerInterop(designerModule);
        // Languages are registered before initialization so the designer can start in one of them.
        await AddLocalizationResources();
        // The settings snapshot is taken once here; later changes to parameters are not sent to
        // the designer.
        await _designer.InitJsDesigner(_designerId, MakeDesignerSettings());
        // Raised only after initialization has been awaited, so handlers can use App, Documents
        // and Notifications.
        DesignerInitialized?.Invoke();
      }
    }

    /// <summary>
    /// Requires _designer to be set; it is called only from the first-render path after
    /// construction.
    /// </summary>
    private async Task AddLocalizationResources()
    {
      // A null array adds nothing; entries go to the script in array order, with null Language or
      // Resources passed as they are.
      if (LocalizationResources != null)
        foreach (var localizationResource in LocalizationResources)
          await _designer!.AddLanguage(localizationResource.Language, localizationResource.Resources);
    }
    /// <summary>
    /// Maps component parameters onto the settings object sent to the script; nulls are left out
    /// when serialized.
    /// </summary>
    private DesignerSettings MakeDesignerSettings()
    {
      // CS0612 is suppressed so assigning the obsolete DataSettings and StylesSettings members
      // builds without warnings.
      return new DesignerSettings()
      {
        Language = Language,
        Units = this.Units,
        Fonts = Fonts,
        ImageMimeTypes = ImageMimeTypes,
        LockLayout = LockLayout,
        Document = this.Document,
        StoreUnsavedReport = StoreUnsavedReport,
        StoreUserPreferences = StoreUserPreferences,
        DisableFocusTimer = DisableFocusTimer,
        DisableSystemClipboard = DisableSystemClipboard,
        Editor = this.EditorSettings,
        AppBar = this.AppBarSettings,
        Menu = this.MenuSettings,
        StatusBar = this.StatusBarSettings,
        PropertyGrid = this.PropertyGridSettings,
        Documents = this.DocumentsSettings,
#pragma warning disable CS0612
        Data = this.DataSettings,
        Styles = this.StylesSettings,
#pragma warning restore CS0612
        Server = this.MakeServer(),
        Title = this.TitleSettings,
        Preview = this.PreviewSettings,
        Rpx = this.RpxSettings,
        Rdlx = this.RdlxSettings,
        ToolBar = ToolBarSettings,
        Themes = Themes,
        DateFormats = DateFormats,
      };
    }

    /// <summary>
    /// Builds a fresh object instead of passing ServerSettings through, so the resolved Url is used
    /// and only OnBeforeRequest is kept from the caller.
    /// </summary>
    private ServerSettings MakeServer()
    {
      return new ServerSettings()
      {
        Url = MakeServerUrl(),
        OnBeforeRequest = ServerSettings?.OnBeforeRequest
      };
    }

    /// <summary>
    /// Resolves where the designer sends its requests.
    /// </summary>
    private string MakeServerUrl()
    {
      // Null or empty falls back to the relative "api", resolved by the browser against the page
      // address.
      if (string.IsNullOrEmpty(ServerSettings?.Url))
        return "api";
      // Only absolute URLs get "api" joined to them; a relative Url is returned exactly as given.
      if (Uri.TryCreate(ServerSettings!.Url, UriKind.Absolute, out var uri))
      {
        var basePath = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
        if (basePath.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
          return basePath;
        var result = new Uri(new Uri(basePath + "/"), "api");
        return result.AbsoluteUri;
      }
      else
        return ServerSettings.Url;
    }

    /// <summary>
    /// Provides methods and properties that allow control over the {{DesignerName}} application.
    /// </summary>
    public App App => _designer!.App;

    /// <summary>
    /// Provides access to the interface of reports open in the {{DesignerName}} designer.
    /// </summary>
    public Documents Documents => _designer!.Documents;

    /// <summary>
    /// Provides access to the interface of notifications related to the {{DesignerName}} component.
    /// </summary>
    public Notifications Notifications => _designer!.Notifications;

    /// <summary>
    /// dispose
    /// </summary>
    async ValueTask IAsyncDisposable.DisposeAsync()
    {
      // _designer is still null if the component is disposed before its first render finished, so
      // there is nothing to release.
      if (_designer != null)
        await _designer!.DisposeAsync();
    }
  }

  /// <summary>
  /// Specifies designer modes.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum Mode
  {
    /// <summary>
    /// Determines that the basic mode of the designer is activated.
    /// </summary>
    Basic,
    /// <summary>
    /// Determines that the advanced mode of the designer is activated.
    /// </summary>
    Advanced,
  }

  /// <summary>
  /// Specifies the measurement units used in the designer interface.
  /// </summary>
  [JsonConverter(typeof(EnumStringConverter<Units>))]
  public enum Units
  {
    /// <summary>
    /// Inch
    /// </summary>
    In,
    /// <summary>
    /// Centimeter
    /// </summary>
    Cm,
  }

  /// <summary>
  /// Determines the expression syntax.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum ExpressionSyntax
  {
    /// <summary>
    /// Determines the compound expression syntax that supports automatic formatting.
    /// </summary>
    i11n,
    /// <summary>
    /// Determines the regular RDL format expression syntax.
    /// </summary>
    rdl
  }

  /// <summary>
  /// Determines the order for items in the PropertyGrid.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum Sort
  {
    /// <summary>
    /// Determines the Property Grid items to be sorted by category.
    /// </summary>
    categorized,
    /// <summary>
    /// Determines the Property Grid items to be sorted in alphabetical order.
    /// </summary>
    alphabetical
  }

  /// <summary>
  /// Specifies the {{DesignerName}} platform. 
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum PlatformType
  {
    /// <summary>
    /// Specifies the {{DesignerName}} platform for working with .rpx reports.
    /// </summary>
    rpx,
    /// <summary>
    /// Specifies the {{DesignerName}} platform for working with .rdlx reports.
    /// </summary>
    rdlx,
  }

  /// <summary>
  /// Describes the severity level of the noritification.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum Level
  {
    /// <summary>
    /// Determines that the notification contains the information data.
    /// </summary>
    info,
    /// <summary>
    /// Determines that the notification contains the warning data.
    /// </summary>
    warning,
    /// <summary>
    /// Determines that the notification contains the error data.
    /// </summary>
    error
  }
}
