/*
 * Creates a drawing canvas, renders a page into a given canvas for a target device kind, and
 * exposes interactivity.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IPageRenderer
    {
        IDrawingCanvas CreateCanvas();

        IInteractivityProvider Interactivity { get; }

        void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind);
    }
}
