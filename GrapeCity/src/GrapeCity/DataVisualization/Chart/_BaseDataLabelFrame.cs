/*
 * Lays out and draws the label of a data point as a template annotation, with an optional line
 * connecting it to its anchor. `_layoutLabel` runs the base layout, clears the cached rectangle
 * key and builds the connect-line style from the line option. The label's rectangle is then
 * rebuilt lazily whenever the annotation matrix values change, and `position`, `_shape` and
 * `_hitTest` all read that rectangle. `_translate` moves the connection point and lays the label
 * out again. `_render` does nothing for a detached, hidden or label-disabled label.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseDataLabelFrame<T> : _TemplateAnnotation<T>, IDataLabelFrame, IDataLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel, IDataLabelModel
        where T : ILabelShapePrototype
    {
        private IStyle _connectLineStyle;
        private bool _overlap;
        private readonly GrapeCity.DataVisualization.Options.ILineStyleOption _lineOption;
        private readonly LabelGetter _labelGetter;
        protected readonly IView _ownerView;
        private string _cachedMatrixId;
        private _RectangleShape _cachedShape;
        private IMatrix _transformMatrix;
        private bool _visibleFlag;
        private int _zLevelValue;
        private int _zIndexValue;
        /// <summary>
        /// Passes null for all three optional base values. The label starts visible, with no
        /// transform, at z level 0 and z index 0. The connect-line style stays unset until
        /// `_layoutLabel` runs.
        /// </summary>
        public _BaseDataLabelFrame(IView ownerView, LabelGetter labelGetter, GrapeCity.DataVisualization.Options.ILineStyleOption lineOpion) : base(default(double?), default(double?), default(double?))
        {
            this._overlap = false;
            _visible = true;
            _transform = null;
            _zLevel = 0;
            _zIndex = 0;
            _ownerView = ownerView;
            this._labelGetter = labelGetter;
            this._lineOption = lineOpion;
        }
        public ILabelShapePrototype _labelShape()
        {
            return (ILabelShapePrototype)_getContent();
        }
        public IPoint _lineStart()
        {
            return _start;
        }
        public IPoint position
        {
            get
            {
                // Returns the center of the cached rectangle, or null while no matrix exists yet.
                var c = _rectangleShape();
                if (c != null)
                {
                    return c.center;
                }
                else
                    return null;
            }
        }
        public string text
        {
            get
            {
                // The text is fetched from the delegate on every read and is not stored.
                return this._labelGetter();
            }
        }
        public virtual IViewModel parent
        {
            get
            {
                return null;
            }
        }
        public GrapeCity.DataVisualization.Options.ElementType ElementKind
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.DataPointLabel;
            }
        }
        /// <summary>
        /// Caches the shape under a key made from the current matrix values. When `_matrix` is null
        /// this returns null. When the key differs from the cached one, the shape is rebuilt with
        /// `_toShape`. For example, values 1,0,0,1,5,7 give the key "100157", and the next call
        /// with the same values reuses the stored shape.
        /// </summary>
        public _RectangleShape _rectangleShape()
        {
            if (_matrix == null)
            {
                return null;
            }
            var b = _matrixIdentify(_matrix);
            if (b != this._cachedMatrixId)
            {
                this._cachedMatrixId = b;
                this._cachedShape = _toShape();
            }
            return this._cachedShape;
        }
        /// <summary>
        /// Subclasses override this to supply the connect line's default stroke. The base default
        /// is null.
        /// </summary>
        protected virtual IColor _defaultStrokeColor()
        {
            return null;
        }
        private void _ensureConnectLineStyle()
        {
            // Without a line option this returns early, leaving any earlier style in place.
            var c = this._lineOption;
            if (c == null)
            {
                return;
            }
            var b = _StyleUtility._buildStyle();
            // The default stroke is set before the option is applied, so the option's settings are
            // layered on top of the subclass default.
            b.stroke = _defaultStrokeColor();
            _OptionUtility._applyLineStyleOption(b, c);
            this._connectLineStyle = b;
        }
        protected override IStyle _getConnectLineStyle()
        {
            return this._connectLineStyle;
        }
        public virtual void _layoutLabel(IRender render, IRenderContext context)
        {
            _layout(render, context);
            // Clearing the key makes the next `_rectangleShape` call rebuild the shape, even if
            // the matrix values equal the previous ones.
            this._cachedMatrixId = null;
            this._ensureConnectLineStyle();
            if (this._connectLineStyle != null)
            {
                // Only ever switches the line on here; it is never set back to false in this
                // class.
                showConnectingLine = true;
            }
        }
        public override void _render(IRender render, IRenderContext context)
        {
            // Skips drawing when the label has no attachment agent, when the context disables
            // labels, or when `_isVisible` (overridable) reports hidden.
            if (this._attachmentAgent() == null || !context._renderLabel || !this._isVisible())
            {
                return;
            }
            this._beforeRender(render, context);
            // The annotation style and then the label's own style are applied only inside this
            // transform bracket. `_afterRender` runs after the bracket has been restored.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _annotationStyle());
            _applyStyle(render);
            _renderAnnotation(render, context);
            render.restoreTransform();
            _afterRender(render, context);
        }
        public HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Matches only labels on the requested z level whose shape contains the point. A null
            // prediction accepts every such result.
            if (this._zLevel != currentZLevel || !this._contain(point))
            {
                return null;
            }
            var result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.DataPointLabel, null);
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }
            return null;
        }
        public bool visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }
        public string _matrixIdentify(IMatrix matrix)
        {
            // Joins the values with no separator to form the cache key compared in
            // `_rectangleShape`.
            return matrix.values.join("");
        }
        public bool _getOverlap()
        {
            return _overlap;
        }
        public void _setOverlap(bool value)
        {
            _overlap = value;
        }
        public void _translate(double dx, double dy)
        {
            // Has no effect until a matrix exists.
            if (_matrix == null)
            {
                return;
            }
            // Assumes the transform info is anchored. The shift moves the connection point, so
            // dx=3 and dy=-2 move (10,20) to (13,18), and layout then re-derives the matrix from
            // it.
            var info = _getMatrixTransformInfo() as _AnchoredTransformInfo;
            info.connectionPoint.x += dx;
            info.connectionPoint.y += dy;
            _layoutWithTransfromInfo(info);
        }
        public IShape _shape()
        {
            // Callers always get a shape; before layout it is a zero-size rectangle at the origin.
            return _rectangleShape() ?? new _RectangleShape(0, 0, 0, 0, 0);
        }
        public IMatrix _transform
        {
            get
            {
                return _transformMatrix;
            }
            set
            {
                _transformMatrix = value;
            }
        }
        public bool _visible
        {
            get
            {
                return _visibleFlag;
            }
            set
            {
                _visibleFlag = value;
            }
        }
        public int _zLevel
        {
            get
            {
                return _zLevelValue;
            }
            set
            {
                _zLevelValue = value;
            }
        }
        public int _zIndex
        {
            get
            {
                return _zIndexValue;
            }
            set
            {
                _zIndexValue = value;
            }
        }
        public IView _getOwnerView()
        {
            return _ownerView;
        }
        public virtual bool _isVisible()
        {
            return _visible;
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Answers the data-label model name with this object and passes every other name to
            // the base class.
            if (name == "IDataLabelModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
