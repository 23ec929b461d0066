using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the area corresponding to an interactive action.
    /// </summary>
    public sealed class InteractiveArea
    {
        /// <summary>
        /// The key corresponding to the interactive action.
        /// </summary>
        public readonly ActionKey ActionKey;
        /// <summary>
        /// The type of the corresponding event.
        /// </summary>
        public readonly InteractiveEventTypes EventType;
        /// <summary>
        /// The unique identifier for the interactive element.
        /// </summary>
        public readonly string Id;
        /// <summary>
        /// The shape that represents a path of the interactive area.
        /// </summary>
        public readonly RegionEx Region;
        /// <summary>
        /// Interactive action.
        /// </summary>
        public readonly IAction Action;
        /// <summary>
        /// Holds "Expanded"/"Collapsed" for toggles or the sort state name for sorting; null for
        /// action areas.
        /// </summary>
        public readonly string ControllerState;
        /// <summary>
        /// Interactive tooltip.
        /// </summary>
        public readonly Tooltip Tooltip;

        /// <summary>
        /// The page number where the interactive element is displayed.
        /// </summary>
        public int PageNumber { get; internal set; }

        /// <summary>
        /// Create a new instance of toggle state.
        /// </summary>
        public static InteractiveArea CreateToggle(bool expanded, RegionEx region, ActionKey actionKey)
        {
            return new InteractiveArea(InteractiveEventTypes.Toggle, expanded ? "Expanded" : "Collapsed", region,
                actionKey);
        }

        /// <summary>
        /// Create a new instance of sort state.
        /// </summary>
        public static InteractiveArea CreateSorting(SortState sortState, RegionEx region, ActionKey actionKey)
        {
            return new InteractiveArea(InteractiveEventTypes.Sorting, sortState.ToString(), region, actionKey);
        }

        /// <summary>
        /// Every area built here has the id ".action".
        /// </summary>
        internal static InteractiveArea CreateAction(RegionEx region, IAction action, Tooltip tooltip = null)
        {
            return new InteractiveArea(".action", region, action, tooltip);
        }

        private InteractiveArea(InteractiveEventTypes eventType, string controllerState, RegionEx region, ActionKey actionKey)
        {
            this.EventType = eventType;
            // Only Sorting and Toggle reach here, so any other type would be labelled ".toggle".
            this.Id = eventType == InteractiveEventTypes.Sorting ? ".sorting" : ".toggle";
            this.ControllerState = controllerState;
            this.Region = region;
            this.ActionKey = actionKey;
        }
        
        /// <summary>
        /// Initializes an instance of interactive area for specified action.
        /// </summary>
        public InteractiveArea(string id, RegionEx shape, IAction action, Tooltip tooltip = null)
        {
            this.EventType = InteractiveEventTypes.Action;
            this.Id = id;
            this.Action = action;
            this.Region = shape;
            this.Tooltip = tooltip;
        }
    }

    /// <summary>
    /// The interactive tooltip.
    /// </summary>
    public class Tooltip
    {
        /// <summary>
        /// The unique identifier for the interactive element.
        /// </summary>
        public readonly string Id;
        /// <summary>
        /// Tooltip's content.
        /// </summary>
        public readonly string Label;
        /// <summary>
        /// Stored alongside the label with no further handling here.
        /// </summary>
        public readonly string Value;

        /// <summary>
        /// Initializes an instance of a tooltip
        /// </summary>
        public Tooltip(string id, string label, string value)
        {
            Id = id;
            Label = label;
            Value = value;
        }
    }
}
