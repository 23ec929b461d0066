/*
 * Extension methods that let any IDrawingCanvas replay a recorded meta stream by forwarding to
 * FilteredMetaCanvas.Draw. Only the overload that takes a metrics provider can draw rotated
 * delayed text with its rotation.
 */
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public static class CanvasMetaExtensions
    {
        public static void DrawMetaStream(this IDrawingCanvas canvas, Stream stream, IDelayedStateProvider delayedContent, IImageStore images, TargetDeviceKind deviceKind, ITextMetricsProvider metricsProvider)
        {
            FilteredMetaCanvas.Draw(canvas, stream, delayedContent, images, deviceKind, metricsProvider);
        }
        /// <summary>
        /// This overload passes no metrics provider, so delayed text is drawn in its recorded
        /// rectangle without any rotation.
        /// </summary>
        [System.Obsolete("Use version with metrics provider")]
        public static void DrawMetaStream(this IDrawingCanvas canvas, Stream stream, IDelayedStateProvider delayedContent, IImageStore images, TargetDeviceKind deviceKind)
        {
            FilteredMetaCanvas.Draw(canvas, stream, delayedContent, images, deviceKind);
        }
    }
}
