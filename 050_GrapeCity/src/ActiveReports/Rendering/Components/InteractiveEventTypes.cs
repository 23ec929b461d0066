using GrapeCity.ActiveReports.Rendering;
using System;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Defines the available types of events that is possible to handle interactively.
    /// </summary>
    public enum InteractiveEventTypes
    {
        /// <summary>
        /// Represents the sorting interactive event type.
        /// </summary>
        Sorting = 0,
        /// <summary>
        /// Represents the toggle interactive event type.
        /// </summary>
        Toggle,
        /// <summary>
        /// Represents the action interactive event type.
        /// </summary>
        Action,
        /// <summary>
        /// Represents the none interactive event type.
        /// </summary>
        None
    }
}
