/*
 * Describes one straight line segment for the chart render engine and draws it. The constructor
 * stores two endpoints and reads five stroke settings from a style. The base class receives the
 * parent, clipping and transform. Later, draw copies the stroke settings onto the engine and asks
 * the engine to render the segment with that clipping and transform.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRenderEngineElement : _RenderEngineElement, ILineRenderEngineElement
    {
        /// <summary>
        /// Takes the stroke settings once, here; no fill setting is read. A null style throws a
        /// NullReferenceException at the first style access, after the coordinates are already set.
        /// </summary>
        public _LineRenderEngineElement(
            IRenderEngineElementParent parent,
            double x1,
            double y1,
            double x2,
            double y2,
            IStyle style,
            IRegion clipping,
            IMatrix transform
        ) :
            base(parent, clipping, transform)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;

            this.strokeOpacity = style.strokeOpacity;
            this.stroke = style.stroke;
            this.strokeWidth = style.strokeWidth;
            this.strokeDasharray = style.strokeDasharray;
            this.scalingStroke = style.scalingStroke;
        }
        /// <summary>
        /// Endpoints can be set only by the constructor, so one element always describes the same
        /// segment.
        /// </summary>
        public double x1
        {
            get;
            private set;
        }
        public double y1
        {
            get;
            private set;
        }
        public double x2
        {
            get;
            private set;
        }
        public double y2
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the endpoints, the stroke properties have public setters, so they can differ from
        /// the style by the time draw runs.
        /// </summary>
        double? _strokeOpacity;
        public double? strokeOpacity
        {
            get
            {
                return this._strokeOpacity;
            }
            set
            {
                this._strokeOpacity = value;
            }
        }

        IColor _stroke;
        public IColor stroke
        {
            get
            {
                return this._stroke;
            }
            set
            {
                this._stroke = value;
            }
        }

        double? _strokeWidth;
        public double? strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
            set
            {
                this._strokeWidth = value;
            }
        }

        string _strokeDasharray;
        public string strokeDasharray
        {
            get
            {
                return this._strokeDasharray;
            }
            set
            {
                this._strokeDasharray = value;
            }
        }

        bool? _scalingStroke;
        public bool? scalingStroke
        {
            get
            {
                return this._scalingStroke;
            }
            set
            {
                this._scalingStroke = value;
            }
        }


        public override void draw(IRenderEngineApi renderEngine)
        {
            // Uses exact double equality, so (5,5)-(5,5) draws nothing, while (0,0)-(0,1e-12) is
            // still drawn.
            if (this.x1 == this.x2 && this.y1 == this.y2)
            {
                return;
            }

            // All five stroke values are assigned, nulls included, so values left on the engine by
            // an earlier element are overwritten before renderLine is called.
            renderEngine.strokeOpacity = this.strokeOpacity;
            renderEngine.stroke = this.stroke;
            renderEngine.strokeWidth = this.strokeWidth;
            renderEngine.strokeDasharray = this.strokeDasharray;
            renderEngine.scalingStroke = this.scalingStroke;
            renderEngine.renderLine(this.x1, this.y1, this.x2, this.y2, this.clipping, this.transform);
        }
    }
}
