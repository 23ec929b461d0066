/*
 * Receives interactive regions produced while rendering: toggle and sort areas keyed by bookmark
 * link and page number, actions with bounds and a transform, and prebuilt interactive areas.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IInteractiveAreaSink
	{
		void AddToggle(string bookmarkLink, int pageNumber, System.Drawing.RectangleF area);

		void AddSorting(string bookmarkLink, int pageNumber, System.Drawing.RectangleF area);

		/// <summary>
		/// Unlike the other members, AddAction returns a bool to its caller.
		/// </summary>
		bool AddAction(ActionBase action, System.Drawing.RectangleF bounds, int pageNumber, Matrix3x2 transform);

		void RenderInteractiveArea(InteractiveArea area, Matrix3x2 transform);
	}
}
