using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer;

/// <summary>
/// Forwards each call to a "panelsMenu" script function on the shared JS reference.
/// </summary>
public class Menu
{
  private readonly IJSObjectReference _jsInstance;
  internal Menu(IJSObjectReference jsInstance)
  {
    _jsInstance = jsInstance!;
  }

  /// <summary>
  /// Opens a menu item.
  /// </summary>
  /// <param name="id">Id of the element to open.</param>
  public async Task Open(string id)
  {
    // The id is passed on unchecked, so the script decides what a null or unknown id does.
    await _jsInstance.InvokeVoidAsync("panelsMenuOpen", id);
  }

  /// <summary>
  /// Closes a menu item.
  /// </summary>
  public async Task Close()
  {
    await _jsInstance.InvokeVoidAsync("panelsMenuClose");
  }

  /// <summary>
  /// Pin/Unpin a menu item.
  /// </summary>
  public async Task Pin()
  {
    // Takes no id, so the script decides which item is pinned or unpinned.
    await _jsInstance.InvokeVoidAsync("panelsMenuPin");
  }
}
