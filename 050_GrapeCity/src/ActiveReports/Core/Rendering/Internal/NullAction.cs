/*
 * A single shared IAction that stands for no action: empty links, no drillthrough, ActionType.None
 * and IsEmpty true.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class NullAction : ActionBase, IAction
  {
    /// <summary>
    /// Holds no state, so one instance serves every caller.
    /// </summary>
    public static readonly IAction Instance = new NullAction();
    public string BookmarkLink { get { return string.Empty; } }
    public string HyperLink { get { return string.Empty; } }
    public IDrillthrough Drillthrough { get { return null; } }
    public ActionType ActionType { get { return ActionType.None; } }
    internal override bool IsEmpty { get { return true; } }
  }
}
