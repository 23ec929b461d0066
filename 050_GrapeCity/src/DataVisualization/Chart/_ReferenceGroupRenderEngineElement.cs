/*
 * A group element that also carries a viewport, a fixed size, a style context and a movable x/y
 * offset. The constructor hands the parent, class name, clipping and transform to the base group.
 * It keeps the style as returned by _StyleCloneMaker and starts both offsets at zero. Each offset
 * raises a property-changed notification only when its value actually differs. Flush and dirty are
 * empty virtual hooks.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceGroupRenderEngineElement : _GroupRenderEngineElement, IReferenceGroupRenderEngineElement
    {
        private readonly IStyle _style;
        private readonly IRectangle _viewport;
        private readonly double _width;
        private readonly double _height;
        public _ReferenceGroupRenderEngineElement(IRenderEngineElementParent parent, string className, IRegion clipping, IMatrix transform, IStyle style, IRectangle viewport, double width, double height):base(parent, className, clipping, transform)
        {
            _style = _StyleCloneMaker._styleCloneMaker._cloneOf(style);
            _viewport = viewport;
            _width = width;
            _height = height;
            // The backing fields are set directly, bypassing the setters, so no offset
            // notification fires during construction.
            _offsetX = 0;
            _offsetY = 0;
        }
        public IStyle styleContext => _style;
        public IRectangle viewport => _viewport;
        public double width => _width;
        public double height => _height;
        private double _offsetX;
        public double offsetX
        {
            get => _offsetX;
            set
            {
                // Uses exact double comparison. Setting 5 when the value is already 5 raises
                // nothing, while NaN never equals itself, so assigning NaN always notifies.
                if (_offsetX != value)
                {
                    _offsetX = value;
                    _onPropertyChanged("offsetX");
                }
            }
        }
        private double _offsetY;
        public double offsetY
        {
            get => _offsetY;
            set
            {
                if (_offsetY != value)
                {
                    _offsetY = value;
                    _onPropertyChanged("offsetY");
                }
            }
        }
        
        /// <summary>
        /// Both methods do nothing here. Derived classes may override them.
        /// </summary>
        public virtual void flush() { }
        public virtual void dirty() { }
    }
}
