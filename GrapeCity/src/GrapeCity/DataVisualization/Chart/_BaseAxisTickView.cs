/*
 * Holds one tick of a chart axis: the tick value and an optional rotated line segment, both fixed
 * at construction, and draws that segment when the view is rendered.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseAxisTickView : _BaseView<IAxisView>, IAxisTickView
    {
        public _BaseAxisTickView(IAxisView axisView, double tick, _RotatedLine rotateLine) : base(axisView)
        {
            this.Tick = tick;
            this._rotateLine = rotateLine;
        }

        public double Tick
        {
            get;
            private set; 
        }

        public _RotatedLine _rotateLine
        {
            get;
            private set;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // A tick built without a line still exists but draws nothing.
            if(_rotateLine != null)
            {
                render.drawLine(_rotateLine.startPoint.x, _rotateLine.startPoint.y, _rotateLine.endPoint.x, _rotateLine.endPoint.y, null, null);
            }
        }
    }
}
