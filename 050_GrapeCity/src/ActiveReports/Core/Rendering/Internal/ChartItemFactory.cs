using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
	using Position = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Position;
	using TitlePosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.TitlePosition;
	using LegendPosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.LegendPosition;
    /// <summary>
    /// Rendering utility class.
    /// </summary>
    internal static class ChartItemFactory
    {
        #region Support method
        /// <summary>
        /// String type to the gradient type enumeration value conversion.
        /// Corresponding to if there is no, GradientType.None will return.
        /// </summary>
        /// <param name="style">Style information</param>
        /// <returns>The gradient type enumeration value</returns>
        public static GradientType GetGradientType(IStyle style)
        {
            // No gradient color has been specified, it returns the gradient type: invalid
            if (style.BackgroundGradientEndColor.Length <= 0)
                return GradientType.None;

            // Enum.Parse throws ArgumentException for a null-free but unknown or empty name; that
            // case falls through to None, so an unrecognised gradient type renders as a plain
            // colour.
            try
            {
                // Parsing ignores case, so "horizontal" and "Horizontal" give the same value.
                return (GradientType)(Enum.Parse(typeof(GradientType), style.BackgroundGradientType, true));
            }
            catch (ArgumentException)
            {
            }
            return GradientType.None;
        }

        #endregion

        #region Support method (backdrop, border)
        public static ChartBackdrop CreateBackdrop(IServiceProvider site, IStyle style, Drawing.IDrawingCanvas canvas)
        {
            ChartBackdrop result = null;
            // A picture takes precedence over gradient and plain colour; without a site only the
            // colour paths below are tried.
            if (site != null)
            {
                IImageLocatorService imgLocSvc = site.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
                // With a site present, a missing image locator or a null canvas yields no backdrop
                // at all rather than a colour fallback; the canvas is only checked on this path.
                if (imgLocSvc == null || canvas == null)
                    return null;
                ImageInfo info = imgLocSvc.GetImageData(style, false);
                if (info != null && info.Stream != null)
                    result = new ChartBackdrop(info, PicturePutStyle.Stretched);
            }
            // Reached when there is no site or no image stream, so every call that gets past the
            // service check returns a backdrop unless the gradient branch declines.
            if (result == null)
            {
                Color backColor = ToColor(style.BackgroundColor, GraphicalUtils.DefaultBackgroundColor);
                // Transparent is replaced so that a plain or gradient backdrop always has a
                // visible start colour; because of this the start-colour test below is always
                // true.
                if(backColor == Color.Transparent)
                    backColor = GraphicalUtils.DefaultBackgroundColor;
                GradientType type = GetGradientType(style);
                if (type != GradientType.None)
                {
                    Color gradientEndColor = ToColor(style.BackgroundGradientEndColor, Color.Transparent);
                    // If both ends were transparent no backdrop would be built and null is
                    // returned; with backColor forced opaque this branch always creates one.
                    if (backColor != Color.Transparent || gradientEndColor != Color.Transparent)
                        result = new ChartBackdrop(type, backColor, gradientEndColor);
                }
                else
                    result = new ChartBackdrop(backColor);

            }
            return result;
        }

        /// <summary>
        /// Get line style of style object
        /// </summary>
        /// <param name="style">Style object of rendering items</param>
        /// <returns>Line style</returns>
        public static LineStyle GetBorderStyle(IStyle style)
        {
            // An empty DefaultBorderStyle maps to LineStyle.None; any other text must name a
            // BorderDrawingStyle member (case ignored), otherwise Enum.Parse throws, unlike
            // GetGradientType which swallows a bad name.
            return MapBorderStyle((style.DefaultBorderStyle.Equals(string.Empty))
                                      ? BorderDrawingStyle.None
                                      : (BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle),
                                                                       style.DefaultBorderStyle, true));
        }

        /// <summary>
        /// Create a Graphics Line based on rendering items
        /// Also pass the specific color value to the method
        /// </summary>
        /// <param name="style">Style object</param>
        /// <param name="lineColor">Line color</param>
        /// <returns>Pen2 object</returns>
        public static Pen2 CreateGraphicsLineWithColorOverride(IStyle style, Color lineColor)
        {
            // Width is converted to twips, so a 1pt border gives 20.
            float lineWidth = style.DefaultBorderWidth.ToTwips();
            LineStyle borderStyle = GetBorderStyle(style);

            Pen2 gl = new Pen2(lineColor, lineWidth, borderStyle);
            return gl;
        }

        /// <summary>
        /// Based on the rendering of the item, create a Graphics Line objects
        /// </summary>
        /// <param name="style">Style object</param>
        /// <returns>Pen2 object</returns>
        public static Pen2 CreateGraphicsLine(IStyle style)
        {
            // An unparseable or empty border colour gives Color.Empty, which is normalised to
            // Transparent so IsDefaultLineColor treats both alike.
            Color lineColor = ColorExtension.ToColor(style.DefaultBorderColor);
            if (lineColor.IsEmpty)
            {
                lineColor = Color.Transparent;
            }
            return CreateGraphicsLineWithColorOverride(style, lineColor);
        }

        public static WallBorder CreateBorderItem(IStyle style)
        {
            // The second argument is passed as zero for every wall border built here.
            return new WallBorder(CreateGraphicsLine(style), 0);
        }

        /// <summary>
        /// Determine if the specified color is the default colors
        /// </summary>
        /// <param name="color">The specified color</param>
        /// <returns>true - the default color, otherwise false</returns>
        public static bool IsDefaultLineColor(Color color)
        {
            // Empty and Transparent both count as unset, matching the normalisation in
            // CreateGraphicsLine.
            return color.IsEmpty || color == Color.Transparent;
        }
        #endregion

        #region Support method (mapping)
        /// <summary>
        /// Tickmark enum type conversion will be converted to chart elements
        /// </summary>
        /// <param name="tickMark">Tickmark enumerated values</param>
        /// <returns>Tickstyle enumeration values</returns>
        public static TickStyle MapTickmark(TickMark tickMark)
        { 
            switch (tickMark)
            {
                case TickMark.None:
                    return TickStyle.None;
                case TickMark.Inside:
                    return TickStyle.Inside;
                case TickMark.Outside:
                    return TickStyle.Outside;
                case TickMark.Cross:
                    return TickStyle.Cross;
            }

            // Values outside the four handled cases draw no ticks.
            return TickStyle.None;
        }

        /// <summary>
        /// MarkerType conversion will be converted to the type of chart elements
        /// </summary>
        /// <param name="markerType">MarkerType type value</param>
        /// <returns>MarkerType type value</returns>
        public static Marker2.MarkerType MapMarkerType(MarkerType markerType)
        {
            switch (markerType)
            { 
                case MarkerType.Circle:
                    return Marker2.MarkerType.Circle;
                case MarkerType.Cross:
                    return Marker2.MarkerType.Cross;
                case MarkerType.Diamond:
                    return Marker2.MarkerType.Diamond;
                case MarkerType.None:
                    return Marker2.MarkerType.None;
                case MarkerType.Square:
                // Auto has no chart-side equivalent and is drawn as a square.
                case MarkerType.Auto:
                    return Marker2.MarkerType.Square;
                case MarkerType.Triangle:
                    return Marker2.MarkerType.Triangle;
            }
            // Any unlisted marker type is drawn with no marker.
            return Marker2.MarkerType.None;
        }


        /// <summary>
        /// Hash of the location of the corresponding data
        /// </summary>
        private static readonly Hashtable _mapPosition;

        private static readonly Hashtable _mapLineStyle;

        private static readonly Hashtable _mapLegendPosition;

        /// <summary>
        /// Position converted to values corresponding to the digital Hash table
        /// </summary>
        static ChartItemFactory()
        {
            // Tables are filled once in the static constructor and only read afterwards; Hashtable
            // allows concurrent readers when there is no writer.
            _mapPosition = new Hashtable(10);
            _mapPosition[Position.Auto] = Alignment.Auto;
            _mapPosition[Position.Bottom] = Alignment.Bottom;
            _mapPosition[Position.BottomLeft] = Alignment.BottomLeft;
            _mapPosition[Position.BottomRight] = Alignment.BottomRight;
            _mapPosition[Position.Center] = Alignment.Center;
            _mapPosition[Position.Left] = Alignment.Left;
            _mapPosition[Position.Right] = Alignment.Right;
            _mapPosition[Position.Top] = Alignment.Top;
            _mapPosition[Position.TopLeft] = Alignment.TopLeft;
            _mapPosition[Position.TopRight] = Alignment.TopRight;

            _mapLineStyle = new Hashtable(6);
            _mapLineStyle[BorderDrawingStyle.None] = LineStyle.None;
            _mapLineStyle[BorderDrawingStyle.Solid] = LineStyle.Solid;
            _mapLineStyle[BorderDrawingStyle.Dashed] = LineStyle.Dash;
            _mapLineStyle[BorderDrawingStyle.Dotted] = LineStyle.Dot;
            _mapLineStyle[BorderDrawingStyle.DashDot] = LineStyle.DashDot;
            _mapLineStyle[BorderDrawingStyle.DashDotDot] = LineStyle.DashDotDot;

            _mapLegendPosition = new Hashtable(12);
            // Left- and right-side legend corners map to the same alignments as the matching top
            // and bottom corners, so LeftTop and TopLeft both give TopLeft.
            _mapLegendPosition[LegendPosition.BottomCenter] = Alignment.Bottom;
            _mapLegendPosition[LegendPosition.BottomLeft] = Alignment.BottomLeft;
            _mapLegendPosition[LegendPosition.BottomRight] = Alignment.BottomRight;
            _mapLegendPosition[LegendPosition.LeftBottom] = Alignment.BottomLeft;
            _mapLegendPosition[LegendPosition.LeftCenter] = Alignment.Left;
            _mapLegendPosition[LegendPosition.LeftTop] = Alignment.TopLeft;
            _mapLegendPosition[LegendPosition.RightBottom] = Alignment.BottomRight;
            _mapLegendPosition[LegendPosition.RightCenter] = Alignment.Right;
            _mapLegendPosition[LegendPosition.RightTop] = Alignment.TopRight;
            _mapLegendPosition[LegendPosition.TopCenter] = Alignment.Top;
            _mapLegendPosition[LegendPosition.TopLeft] = Alignment.TopLeft;
            _mapLegendPosition[LegendPosition.TopRight] = Alignment.TopRight;
        }

        public static LineStyle MapBorderStyle(BorderDrawingStyle style)
        {
            // A style missing from the table draws solid rather than hidden, unlike an empty style
            // string which maps to None.
            if (!_mapLineStyle.ContainsKey(style))
            {
                return LineStyle.Solid;
            }

            return (LineStyle)_mapLineStyle[style];
        }

        /// <summary>
        /// Maps the title position to the drawing title position.
        /// </summary>
        /// <param name="position">The title position to map.</param>
        /// <returns>The mapped title position.</returns>
        public static Drawing.StringAlignmentEx MapTitlePosition(TitlePosition position)
        {
            // Unknown title positions are centred, the same as Center.
            switch (position)
            {
                case TitlePosition.Near:
                    return Drawing.StringAlignmentEx.Near;

                case TitlePosition.Center:
                    return Drawing.StringAlignmentEx.Center;

                case TitlePosition.Far:
                    return Drawing.StringAlignmentEx.Far;

                default:
                    return Drawing.StringAlignmentEx.Center;
            }
        }

        /// <summary>
        /// And legend as floating option when mapping position
        /// </summary>
        /// <param name="position">Legend position</param>
        /// <returns>Location of the rendering component</returns>
        public static Alignment MapFloatingLegendPosition(LegendPosition position)
        {
            // Unmapped legend positions place the legend on the right.
            if (!_mapLegendPosition.ContainsKey(position))
            {
                return Alignment.Right;
            }
            return (Alignment)_mapLegendPosition[position];
        }

        /// <summary>
        /// Convert Sytle.Position value to the corresponding applet Position
        /// </summary>
        public static Alignment MapPosition(Position position)
        {
            // Unmapped positions fall back to automatic placement.
            if (!_mapPosition.ContainsKey(position))
            {
                return Alignment.Auto;
            }
            return (Alignment)_mapPosition[position];
        }
        #endregion

        #region Other
        /// <summary>
        /// Converts a color string to a color; returns the default color when no color is selected
        /// </summary>
        /// <param name="color">The color string type</param>
        /// <param name="defaultColor">The color used when no color is selected</param>
        /// <returns>Have selected the colors，otherwise returns the default color</returns>
        private static Color ToColor(string color, Color defaultColor)
        {
            // The fallback is applied twice: the converter receives it, and an Empty result is
            // still replaced here so callers never get Color.Empty.
            Color t = ColorExtension.ToColor(color, defaultColor);
            if (!t.IsEmpty)
            {
                return t;
            }
            return defaultColor;
        }
        #endregion
    }
}
