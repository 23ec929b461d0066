/*
 * A page that makes a drawing canvas, renders onto a canvas for a given device kind, and exposes
 * interactivity.
 */
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IDrawingPage
	{
		IDrawingCanvas CreateCanvas();
		IPageInteractivity Interactivity { get; }
		void Render(IDrawingCanvas canvas, PageReportModel.TargetDeviceKind deviceKind);
	}
}
