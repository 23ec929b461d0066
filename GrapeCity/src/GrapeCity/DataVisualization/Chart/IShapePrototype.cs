/*
 * The prototype for drawing an annotation shape. It gives its bounding box and a junction point
 * for a matrix, and refreshes itself against a renderer through two separate calls. It then draws
 * itself and tests whether a point lies on its stroke or inside it.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 绘制标注所有的图形原型，如线，点等。
    /// </summary>
    public interface IShapePrototype
    {
        IRectangle Box();
        /// <summary>
        /// 标签连线，也就是close shape的非标注连线的接点
        /// IRotatableLabelShapePrototype 根据sectionbox矩阵计算。
        /// 而其他标签的计算由label layouter计算。
        /// </summary>
        IPoint _junction(IMatrix matrix, PointAttachInfo info);

        void _refresh(IRender render);

        void _renderRefresh(IRender render);

        void Draw(IRender render);

        bool _containStroke(IPoint p);

        bool _contain(IPoint p);
    }
}
