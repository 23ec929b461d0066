using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Provides extended renderer for data visualizers.
    /// </summary>
    public static class DataVisualizerRenderer
    {
        /// <summary>
        /// Renders the specified data visualizer info.
        /// </summary>
        /// <param name="dataVisualizerInfo">The data visualizer info.</param>
        /// <param name="canvas">The canvas.</param>
        /// <param name="area">The area.</param>
        /// <param name="resourceLocator">Type of the resource.</param>
        /// <param name="repeatOption">The background repeat option.</param>
        public static void Render(
            this DataVisualizerInfo dataVisualizerInfo,
            IDrawingCanvas canvas,
            RectangleF area,
            ResourceLocator resourceLocator,
            BackgroundRepeatOption? repeatOption = null)
        {
            Render(dataVisualizerInfo, canvas, area, resourceLocator, null, repeatOption);
        }

        /// <summary>
        /// The public overload passes a null service provider; only the IconSet case receives the
        /// provider, along with the repeat option and resource locator.
        /// </summary>
        internal static void Render(
            this DataVisualizerInfo dataVisualizerInfo,
            IDrawingCanvas canvas,
            RectangleF area,
            ResourceLocator resourceLocator,
            IServiceProvider serviceProvider,
            BackgroundRepeatOption? repeatOption = null)
        {
            // Each case hands the raw argument array to its painter, so the layout of
            // DataVisualizerArgs must match what that painter expects for the type.
            switch (dataVisualizerInfo.DataVisualizerType)
            {
                case DataVisualizerType.DataBar:
                    ProgressBarPainter.DrawProgressBar(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;

                case DataVisualizerType.RangeBar:
                case DataVisualizerType.RangeBarProgress:
                    // RangeBar and RangeBarProgress share one renderer, and the boolean picks the
                    // progress variant.
                    IndicatorRenderer.DrawIndicator(
                        area,
                        canvas,
                        dataVisualizerInfo.DataVisualizerType == DataVisualizerType.RangeBarProgress,
                        dataVisualizerInfo.DataVisualizerArgs);
                    break;

                case DataVisualizerType.IconSet:
                    StandardImageRenderer.DrawTiledImage(area, canvas, dataVisualizerInfo.DataVisualizerArgs, repeatOption, resourceLocator, serviceProvider);
                    break;

                case DataVisualizerType.Hatch:
                    HatchFillPainter.FillHatch(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;

                case DataVisualizerType.Gradient:
                    GradientFillPainter.FillGradient(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;

                default:
                    // An unhandled visualizer type throws rather than drawing nothing, so each new
                    // type needs a case here.
                    throw new NotImplementedException(dataVisualizerInfo.DataVisualizerType.ToString());
            }
        }

        /// <summary>
        /// Indicates whether the specified image is a data visualizer.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>True if the specified image is a data visualizer; false otherwise.</returns>
        public static bool IsDataVisualizer(this IImage image) =>
            image != null && image.Value is DataVisualizerInfo && image.Source == ImageSource.Database;

        /// <summary>
        /// Indicates whether the specified style has a data visualizer as background image.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>True if the style has a data visualizer as background image; false otherwise.</returns>
        public static bool IsDataVisualizer(this IStyle style) =>
            style != null && style.BackgroundImageValue is DataVisualizerInfo && style.BackgroundImageSource == ImageSource.Database;

        /// <summary>
        /// Indicates whether the specified area has a background image which is a data visualizer.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <returns>True if the area has a data visualizer as background image; false otherwise.</returns>
        public static bool IsDataVisualizer(this GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area) =>
            area?.GetStyle()?.IsDataVisualizer() ?? false;
    }
}
