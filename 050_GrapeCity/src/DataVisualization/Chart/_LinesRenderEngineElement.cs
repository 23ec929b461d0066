/*
 * A polyline element holding point coordinates as two parallel lists, xs and ys, plus five stroke
 * settings copied from a style at construction. When drawn, the element assigns every stroke
 * setting to the engine and then calls renderLines with the lists, clipping and transform.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LinesRenderEngineElement : _RenderEngineElement, ILinesRenderEngineElement
    {
        public _LinesRenderEngineElement(IRenderEngineElementParent parent, 
            List<double> xs, List<double> ys, 
            IStyle style,
            IRegion clipping, IMatrix transform
        ) : base(parent, clipping, transform)
        {
            // The lists are stored by reference, not copied. Any changes the caller makes to them
            // later appear in the next draw.
            this.xs = xs;
            this.ys = ys;
            // Only stroke values are taken from the style. Its fill settings play no part in
            // drawing lines.
            this.strokeOpacity = style.strokeOpacity;
            this.stroke = style.stroke;
            this.strokeWidth = style.strokeWidth;
            this.strokeDasharray = style.strokeDasharray;
            this.scalingStroke = style.scalingStroke;
        }
        private List<double> _xs;
        public List<double> xs
        {
            get => _xs;
            private set => _xs = value;
        }
        private List<double> _ys;
        public List<double> ys
        {
            get => _ys;
            private set => _ys = value;
        }
        private double? _strokeOpacity;
        /// <summary>
        /// The stroke properties have public setters. Values changed after construction take effect
        /// on the next draw.
        /// </summary>
        public double? strokeOpacity
        {
            get => _strokeOpacity;
            set => _strokeOpacity = value;
        }
        private IColor _stroke;
        public IColor stroke
        {
            get => _stroke;
            set => _stroke = value;
        }
        private double? _strokeWidth;
        public double? strokeWidth
        {
            get => _strokeWidth;
            set => _strokeWidth = value;
        }
        private string _strokeDasharray;
        public string strokeDasharray
        {
            get => _strokeDasharray;
            set => _strokeDasharray = value;
        }
        private bool? _scalingStroke;
        public bool? scalingStroke
        {
            get => _scalingStroke;
            set => _scalingStroke = value;
        }

        public override void draw(IRenderEngineApi renderEngine)
        {
            // All five settings are assigned even when null. A previous element's stroke, width or
            // dash pattern therefore cannot carry over onto these lines.
            renderEngine.strokeOpacity = strokeOpacity;
            renderEngine.stroke = stroke;
            renderEngine.strokeWidth = strokeWidth;
            renderEngine.strokeDasharray = strokeDasharray;
            renderEngine.scalingStroke = scalingStroke;
            renderEngine.renderLines(xs, ys, clipping, transform);
        }
    }
}
