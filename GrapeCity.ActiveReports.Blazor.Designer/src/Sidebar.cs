using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer;

/// <summary>
/// Forwards each call to a "panelsSidebar" script function on the shared JS reference.
/// </summary>
public class Sidebar
{
  private readonly IJSObjectReference _jsInstance;
  internal Sidebar(IJSObjectReference jsInstance)
  {
    _jsInstance = jsInstance!;
  }

  /// <summary>
  /// Opens a sidebar.
  /// </summary>
  /// <param name="id">Id of the sidebar to open.</param>
  public async Task Open(string id)
  {
    // The id is passed on unchecked to the script.
    await _jsInstance.InvokeVoidAsync("panelsSidebarOpen", id);
  }

  /// <summary>
  /// Closes a sidebar.
  /// </summary>
  public async Task Close()
  {
    // Takes no id, so the script decides which sidebar closes.
    await _jsInstance.InvokeVoidAsync("panelsSidebarClose");
  }
}
