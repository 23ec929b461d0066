/*
 * Records drawing calls as a tree of render elements and paints that tree only when rendering
 * ends, through an API object that each subclass supplies. beginRender must come first: it creates
 * the root surface and makes it the current parent. setViewportSize sizes the root. startGroup and
 * endGroup move the current parent down into a new group and back up, and every draw method
 * appends a leaf element under that parent. endRender hands the subclass API to the root's draw.
 * The same object also holds the current style, whose setters store the value and then call an
 * overridable hook, and the font family setter always keeps the default font in its list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// BaseRenderEngineクラスはIRenderEngineを実装したレンダリングエンジンの実装の基底クラスです。
    /// </summary>
    abstract public class BaseRenderEngine : IRenderEngine, IStyle
    {
        #region fields

        /// <summary>
        /// _epsilon is the tolerance used by _isSameValue; the two defaults are protected so that
        /// subclasses can fall back to them.
        /// </summary>
        protected readonly double _epsilon = 0.001, _defaultOpacity = 1, _defaultStrokeWidth = 1;
        private double? _fillOpacity = default(double?);
        private IColor _fill = null;
        private double? _strokeOpacity = default(double?);
        private IColor _stroke = null;
        /// <summary>
        /// Unlike the other nullable style fields, the stroke width starts at 1 rather than null.
        /// </summary>
        private double? _strokeWidth = 1;
        private bool? _scalingStroke = default(bool?);
        private string _strokeDasharray = null;
        /// <summary>
        /// Read once in the constructor and never changed; the fontFamily setter uses it to decide
        /// whether a value needs the default appended.
        /// </summary>
        private readonly string _defaultFontFamilyName;
        private string _fontFamily = null;
        private string _fontSize = null;
        private string _fontWeight = null;
        private FontStyle? _fontStyle = default(FontStyle?);
        private double? _textOpacity = default(double?);
        private string _textFill = null;
        private bool? _textOverline = default(bool?), _textLineThrough = default(bool?), _textUnderline = default(bool?);
        private TextWritingMode? _writingMode = default(TextWritingMode?);
        private ISurfaceRenderEngineElement _rootRenderElement = null;
        /// <summary>
        /// Null until beginRender runs, so any draw, group or viewport call made before it throws
        /// AssertError.
        /// </summary>
        protected IRenderEngineElementParent _currentRenderElementParent = null;

        #endregion

        #region constructor
        public BaseRenderEngine()
        {
            // _defaultFontFamily is virtual and is called here, so an override runs before the
            // derived constructor body and must not rely on state set there.
            _fontFamily = _defaultFontFamily();
            _defaultFontFamilyName = _defaultFontFamily();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Compares every value with the first one, which means the values may spread across up to
        /// twice _epsilon; for example, [1.0, 1.0009, 0.9992] gives true, while [1.0, 1.002] fails
        /// at the second value.
        /// </summary>
        protected bool _isSameValue(List<double> values)
        {
            var cur = values.get(0);
            foreach (var v in values)
            {
                if (System.Math.Abs(v - cur) > _epsilon)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region virtual public methods

        /// <summary>
        /// Each call builds a new root, dropping any tree left from an earlier pass, and resets the
        /// current parent to that root.
        /// </summary>
        virtual public void beginRender()
        {
            _rootRenderElement = _createRootElement();
            _currentRenderElementParent = _rootRenderElement;
        }
        /// <summary>
        /// The tree is not cleared here, so calling endRender again without beginRender paints the
        /// same elements again; nothing checks that startGroup and endGroup calls were balanced.
        /// </summary>
        virtual public void endRender()
        {
            if (_rootRenderElement != null)
            {
                _rootRenderElement.draw(_renderEngineApi());
            }
        }

        /// <summary>
        /// Requires beginRender first, because the size is written onto the root element.
        /// </summary>
        virtual public void setViewportSize(double width, double height)
        {
            if (_rootRenderElement != null)
            {
                _rootRenderElement.width = width;
                _rootRenderElement.height = height;
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// The group is first added as a child of the current parent and then becomes the current
        /// parent itself, so later draw calls nest inside it until the matching endGroup.
        /// </summary>
        virtual public void startGroup(string className = null, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var groupRenderElement = new _GroupRenderEngineElement(_currentRenderElementParent, className, clipping, transform);
                _currentRenderElementParent.children.push(groupRenderElement);
                _currentRenderElementParent = groupRenderElement;
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        /// <summary>
        /// Pops one level by following the parent link. An extra call climbs above the root to
        /// whatever the root reports as its parent; if that is null, the next draw call throws.
        /// </summary>
        virtual public void endGroup()
        {
            if (_currentRenderElementParent != null)
            {
                _currentRenderElementParent = _currentRenderElementParent.parent;
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        /// <summary>
        /// Every draw method follows this pattern: build one element that receives the current
        /// parent, its own clipping and transform, and this engine as its style source, then append
        /// it to the parent's children in call order.
        /// </summary>
        virtual public void drawString(string s, double x, double y, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var textRenderElement = new _TextRenderEngineElement(_currentRenderElementParent, s, x, y, this, clipping, transform);
                _currentRenderElementParent.children.push(textRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Fill type, line cap and line join are passed per call here rather than read from the
        /// style properties.
        /// </summary>
        virtual public void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var pathRenderElement = new _PathRenderEngineElement(_currentRenderElementParent, path, fillType, lineCap, lineJoin, this, clipping, transform);
                _currentRenderElementParent.children.push(pathRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        virtual public void drawRect(double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var rectRenderElement = new _RectangleRenderEngineElement(_currentRenderElementParent, left, top, width, height, this, clipping, transform);
                _currentRenderElementParent.children.push(rectRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        virtual public void drawLine(double x1, double y1, double x2, double y2, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var lineRenderElement = new _LineRenderEngineElement(_currentRenderElementParent, x1, y1, x2, y2, this, clipping, transform);
                _currentRenderElementParent.children.push(lineRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        /// <summary>
        /// xs and ys are read as parallel coordinate lists and are handed over without copying, so
        /// changing them before endRender may change what is painted if the element keeps them.
        /// </summary>
        virtual public void drawLines(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var linesRenderElement = new _LinesRenderEngineElement(_currentRenderElementParent, xs, ys, this, clipping, transform);
                _currentRenderElementParent.children.push(linesRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        /// <summary>
        /// Takes the same parallel lists as drawLines; only the element type differs.
        /// </summary>
        virtual public void drawPolygon(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var polygonRenderElement = new _PolygonRenderEngineElement(_currentRenderElementParent, xs, ys, this, clipping, transform);
                _currentRenderElementParent.children.push(polygonRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        virtual public void drawEllipse(double cx, double cy, double rx, double ry, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var ellipseRenderElement = new _EllipseRenderEngineElement(_currentRenderElementParent, cx, cy, rx, ry, this, clipping, transform);
                _currentRenderElementParent.children.push(ellipseRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        virtual public void drawImage(IImageInfo image, double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null)
        {
            if (_currentRenderElementParent != null)
            {
                var imageRenderElement = new _ImageRenderEngineElement(_currentRenderElementParent, image, left, top, width, height, this, clipping, transform);
                _currentRenderElementParent.children.push(imageRenderElement);
            }
            else
            {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// A factory that subclasses can override; the default surface starts at 0 by 0 until
        /// setViewportSize assigns its size.
        /// </summary>
        virtual protected ISurfaceRenderEngineElement _createRootElement()
        {
            return new _SurfaceRenderEngineElement(0, 0);
        }

        /// <summary>
        /// Used by the constructor both as the first font family and as the fixed default name.
        /// </summary>
        virtual protected string _defaultFontFamily()
        {
            return _SystemUtility.DefaultFontFamily();
        }

        #endregion

        #region abstract public methods

        /// <summary>
        /// Must give its result at once, without the deferred tree, because layout needs sizes
        /// before endRender paints anything.
        /// </summary>
        abstract public ISize measureString(string s);

        /// <summary>
        /// Called only by endRender, so the object that draws is obtained once per paint of the
        /// tree.
        /// </summary>
        abstract protected IRenderEngineApi _renderEngineApi();

        #endregion

        #region IStyle implements

        /// <summary>
        /// Like the other style setters except fontFamily, this one stores the value and calls its
        /// hook without checking whether the value changed, so setting the same value again still
        /// fires the hook.
        /// </summary>
        public double? fillOpacity
        {

            get
            {
                return _fillOpacity;
            }
            set
            {
                _fillOpacity = value;
                _onFillOpacityChanged();
            }
        }

        public IColor fill
        {
            get
            {
                return _fill;
            }
            set
            {
                _fill = value;
                _onFillChanged();
            }
        }

        public double? strokeOpacity
        {
            get
            {
                return _strokeOpacity;
            }
            set
            {
                this._strokeOpacity = value;
                this._onStrokeOpacityChanged();
            }
        }

        public IColor stroke
        {
            get
            {
                return _stroke;
            }
            set
            {
                this._stroke = value;
                this._onStrokeChanged();
            }
        }

        public double? strokeWidth
        {
            get
            {
                return _strokeWidth;
            }
            set
            {
                this._strokeWidth = value;
                this._onStrokeWidthChanged();
            }
        }

        public string strokeDasharray
        {
            get
            {
                return this._strokeDasharray;
            }
            set
            {
                this._strokeDasharray = value;
                this._onStrokeDasharrayChanged();
            }
        }

        public bool? scalingStroke
        {
            get
            {
                return this._scalingStroke;
            }
            set
            {
                this._scalingStroke = value;
                this._onScalingStrokeChanged();
            }
        }

        /// <summary>
        /// The stored family always lists the default font. Null and an unchanged value are ignored
        /// without firing the hook, and an empty value falls back to the default alone.
        /// </summary>
        public string fontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _fontFamily)
                {
                    //值没有变化
                    return;
                }

                // This is a substring test, so a value that already mentions the default anywhere,
                // such as "A,D,E" when the default is "D,E", is kept unchanged and nothing is
                // appended.
                if (value.indexOf(_defaultFontFamilyName) >= 0)
                {
                    _fontFamily = value;
                }
                else
                if (_NativeExtension._isNullOrEmptyString(value))
                {
                    //为空则设置为默认值
                    _fontFamily = _defaultFontFamilyName;
                }
                else
                {
                    //追加默认字体
                    var arr = value.split(",");
                    // Appends the default list after the caller's names without removing
                    // duplicates; for example, "A,B" with the default "D,E" becomes "A,B,D,E".
                    arr = arr.concat(_defaultFontFamilyName.split(","));
                    _fontFamily = arr.join(",");
                }
                // The hook fires after every accepted value, even when the stored result ends up
                // the same. Setting "A" stores "A,D,E"; setting "A" again passes the equality test
                // because "A" differs from "A,D,E", so it stores "A,D,E" again and fires the hook
                // a second time.
                _onFontFamilyChanged();
            }
        }
        public string fontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                // Kept as a string, so no unit or range is checked here.
                this._fontSize = value;
                this._onFontSizeChanged();
            }
        }
        public string fontWeight
        {
            get
            {
                return _fontWeight;
            }
            set
            {
                this._fontWeight = value;
                this._onFontWeightChanged();
            }
        }
        public FontStyle? fontStyle
        {
            get
            {
                return this._fontStyle;
            }
            set
            {
                this._fontStyle = value;
                this._onFontStyleChanged();
            }
        }
        public double? textOpacity
        {
            get
            {
                return this._textOpacity;
            }
            set
            {
                this._textOpacity = value;
                this._onTextOpacityChanged();
            }
        }
        public string textFill
        {
            get
            {
                return this._textFill;
            }
            set
            {
                this._textFill = value;
                this._onTextFillChanged();
            }
        }
        public bool? textOverline
        {
            get
            {
                return this._textOverline;
            }
            set
            {
                this._textOverline = value;
                this._onTextOverlineChanged();
            }
        }
        public bool? textLineThrough
        {
            get
            {
                return this._textLineThrough;
            }
            set
            {
                this._textLineThrough = value;
                this._onTextLineThroughChanged();
            }
        }
        public bool? textUnderline
        {
            get
            {
                return this._textUnderline;
            }
            set
            {
                this._textUnderline = value;
                this._onTextUnderlineChanged();
            }
        }
        public TextWritingMode? textWritingMode
        {
            get
            {
                return this._writingMode;
            }
            set
            {
                this._writingMode = value;
                this._onWritingModeChanged();
            }
        }
        #endregion

        /// <summary>
        /// The hooks are empty by default and run after the field is written, so an override sees
        /// the new value through the matching property.
        /// </summary>
        virtual protected void _onFillOpacityChanged()
        {
        }
        virtual protected void _onFillChanged()
        {
        }
        virtual protected void _onStrokeOpacityChanged()
        {
        }
        virtual protected void _onStrokeChanged()
        {
        }
        virtual protected void _onStrokeWidthChanged()
        {
        }
        virtual protected void _onStrokeDasharrayChanged()
        {
        }
        virtual protected void _onScalingStrokeChanged()
        {
        }
        /// <summary>
        /// Runs only when the fontFamily setter accepts a value, never for null or for an identical
        /// string.
        /// </summary>
        virtual protected void _onFontFamilyChanged()
        {
        }
        virtual protected void _onFontSizeChanged()
        {
        }
        virtual protected void _onFontWeightChanged()
        {
        }
        virtual protected void _onFontStyleChanged()
        {
        }
        virtual protected void _onTextOpacityChanged()
        {
        }
        virtual protected void _onTextFillChanged()
        {
        }
        virtual protected void _onTextOverlineChanged()
        {
        }
        virtual protected void _onTextLineThroughChanged()
        {
        }
        virtual protected void _onTextUnderlineChanged()
        {
        }
        /// <summary>
        /// The last of the style hooks, called from the textWritingMode setter after _writingMode
        /// is updated.
        /// </summary>
        virtual protected void _onWritingModeChanged()
        {
        }
    }
}
