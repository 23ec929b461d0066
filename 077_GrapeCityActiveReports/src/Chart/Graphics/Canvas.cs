using System.Drawing;
using System.Numerics;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
    /// <summary>
    /// Defines interface of the wide set of control vector graphics commands. Control could be painted using any commands subset.
    /// </summary>
    /// <remarks>
    /// Contains commands for antialias mode setting, text commands (measuring and drawing), polyline, 
    /// gradient fill (linear, circular, with picture), vector graphics commands (line, draw and antialiased draw)
    /// </remarks>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class Canvas
    {
        /// <summary>
        /// Sets the rectangular portion of the drawing surface to which subsequent drawing is clipped.
        /// </summary>
        /// <param name="rect">Rectangular area to which subsequent drawing is clipped.</param>
        public abstract void SetClip(RectangleF rect);

        /// <summary>
        /// Set the clipping region of the drawing surface to infinite.
        /// </summary>
        public abstract void ResetClip();

        /// <summary>
        /// Draws the lines connecting each successive pair of points.
        /// </summary>
        /// <param name="polyline">Points in 2D space.</param>
        /// <param name="color">Color of the lines.</param>
        /// <param name="width">Width of the lines.</param>
        /// <param name="style">Poline style (solid or dshed).</param>
        /// <param name="isClosed">Closed flag (for dash shifting); affects shape isCentered, too.</param>
        /// <param name="isCentered">Sets whether polyline is centered between points.</param>
        /// <param name="lineJoin">Line joining style between the lines.</param>
        public abstract void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, LineJoin lineJoin);

        /// <summary>
        /// Draws the line.
        /// </summary>
        /// <param name="p1">First point of the line.</param>
        /// <param name="p2">Second point of the line.</param>
        /// <param name="color">Color of the line.</param>
        public abstract void DrawLine(PointF p1, PointF p2, Color color);


        /// <summary>
        /// Draws the specified <see cref="GraphicsPath"/>.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to draw. </param> 
        /// <param name="color"> The color of <see cref="GraphicsPath"/> will be drawn with.</param>
        /// <param name="width"> Width of the line to draw with.</param>
        /// <param name="style">Polyline style (solid or dshed).</param>
        public abstract void DrawPath(GraphicsPath path, Color color, int width, LineStyle style);


          /// <summary>
        /// Fills the specified <see cref="GraphicsPath"/> with a circular gradient fill.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to fill. </param>
        /// <param name="surroundPath"> Surrounded part of the path.</param>
        /// <param name="centerPoint">Center point of the brush.</param>
        /// <param name="colors">Surround colors of the brush.</param>
        /// <param name="centerColor"> Center color of the brush.</param>
        /// <param name="brushTransform">Brush transform for the gradient brush.</param>

        public abstract void FillPath(GraphicsPath path, GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, Matrix3x2 brushTransform);

        /// <summary>
        /// Fills the specified <see cref="GraphicsPath"/> using a linear gradient fill.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to fill.</param>
        /// <param name="bounds">Bounding rectangle.</param>
        /// <param name="colors">Colors of the brush.</param>
        /// <param name="projections">Parts of each color in color's blending; all should total to 1.</param>
        /// <param name="angle">Angle (direction) of the linear gradient.</param>
        /// <param name="brushTransform">Brush transform for the linear gradient brush.</param>
        public abstract void FillPath(GraphicsPath path, RectangleF bounds, Color[] colors, float[] projections, float angle, Matrix3x2 brushTransform);

        /// <summary>
        /// Fills the specified <see cref="GraphicsPath"/> using a solid fill.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to fill.</param>
        /// <param name="color">Color of the brush.</param>
        public abstract void FillPath(GraphicsPath path, Color color);
        /// <summary>
        /// Fills the specified <see cref="GraphicsPath"/> using a hatch brush.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to fill.</param>
        /// <param name="hatchStyle">Hatch style.</param>
        /// <param name="foreColor">Fore color of the brush.</param>
        /// <param name="backColor">Back color of the brush.</param>
        public abstract void FillPath(GraphicsPath path, HatchStyle hatchStyle, Color foreColor, Color backColor);
        /// <summary>
        /// Fills the specified <see cref="GraphicsPath"/> using an image brush.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to fill. </param>
        /// <param name="image">Image to fill with.</param>
        /// <param name="repeat">If set to <c>true</c>, fills whole path with repeating copies of image,
        /// if <c>false</c>, stretch single image to fill the path.</param>
        /// <param name="opacity">Gets or sets image transparency (0-1).</param>
        /// <param name="brushTransform">Brush transform fot the image brush.</param>
        public abstract void FillPath(GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Image image, bool repeat, float opacity, Matrix3x2 brushTransform);

        /// <summary>
        /// Pushes antialias mode for next drawing operations.
        /// </summary>
        /// <param name="mode">Antialias mode.</param>
        public abstract void PushAAMode(AntiAliasMode mode);

        /// <summary>
        /// Recover previous antialias mode.
        /// </summary>
        public abstract void PopAAMode();

        /// <summary>
        /// Measures the text.
        /// </summary>
        /// <param name="text">Text to measure.</param>
        /// <param name="textStyle">Text style of the text.</param>
        /// <returns>Measured SizeF.</returns>
        public abstract SizeF MeasureText(string text, TextStyle textStyle);

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="textStyle">Text style of the text.</param>
        /// <param name="bounds">Rectangle bounds.</param>
        /// <param name="rotationAnchor">Anchor point for text rotation. Use TextStyle.RotationAnchor if rotationAnchor is empty point.</param>
        public abstract void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor);

        /// <summary>
        /// Defines the statements that are required to be executed before rendering canvas element for region/bounds obtaining.
        /// </summary>
        public abstract void RegisteredDrawStart();
        /// <summary>
        /// Defines the statements that are required to be executed after rendering of a canvas element to keep canvas state intact,
        /// and after the fact providing faculty for registering for region/bounds of the canvas element.
        /// </summary>
        /// <param name="region">An instance of <see cref="Region"/> representing a region of an element in question.</param>
        /// <param name="bounds">Bounding rectangle of the element.</param>
        public abstract void RegisteredDrawEnd(out Region region, out RectangleF bounds);
    }
}
