/*
 * Contracts for streaming export: a generator creates a page from each PageInfo, and each page
 * offers a canvas, an interactivity sink and Flush.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Rendering.Export.Streaming
{
	public interface IInteractivity
	{
		bool AddAction(ActionBase action, RectangleF bounds);

		/// <summary>
		/// Keys an area by an action key string rather than by an ActionBase.
		/// </summary>
		void AddInteractivity(string actionKey, RectangleF area);
	}

	public interface IPage
	{
		IDrawingCanvas Canvas { get; }

		void Flush();

		IInteractivity Interactivity { get; }
	}

	/// <summary>
	/// Init gets the bookmark service before pages are created.
	/// </summary>
	public interface IStreamingGenerator
	{
		IPage CreatePage(PageInfo pageInfo);

		void Init(IBookmarkService bookmarkService);
	}
}
