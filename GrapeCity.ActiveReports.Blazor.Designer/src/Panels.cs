/*
 * Exposes a menu wrapper and a sidebar wrapper, both built once in the constructor over the same
 * JavaScript object reference.
 */
using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  public class Panels
  {
    private readonly Menu _menu;
    private readonly Sidebar _sidebar;

    internal Panels(IJSObjectReference jsInstance)
    {
      _menu = new(jsInstance);
      _sidebar = new(jsInstance);
    }

    public Menu Menu { get { return _menu; } }

    public Sidebar Sidebar { get { return _sidebar; } }
  }
}
