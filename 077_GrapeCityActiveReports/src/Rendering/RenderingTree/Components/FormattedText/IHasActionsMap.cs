using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText
{
	/// <summary>
	/// Actions are kept in a string-keyed map, so one key holds at most one action.
	/// </summary>
	public interface IHasActionsMap
	{
		Dictionary<string, IAction> Actions { get; }
	}
}
