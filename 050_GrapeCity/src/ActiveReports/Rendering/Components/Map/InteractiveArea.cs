/*
 * Holds an identifier, an action and the PathEx outline of the area; the constructor stores all
 * three as given, and private setters keep them fixed afterwards.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Not for public use. Public due to limitations of interface definition.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class InteractiveArea
    {
        public InteractiveArea(string id, IAction action, PathEx region)
        {
            Id = id;
            Action = action;
            Path = region;
        }

        public string Id { get; private set; }

        public IAction Action { get; private set; }

        public PathEx Path { get; private set; }
    }
}
