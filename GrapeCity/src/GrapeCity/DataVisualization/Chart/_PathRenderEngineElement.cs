/*
 * Records one path with its fill rule, line cap, line join and copied style values, then replays
 * them on a render engine. The constructor reads each style value once, so later reassigning a
 * property on the style object does not change this element. The public setters below still let
 * the copied fill and stroke values be changed directly. Drawing first sets the engine's style
 * state, then renders the path with the clipping region and transform held by the base class.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathRenderEngineElement : _RenderEngineElement, IPathRenderEngineElement, IRenderEngineElement
    {
        /// <summary>
        /// style is dereferenced here without a check, so a null style throws. Clipping and
        /// transform are passed unchanged to the base constructor.
        /// </summary>
        public _PathRenderEngineElement(IRenderEngineElementParent parent, IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IStyle style, IRegion clipping, IMatrix transform)
            : base(parent, clipping, transform)
        {
            this.path = path;
            this.fillType = fillType;
            this.lineCap = lineCap;
            this.lineJoin = lineJoin;
            this.fillOpacity = style.fillOpacity;
            this.fill = style.fill;
            this.strokeOpacity = style.strokeOpacity;
            this.stroke = style.stroke;
            this.strokeWidth = style.strokeWidth;
            this.strokeDasharray = style.strokeDasharray;
            this.scalingStroke = style.scalingStroke;
        }

        private IPath _path = default(IPath);

        /// <summary>
        /// The path and shape settings have private setters, so they are fixed once the constructor
        /// runs. Only the style values further down can be reassigned.
        /// </summary>
        public IPath path
        {
            get { return _path; }
            private set { _path = value; }
        }

        private PathFillType _fillType = default(PathFillType);

        public PathFillType fillType
        {
            get { return _fillType; }
            private set { _fillType = value; }
        }

        private LineCap _lineCap;

        public LineCap lineCap
        {
            get { return _lineCap; }
            private set { _lineCap = value; }
        }


        private LineJoin _lineJoin;

        public LineJoin lineJoin
        {
            get { return _lineJoin; }
            private set { _lineJoin = value; }
        }

        /// <summary>
        /// Style values are nullable, and a null is passed to the engine as null in draw rather
        /// than replaced with a default.
        /// </summary>
        private double? _fillOpacity = default(double?);

        public double? fillOpacity
        {
            get { return _fillOpacity; }
            set { _fillOpacity = value; }
        }

        private IColor _fill = default(IColor);

        public IColor fill
        {
            get { return _fill; }
            set { _fill = value; }
        }

        private double? _strokeOpacity = default(double?);

        public double? strokeOpacity
        {
            get { return _strokeOpacity; }
            set { _strokeOpacity = value; }
        }

        private IColor _stroke = default(IColor);

        public IColor stroke
        {
            get { return _stroke; }
            set { _stroke = value; }
        }


        private double? _strokeWidth = default(double?);

        public double? strokeWidth
        {
            get { return _strokeWidth; }
            set { _strokeWidth = value; }
        }

        private string _strokeDasharray;

        public string strokeDasharray
        {
            get { return _strokeDasharray; }
            set { _strokeDasharray = value; }
        }

        private bool? _scalingStroke = default(bool?);

        public bool? scalingStroke
        {
            get { return _scalingStroke; }
            set { _scalingStroke = value; }
        }

        public override void draw(IRenderEngineApi renderEngine)
        {
            // renderPath takes no style arguments, so style is set on the engine as shared state
            // first. All seven values are assigned even when null, overwriting what the engine
            // held before. Keep these assignments ahead of the render call.
            renderEngine.fillOpacity = this.fillOpacity;
            renderEngine.fill = this.fill;
            renderEngine.strokeOpacity = this.strokeOpacity;
            renderEngine.stroke = this.stroke;
            renderEngine.strokeWidth = this.strokeWidth;
            renderEngine.strokeDasharray = this.strokeDasharray;
            renderEngine.scalingStroke = this.scalingStroke;

            // Clipping and transform are read from the base class properties.
            renderEngine.renderPath(
                this.path,
                this.fillType,
                this.lineCap,
                this.lineJoin,
                this.clipping,
                this.transform
            );
        }
    }
}
