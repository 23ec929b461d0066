/*
 * Draws data visualizers and detects where they are used. Render dispatches on
 * DataVisualizerInfo.DataVisualizerType to a dedicated renderer, passing the target area, canvas
 * and argument array. Only the icon-set path also uses the repeat option, resource locator and
 * service provider. The IsDataVisualizer overloads let callers check an image, a style or a layout
 * area's style before rendering, and each returns false for null.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Data Visualizers Render Extension,Do not add render logic to this method
    /// </summary>
    public static class DataVisualizerRenderer
    {
        /// <summary>
        /// Render 
        /// </summary>
        public static void Render(this DataVisualizerInfo dataVisualizerInfo,
            IDrawingCanvas canvas, RectangleF area, ResourceLocator resourceLocator, BackgroundRepeatOption? repeatOption = null)
        {
            // The public entry point supplies no service provider, so only internal callers can
            // hand one to the icon-set painter.
            Render(dataVisualizerInfo, canvas, area, resourceLocator, null, repeatOption);
        }

        internal static void Render(this DataVisualizerInfo dataVisualizerInfo,
            IDrawingCanvas canvas, RectangleF area, ResourceLocator resourceLocator, IServiceProvider provider, BackgroundRepeatOption? repeatOption = null)
        {
            switch (dataVisualizerInfo.DataVisualizerType)
            {
                case DataVisualizerType.DataBar:
                    DataBarRenderer.DrawDataBar(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;
                case DataVisualizerType.RangeBar:
                case DataVisualizerType.RangeBarProgress:
                    // RangeBar and RangeBarProgress share the indicator renderer; the boolean
                    // tells it which of the two it is drawing.
                    IndicatorRenderer.DrawIndicator(area, canvas, dataVisualizerInfo.DataVisualizerType == DataVisualizerType.RangeBarProgress, dataVisualizerInfo.DataVisualizerArgs);
                    break;
                case DataVisualizerType.IconSet:
                    IndicatorPainter.DrawTiledImage(area, canvas, dataVisualizerInfo.DataVisualizerArgs, repeatOption, resourceLocator, provider);
                    break;
                case DataVisualizerType.Hatch:
                    HatchBrushRenderer.DrawHatch(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;
                case DataVisualizerType.Gradient:
                    GradientBrushRenderer.DrawGradient(area, canvas, dataVisualizerInfo.DataVisualizerArgs);
                    break;
                default:
                    // Any other type throws NotImplementedException carrying the type name, so a
                    // DataVisualizerType needs a case here before it can be rendered.
                    throw new NotImplementedException(dataVisualizerInfo.DataVisualizerType.ToString());
            }
        }

        /// <summary>
        /// Is IImage contains DataVisualizerInfo
        /// </summary>
        public static bool IsDataVisualizer(this IImage image)
        {
            // A DataVisualizerInfo value counts only when the image source is Database; the same
            // value from any other source gives false.
            if (image is { } && image.Value is DataVisualizerInfo)
                return image.Source == ImageSource.Database;
            return false;
        }

        /// <summary>
        /// Is Style contains DataVisualizerInfo
        /// </summary>
        public static bool IsDataVisualizer(this IStyle style)
        {
            if (style is { } && style.BackgroundImageValue is DataVisualizerInfo)
                return style.BackgroundImageSource == ImageSource.Database;
            return false;
        }

        /// <summary>
        /// Is Layout contains DataVisualizerInfo
        /// </summary>
        public static bool IsDataVisualizer(this GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            // Reads the area's style and applies the same test as the style overload.
            var style = area != null ? area.GetStyle() : null;
            if (style is { } && style.BackgroundImageValue is DataVisualizerInfo)
                return style.BackgroundImageSource == ImageSource.Database;
            return false;
        }
    }
}
