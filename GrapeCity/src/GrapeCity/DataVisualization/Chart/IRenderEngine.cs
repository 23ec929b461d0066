/*
 * Declares the low-level drawing layer beneath IRender and the drawable elements it can retain.
 * IRenderEngine sets the viewport, opens and closes groups, measures a single string and draws
 * primitives. IRenderEngineApi carries the same drawing set under names containing Render, but has
 * no measuring and no begin or end calls. An IRenderEngineElement holds its own transform and
 * clipping and draws itself through an IRenderEngineApi, and IRenderEngineElementParent adds a
 * child list so that elements nest into a tree.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    
    public interface IRenderEngine:IStyle
    {
        /// <summary>
        /// The same begin and end pair as on IRender, which exposes an engine of this type as its
        /// renderEngine.
        /// </summary>
        void beginRender();
        void endRender();

        /// <summary>
        /// 定义渲染的画布大小
        /// </summary>
        void setViewportSize(double width, double height);

        /// <summary>
        /// 开启图元，进行对图元的绘制动作
        /// </summary>
        void startGroup(string className=null, IRegion clipping = null, IMatrix transform = null);

        void endGroup();

        /// <summary>
        /// Takes no width limit. For multi-line text, IStringWrapPolicy.buildWrappedStrings
        /// receives an engine of this type together with a limit and separators.
        /// </summary>
        ISize measureString(string s);

        /// <summary>
        /// 和api层类方法绑定
        /// </summary>
        /// <param name="s">图元</param>
        /// <param name="x">x轴起始像素点</param>
        /// <param name="y">y轴起始像素点</param>
        /// <param name="clipping">裁剪区域，超出部分遮挡</param>
        /// <param name="transform">变换矩阵</param>
        void drawString(string s, double x, double y,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// 绘制path
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="fillType">填充方式</param>
        /// <param name="lineCap">线条端点的绘制方式</param>
        /// <param name="lineJoin">线条结合绘制方式</param>
        /// <param name="clipping">裁剪区域，超出部分遮挡</param>
        /// <param name="transform">变换矩阵</param>
        void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// 绘制矩形
        /// </summary>
        void drawRect(double left, double top, double width, double height,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// 绘制路径
        /// </summary>
        /// <param name="x1">第一个点的x轴位置</param>
        /// <param name="y1">第一个点的y轴位置</param>
        /// <param name="x2">第二个点的x轴位置</param>
        /// <param name="y2">第二个点的y轴位置</param>
        void drawLine(double x1, double y1, double x2, double y2,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// 给定一组x和一组y坐标，依次连成线
        /// </summary>
        void drawLines(List<double> xs, List<double> ys,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// 给定一组x和一组y坐标，依次连成多边形
        /// </summary>
        void drawPolygon(List<double> xs, List<double> ys,  IRegion clipping = null, IMatrix transform = null);

        /// <summary>
        /// (cx, cy) is the centre, and rx and ry are the horizontal and vertical radii.
        /// </summary>
        void drawEllipse(double cx, double cy, double rx, double ry,  IRegion clipping = null, IMatrix transform = null);

        void drawImage(IImageInfo image, double left, double top, double width, double height,  IRegion clipping = null, IMatrix transform = null);
        

    }


    /// <summary>
    /// Lacks measureString, beginRender and endRender, so code that holds only this interface, such
    /// as IRenderEngineElement.draw, cannot measure text through it.
    /// </summary>
    public interface IRenderEngineApi:IStyle
    {
        void setRenderViewportSize(double width, double height);

        void startRenderGroup(string className= null, IRegion clipping = null, IMatrix transform = null);

        void endRenderGroup();
        void renderString(string s, double x, double y,  IRegion clipping = null, IMatrix transform = null);
        void renderPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin,  IRegion clipping = null, IMatrix transform = null);
        void renderRect(double left, double top, double width, double height,  IRegion clipping = null, IMatrix transform = null);
        void renderLine(double x1, double y1, double x2, double y2,  IRegion clipping = null, IMatrix transform = null);
        void renderLines(List<double> xs, List<double> ys,  IRegion clipping = null, IMatrix transform = null);
        void renderPolygon(List<double> xs, List<double> ys,  IRegion clipping = null, IMatrix transform = null);
        void renderEllipse(double cx, double cy, double rx, double ry,  IRegion clipping = null, IMatrix transform = null);
        void renderImage(IImageInfo image, double left, double top, double width, double height,  IRegion clipping = null, IMatrix transform = null);

    }


    /// <summary>
    /// parent is read-only, while transform and clipping can be replaced after the element is
    /// created.
    /// </summary>
    public interface IRenderEngineElement
    {
        IRenderEngineElementParent parent { get; }

        IMatrix transform { get;set; }

        IRegion clipping { get; set; }

        void draw(IRenderEngineApi renderEngine); 
    }

    /// <summary>
    /// Because a parent is itself an element, it can sit in another parent's children list, so
    /// nesting has no fixed depth.
    /// </summary>
    public interface IRenderEngineElementParent:IRenderEngineElement
    {
        /// <summary>
        /// The list is exposed through a read-only property, yet any holder can still add or remove
        /// its contents.
        /// </summary>
        List<IRenderEngineElement> children { get; }
    }
}
