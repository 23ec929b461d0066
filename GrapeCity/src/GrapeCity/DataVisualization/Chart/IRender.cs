/*
 * Declares the drawing surface that chart views lay out and draw through; ISeriesView._layout and
 * ISankeyNodeLabelView._layout both take it. It exposes a lower-level IRenderEngine, measures
 * single- and multi-line text, and draws primitives, text, donut rings and groups. Every draw call
 * ends with an optional clipping region and transform matrix, and both default to null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRender : IQueryInterface, IStyle
    {
        /// <summary>
        /// The lower-level engine declared in IRenderEngine.cs. It has no multi-line text, donut or
        /// reference-group calls, so those are provided at this level.
        /// </summary>
        IRenderEngine renderEngine
        {
            get;
        }

        void beginRender();

        void endRender();

        void setViewportSize(double width, double height);

        void beginTransform();

        void restoreTransform();

        ISize measureSingleLineString(string s);

        /// <summary>
        /// Returns an IMultiLineStringMetricsResult instead of the single ISize that
        /// measureSingleLineString gives. The limit, overflow mode and optional separators shape
        /// how the text is broken into lines, and IStringWrapPolicy.buildWrappedStrings takes the
        /// same limit and separators.
        /// </summary>
        IMultiLineStringMetricsResult measureMultiLineString(string s, double limit, TextOverflow overflow, List<string> separators = null);

        void drawGroup(string className = null, IRegion clipping = null, IMatrix transform = null, CallbackGroupContentDraw callbackDrawContent = null);

        void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IRegion clipping = null, IMatrix transform = null);

        void drawRect(double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null);

        void drawLine(double x1, double y1, double x2, double y2, IRegion clipping = null, IMatrix transform = null);

        void drawLines(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null);

        void drawPolygon(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null);

        void drawEllipse(double cx, double cy, double rx, double ry, IRegion clipping = null, IMatrix transform = null);

        void drawImage(IImageInfo image, double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null);

        void drawSingleLineString(string s, double x, double y, IRegion clipping = null, IMatrix transform = null);
        void drawMultiLineString(string s, IRectangle rectangle, TextOverflow overflow, HAlign horizontalAlignment, IRegion clipping = null, IMatrix transform = null, List<string> separators = null);
        void drawMultiLines(List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment, IRegion clipping = null, IMatrix transform = null);

        void drawDonut(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// Unlike drawGroup, every placement argument except the callback is required here. The
        /// result is the element type that startReferenceGroup accepts.
        /// </summary>
        IReferenceGroupRenderEngineElement createGroup(string className, IRegion clipping, IMatrix transform, IRectangle viewport, double width, double height, double offsetX, double offsetY, CallbackGroupContentDraw callbackDrawContent = null);

        void startReferenceGroup(IReferenceGroupRenderEngineElement referenceGroupElement);

        void endReferenceGroup();
    }
}
