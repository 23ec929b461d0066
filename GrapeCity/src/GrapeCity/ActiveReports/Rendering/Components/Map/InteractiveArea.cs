/*
 * Holds an identifier, an action and the path outlining a map region; all three are set once by
 * the constructor and cannot be changed afterwards.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class InteractiveArea
	{
		public string Id { get; private set; }

		public IAction Action { get; private set; }

		public PathEx Path { get; private set; }

		public InteractiveArea(string id, IAction action, PathEx region)
		{
			Id = id;
			Action = action;
			Path = region;
		}
	}
}
