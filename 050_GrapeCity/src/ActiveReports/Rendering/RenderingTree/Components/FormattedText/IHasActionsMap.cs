/*
 * Exposes a mutable dictionary of actions keyed by string.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText
{
	public interface IHasActionsMap
	{
		Dictionary<string, IAction> Actions { get; }
	}
}
