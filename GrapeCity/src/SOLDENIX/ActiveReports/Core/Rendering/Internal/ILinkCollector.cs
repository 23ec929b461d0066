/*
 * Gathers the interactive regions of rendered pages, namely toggles, sort triggers and actions,
 * each placed by page index and bounds. Actions also carry a Matrix3x2 transform, and FinishLinks
 * ends the collection.
 */
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ILinkCollector
	{
		void FinishLinks();

		void AddToggle(string id, int pageIndex, RectangleF bounds);

		void AddSorting(string id, int pageIndex, RectangleF bounds);

		void AddAction(ActionBase action, RectangleF bounds, int pageIndex, Matrix3x2 transform);
	}
}
