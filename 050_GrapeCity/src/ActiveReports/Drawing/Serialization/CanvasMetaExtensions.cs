/*
 * Extends any IDrawingCanvas so that it can replay a recorded filtered meta stream, passing every
 * argument straight on to FilteredMetaCanvas.Draw.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public static class CanvasMetaExtensions
    {
        public static void DrawMetaStream(this IDrawingCanvas canvas, Stream stream, ReportMetaCanvas.DelayedContent delayedContent, IImageStore images, TargetDeviceKind deviceKind)
        {
            FilteredMetaCanvas.Draw(canvas, stream, delayedContent, images, deviceKind);
        }
    }
}
