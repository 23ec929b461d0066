using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText
{
	/// <summary>
	/// HtmlTextBox reads actions to pass them here in the <see cref="Actions"/>.
	/// IDocumentRendering can implement this method to consume that map.
	/// </summary>
	public interface IHasActionsMap
	{
		/// <summary>
		/// Map of the actions that can be performed in the Html text item.
		/// </summary>
		Dictionary<string, IAction> Actions { get; }
	}
}
