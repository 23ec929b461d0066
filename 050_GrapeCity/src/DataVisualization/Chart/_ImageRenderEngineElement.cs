/*
 * Holds an image and its box (left, top, width, height), fixed at construction, and replays them
 * to a render engine when drawn. The constructor passes clipping and transform to the base element
 * and copies everything else in. When drawn, the element first sets the engine's fill opacity and
 * then calls renderImage with the stored box, clipping and transform.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageRenderEngineElement : _RenderEngineElement, IImageRenderEngineElement
    {
        private IImageInfo _image;
        public _ImageRenderEngineElement(IRenderEngineElementParent parent, 
            IImageInfo image, 
            double left, double top, double width, double height, 
            IStyle style,
            IRegion clipping,
            IMatrix transform
        ) : base(parent, clipping, transform)
        {
            this.image = image;
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
            // Only fillOpacity is read from the style, and the style itself is not kept. A null
            // style throws here.
            this.opacity = style.fillOpacity;
        }

        public IImageInfo image
        {
            get => _image;
            private set => _image = value;
        }
        private double _left;
        public double left
        {
            get => _left;
            private set => _left = value;
        }
        private double _top;
        public double top
        {
            get => _top;
            private set => _top = value;
        }
        private double _width;
        public double width
        {
            get => _width;
            private set => _width = value;
        }
        private double _height;
        public double height
        {
            get => _height;
            private set => _height = value;
        }
        private double? _opacity;
        /// <summary>
        /// Opacity is the only publicly settable value, so it can be changed between draws.
        /// </summary>
        public double? opacity
        {
            get => _opacity;
            set => _opacity = value;
        }

        public override void draw(IRenderEngineApi renderEngine)
        {
            // A null opacity is still assigned. This overwrites whatever fill opacity an earlier
            // element left on the engine.
            renderEngine.fillOpacity = opacity;
            renderEngine.renderImage(image, left, top, width, height, clipping, transform);
        }
    }
}
