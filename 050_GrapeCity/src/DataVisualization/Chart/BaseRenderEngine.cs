/*
 * Builds a tree of drawing elements from immediate-style calls and draws it later in one pass.
 * beginRender creates a root surface and makes it the current parent. Each draw call appends an
 * element under that parent, and startGroup/endGroup move the parent down and back up the tree.
 * endRender hands the finished tree to the subclass's render API. Style properties are stored on
 * the engine itself, passed to every element it creates, and each setter calls an overridable
 * change hook.
 */
using System.Collections.Generic;
using System;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Common;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Base render engine.
    /// </summary>
    public abstract class BaseRenderEngine : IRenderEngine, IStyle {
        /// <summary>
        /// Tolerance used by _isSameValue; two values closer than this count as equal.
        /// </summary>
        protected readonly double _epsilon;
        protected readonly double _defaultOpacity;
        protected readonly double _defaultStrokeWidth;
        /// <summary>
        /// Node that new elements are appended to. It stays null until beginRender runs, so every
        /// draw or group call before that throws AssertError.
        /// </summary>
        protected IRenderEngineElementParent _currentRenderElementParent;

        public BaseRenderEngine()
        {
            _epsilon = 0.001;
            _defaultOpacity = 1;
            _defaultStrokeWidth = 1;

            // Fields are assigned directly rather than through the properties, so no change hook
            // fires during construction. Only stroke width and font family start with values; the
            // other styles start unset.
            this._fillOpacity = null;
            this._fill = null;
            this._strokeOpacity = null;
            this._stroke = null;
            this._strokeWidth = _defaultStrokeWidth;
            this._scalingStroke = null;
            this._strokeDasharray = null;
            this._fontSize = null;
            // _defaultFontFamily is virtual, so a subclass override runs here, before the
            // subclass's own constructor body has run.
            this._fontFamily = _defaultFontFamily();
            // The default name is kept separately because the fontFamily setter uses it to check
            // for and append the default families.
            this._defaultFontFamilyName = _defaultFontFamily();
            this._fontWeight = null;
            this._fontStyle = null;
            this._textOpacity = null;
            this._textFill = null;
            this._textOverline = null;
            this._textLineThrough = null;
            this._textUnderline = null;
            this._textWritingMode = null;

            this._surfaceRenderEngineElement = null;
            _currentRenderElementParent = null;
        }

        #region IRenderEngine Members

        /// <summary>
        /// Must be called first. It replaces any earlier tree with a fresh root, so elements drawn
        /// in a previous pass are dropped.
        /// </summary>
        public virtual void beginRender()
        {
            this._surfaceRenderEngineElement = this._createRootElement();
            this._currentRenderElementParent = this._surfaceRenderEngineElement;

        }

        /// <summary>
        /// Draws the whole tree at once through the subclass's render API. Nothing happens if
        /// beginRender was never called.
        /// </summary>
        public virtual void endRender()
        {
            if (this._surfaceRenderEngineElement != null) {
                this._surfaceRenderEngineElement.draw(this._renderEngineApi());
            }
        }

        /// <summary>
        /// Sizes the root surface, which _createRootElement creates at 0 by 0. Calling this before
        /// beginRender throws.
        /// </summary>
        public virtual void setViewportSize(double width, double height)
        {
            if(this._surfaceRenderEngineElement == null) {
                throw new AssertError(ErrorCode.Unknown);
            }
            this._surfaceRenderEngineElement.width = width;
            this._surfaceRenderEngineElement.height = height;
        }

        /// <summary>
        /// Adds a group under the current parent and makes it the new parent. Later draws nest
        /// inside it until the matching endGroup.
        /// </summary>
        public virtual void startGroup(string className = null, IRegion clipping = null, IMatrix transform = null)
        {
            if(this._currentRenderElementParent != null) {
                var groupElement = new _GroupRenderEngineElement(this._currentRenderElementParent, className, clipping, transform);
                this._currentRenderElementParent.children.push(groupElement);
                this._currentRenderElementParent = groupElement;
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Climbs one level to the current parent's parent. Calls must pair with startGroup, or
        /// later elements land in the wrong group.
        /// </summary>
        public virtual void endGroup()
        {
            if (this._currentRenderElementParent != null) {
                this._currentRenderElementParent = this._currentRenderElementParent.parent;
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Each draw method follows the same pattern. It creates an element under the current
        /// parent and passes this engine as its style source, together with the call's own clipping
        /// and transform. It throws if no parent is set.
        /// </summary>
        public virtual void drawString(string s, double x, double y, IRegion clipping = null, IMatrix transform = null)
        {
            if (this._currentRenderElementParent != null) {
                var textElement = new _TextRenderEngineElement(this._currentRenderElementParent, s, x, y, this, clipping, transform);
                this._currentRenderElementParent.children.push(textElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        public virtual void drawPath(IPath path, Options.PathFillType fillType, Options.LineCap lineCap, Options.LineJoin lineJoin, IRegion clipping = null, IMatrix transform = null)
        {
            if(this._currentRenderElementParent != null) {
                var pathElement = new _PathRenderEngineElement(this._currentRenderElementParent, path, fillType, lineCap, lineJoin, this, clipping, transform);
                this._currentRenderElementParent.children.push(pathElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        public virtual void drawRect(double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null)
        {
            if (this._currentRenderElementParent != null) {
                var rectRenderElement = new _RectangleRenderEngineElement(this._currentRenderElementParent, left, top, width, height, this, clipping, transform);
                this._currentRenderElementParent.children.push(rectRenderElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        public virtual void drawLine(double x1, double y1, double x2, double y2, IRegion clipping = null, IMatrix transform = null)
        {
            if(this._currentRenderElementParent != null) {
                var lineElement = new _LineRenderEngineElement(this._currentRenderElementParent, x1, y1, x2, y2, this, clipping, transform);
                this._currentRenderElementParent.children.push(lineElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// xs and ys are parallel lists of point coordinates, with the i-th x paired with the i-th
        /// y.
        /// </summary>
        public virtual void drawLines(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null)
        {
            if(this._currentRenderElementParent != null) {
                var linesElement = new _LinesRenderEngineElement(this._currentRenderElementParent, xs, ys, this, clipping, transform);
                this._currentRenderElementParent.children.push(linesElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Takes the same parallel coordinate lists as drawLines, but builds a polygon element from
        /// them.
        /// </summary>
        public virtual void drawPolygon(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null)
        {
            if(this._currentRenderElementParent != null) {
                var polygonElement = new _PolygonRenderEngineElement(this._currentRenderElementParent, xs, ys, this, clipping, transform);
                this._currentRenderElementParent.children.push(polygonElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        public virtual void drawEllipse(double cx, double cy, double rx, double ry, IRegion clipping = null, IMatrix transform = null)
        {
            if (this._currentRenderElementParent != null) {
                var ellipseElement = new _EllipseRenderEngineElement(this._currentRenderElementParent, cx, cy, rx, ry, this, clipping, transform);
                this._currentRenderElementParent.children.push(ellipseElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }

        public virtual void drawImage(IImageInfo image, double left, double top, double width, double height, IRegion clipping = null, IMatrix transform = null)
        {
            if (this._currentRenderElementParent != null) {
                var imageElement = new _ImageRenderEngineElement(this._currentRenderElementParent, image, left, top, width, height, this, clipping, transform);
                this._currentRenderElementParent.children.push(imageElement);
            }
            else {
                throw new AssertError(ErrorCode.Unknown);
            }
        }
        #endregion

        #region ISize
        /// <summary>
        /// Subclasses measure text themselves, since only they know how text is drawn.
        /// </summary>
        public abstract ISize measureString(string s);

        #endregion

        #region IStyle
        /// <summary>
        /// Each style setter stores the value first and then calls its hook, so an override reads
        /// the new value. The hook fires even when the value is unchanged.
        /// </summary>
        double? _fillOpacity;
        public double? fillOpacity {
            get => this._fillOpacity; 
            set {
                this._fillOpacity = value;
                this._onFillOpacityChanged();
            }
        }

        IColor _fill;
        public IColor fill {
            get => this._fill;
            set {
                this._fill = value;
                this._onFillChanged();
            }
        }

        double? _strokeOpacity;
        public double? strokeOpacity {
            get => this._strokeOpacity;
            set {
                this._strokeOpacity = value;
                this._onStrokeOpacityChanged();
            }
        }

        IColor _stroke;
        public IColor stroke {
            get => this._stroke;
            set {
                this._stroke = value;
                this._onStrokeChanged();
            }
        }

        double? _strokeWidth;
        public double? strokeWidth {
            get => this._strokeWidth;
            set {
                this._strokeWidth = value;
                this._onStrokeWidthChanged();
            }
        }
        string _strokeDasharray;
        public string strokeDasharray {
            get => this._strokeDasharray;
            set {
                this._strokeDasharray = value;
                this._onStrokeDasharrayChanged();
            }
        }

        bool? _scalingStroke;
        public bool? scalingStroke {
            get => this._scalingStroke;
            set {
                this._scalingStroke = value;
                this._onScalingStrokeChanged();
            }
        }

        /// <summary>
        /// Every stored family list ends with the default families.
        /// </summary>
        string _fontFamily;
        public string fontFamily {
            get => this._fontFamily;
            set {
                // Setting null or the currently stored value does nothing, and no hook fires.
                if(value != null && value != this._fontFamily) {
                    // A value that already contains the default name is kept as given.
                    if(value.indexOf(this._defaultFontFamilyName) >= 0) {
                        this._fontFamily = value;
                    }
                    else if(String.IsNullOrEmpty(value)) {
                        this._fontFamily = this._defaultFontFamilyName;
                    }
                    else {
                        // Otherwise the default families are appended. For example, with a default
                        // of "A,B", setting "C" stores "C,A,B". Setting "C" again still compares
                        // unequal to the stored "C,A,B", so it recomputes "C,A,B" and fires the
                        // hook again.
                        var families = value.split(",").concat(this._defaultFontFamilyName.split(","));
                        this._fontFamily = families.join(",");
                    }
                    this._onFontFamilyChanged();
                }
            }
        }

        string _fontSize;
        public string fontSize {
            get => this._fontSize;
            set {
                this._fontSize = value;
                this._onFontSizeChanged();
            }
        }

        string _fontWeight;
        public string fontWeight {
            get => this._fontWeight;
            set {
                this._fontWeight = value;
                this._onFontWeightChanged();
            }
        }

        FontStyle? _fontStyle;
        public FontStyle? fontStyle {
            get => this._fontStyle;
            set {
                this._fontStyle = value;
                this._onFontStyleChanged();
            }
        }

        double? _textOpacity;
        public double? textOpacity {
            get => this._textOpacity;
            set {
                this._textOpacity = value;
                this._onTextOpacityChanged();
            }
        }

        string _textFill;
        public string textFill {
            get => this._textFill;
            set {
                this._textFill = value;
                this._onTextFillChanged();
            }
        }

        bool? _textOverline;
        public bool? textOverline {
            get => this._textOverline;
            set {
                this._textOverline = value;
                this._onTextOverlineChanged();
            }
        }

        bool? _textLineThrough;
        public bool? textLineThrough {
            get => this._textLineThrough;
            set {
                this._textLineThrough = value;
                this._onTextLineThroughChanged();
            }
        }

        bool? _textUnderline;
        public bool? textUnderline {
            get => this._textUnderline;
            set {
                this._textUnderline = value;
                this._onTextUnderlineChanged();
            }
        }

        TextWritingMode? _textWritingMode;
        public TextWritingMode? textWritingMode {
            get => this._textWritingMode;
            set {
                this._textWritingMode = value;
                this._onWritingModeChanged();
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// Supplies the API that endRender passes to the root element's draw.
        /// </summary>
        protected abstract IRenderEngineApi _renderEngineApi();

        readonly string _defaultFontFamilyName;
        ISurfaceRenderEngineElement _surfaceRenderEngineElement;

        /// <summary>
        /// Subclasses can override this to supply their own root surface. It is created at 0 by 0
        /// until setViewportSize sizes it.
        /// </summary>
        protected virtual ISurfaceRenderEngineElement _createRootElement()
        {
            return new _SurfaceRenderEngineElement(0, 0);
        }

        protected virtual string _defaultFontFamily()
        {
            return _SystemUtility.DefaultFontFamily();
        }

        /// <summary>
        /// Compares every value, including the first, against the first one rather than pairwise.
        /// This means [0, 0.0009, -0.0009] returns true even though the last two differ by 0.0018.
        /// [1, 1.002] returns false because 0.002 exceeds 0.001. The list needs at least one value,
        /// since the first is read before the loop.
        /// </summary>
        protected bool _isSameValue(List<double> values)
        {
            var v = values.get(0);
            foreach (var value in values) {
                if(TypeScript.Math.abs(value - v) > this._epsilon) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The change hooks are empty by default. A subclass overrides the ones it needs to react
        /// to style changes, for example to update its own drawing state.
        /// </summary>
        protected virtual void _onFillOpacityChanged()
        {
        }

        protected virtual void _onFillChanged()
        {
        }

        protected virtual void _onStrokeOpacityChanged()
        {
        }

        protected virtual void _onStrokeChanged()
        {
        }

        protected virtual void _onStrokeWidthChanged()
        {
        }

        protected virtual void _onStrokeDasharrayChanged()
        {
        }

        protected virtual void _onScalingStrokeChanged()
        {
        }

        protected virtual void _onFontFamilyChanged()
        {
        }

        protected virtual void _onFontSizeChanged()
        {
        }

        protected virtual void _onFontWeightChanged()
        {
        }

        protected virtual void _onFontStyleChanged()
        {
        }

        protected virtual void _onTextOpacityChanged()
        {
        }

        protected virtual void _onTextFillChanged()
        {
        }

        protected virtual void _onTextOverlineChanged()
        {
        }

        protected virtual void _onTextLineThroughChanged()
        {
        }

        protected virtual void _onTextUnderlineChanged()
        {
        }

        protected virtual void _onWritingModeChanged()
        {
        }

        #endregion
    }
}
