/*
 * Map sub-item that can dock: adds an action, hidden flag, docking outside the viewport, position
 * and tooltip.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapDockableSubItem : IMapSubItem
	{
		IAction Action { get; }
		bool Hidden { get; }
		bool DockOutsideViewport { get; }
		MapPosition Position { get; }
		string ToolTip { get; }
	}
}
