using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Thin wrapper over one JS object. Each method calls a script function by name, so a renamed
  /// string here must also be renamed in the page's script.
  /// </summary>
  public class Notifications
  {
    private readonly IJSObjectReference _jsInstance;

    /// <summary>
    /// Only this assembly can create it. The reference is stored as given, with no null check, so a
    /// null fails at the first call.
    /// </summary>
    internal Notifications(IJSObjectReference jsInstance)
    {
      _jsInstance = jsInstance!;
    }

    /// <summary>
    /// Dynamically send a Notification to the designer.
    /// </summary>
    /// <param name="level">Notification Level (info, warning, error).</param>
    /// <param name="caption">Notification caption.</param>
    /// <param name="content">Notification content.</param>
    public async Task Send(Level level, string caption, string content)
    {
      // JS interop serializes the level and passes it on. The other methods send no level; the
      // function name they call picks it.
      await _jsInstance.InvokeVoidAsync("send", level, caption, content);
    }

    /// <summary>
    /// Sends an "info" message.
    /// </summary>
    /// <param name="caption">Message caption.</param>
    /// <param name="text">Message text.</param>
    public async Task Info(string caption, string text)
    {
      await _jsInstance.InvokeVoidAsync("notificationsInfo", caption, text);
    }

    /// <summary>
    /// Sends an "error" message.
    /// </summary>
    /// <param name="caption">Error message caption.</param>
    /// <param name="errorText">Error message text.</param>
    public async Task Error(string caption, string errorText)
    {
      await _jsInstance.InvokeVoidAsync("error", caption, errorText);
    }

    /// <summary>
    /// Sends an "warning" message.
    /// </summary>
    /// <param name="caption">Warning message caption.</param>
    /// <param name="warningText">Warning message text.</param>
    public async Task Warning(string caption, string warningText)
    {
      await _jsInstance.InvokeVoidAsync("warning", caption, warningText);
    }

    /// <summary>
    /// Dismisses all notifications.
    /// </summary>
    public async Task DismissAll()
    {
      // The task completes when the script function returns. A missing function or a disposed
      // reference makes it fault.
      await _jsInstance.InvokeVoidAsync("dismissAll");
    }
  }
}
