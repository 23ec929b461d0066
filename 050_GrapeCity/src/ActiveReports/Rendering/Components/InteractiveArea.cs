using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Shapes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  /// <summary>
  /// Interactive region of a rendered page.
  /// </summary>
  public sealed class InteractiveArea
  {
    /// <summary>
    /// Key of the item.
    /// </summary>
    public readonly ActionKey ActionKey;
    /// <summary>
    /// Area event type
    /// </summary>
    public readonly InteractiveEventTypes EventType;
    /// <summary>
    /// Identifier of the area.
    /// </summary>
    public readonly string Id;
    /// <summary>
    /// Page area region of the area.
    /// </summary>
    public readonly RegionEx Region;
    /// <summary>
    /// Action for the area
    /// </summary>
    public readonly IAction Action;
    /// <summary>
    /// State of the item
    /// </summary>
    public readonly string ControllerState;
    /// <summary>
    /// Page number
    /// </summary>
    public int PageNumber { get; set; }

    /// <summary>
    /// Tooltip of the area.
    /// </summary>
    public readonly Tooltip Tooltip;

    /// <summary>
    /// Generates toggle area
    /// </summary>
    public static InteractiveArea CreateToggle(bool expanded, RegionEx region, ActionKey actionKey)
    {
      // The state name is Expanded or Collapsed, taken from the expanded flag.
      return new InteractiveArea(InteractiveEventTypes.Toggle, expanded ? "Expanded" : "Collapsed",
        region, actionKey);
    }

    /// <summary>
    /// Generates sort area
    /// </summary>
    public static InteractiveArea CreateSorting(SortState sortState, RegionEx region, ActionKey actionKey)
    {
      // For sort areas the state name is the SortState value as text.
      return new InteractiveArea(InteractiveEventTypes.Sorting, sortState.ToString(), region, actionKey);
    }

    /// <summary>
    /// Action areas always get the fixed id .action; public callers may pass their own id instead.
    /// </summary>
    internal static InteractiveArea CreateAction(RegionEx shape, IAction action, Tooltip tooltip = null)
    {
      return new InteractiveArea(".action", shape, action, tooltip);
    }

    private InteractiveArea(InteractiveEventTypes eventType,
      string stateName,
      RegionEx shape, ActionKey actionKey)
    {
      EventType = eventType;
      // Only Toggle and Sorting reach this constructor, so any non-sorting type gets the .toggle
      // id.
      Id = eventType == InteractiveEventTypes.Sorting
        ? ".sorting"
        : ".toggle";
      ControllerState = stateName;
      Region = shape;
      ActionKey = actionKey;
    }

    /// <summary>
    /// Constructor of action area
    /// </summary>
    public InteractiveArea(string id, RegionEx shape, IAction action, Tooltip tooltip = null)
    {
      // Action areas leave ActionKey and ControllerState at default, and only they carry a
      // Tooltip.
      EventType = InteractiveEventTypes.Action;
      Id = id;
      Action = action;
      Region = shape;
      Tooltip = tooltip;
    }
  }

  /// <summary>
  /// A tooltip strings.
  /// </summary>
  public class Tooltip
  {
    /// <summary>
    /// Tooltip identifier.
    /// </summary>
    public readonly string Id;
    /// <summary>
    /// Tooltip label.
    /// </summary>
    public readonly string Label;
    /// <summary>
    /// Tooltip body text.
    /// </summary>
    public readonly string Value;

    /// <summary>
    /// Constructor
    /// </summary>
    public Tooltip(string id, string label, string value)
    {
      Id = id;
      Label = label;
      Value = value;
    }
  }
}
