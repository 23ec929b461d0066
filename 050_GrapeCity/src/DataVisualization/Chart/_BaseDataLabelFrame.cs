/*
 * Draws a data label as an anchored annotation whose text comes from a delegate and whose bounds
 * are a rectangle derived from the current matrix. Layout runs the base layout, drops the cached
 * shape key and rebuilds the connecting-line style, which turns the line on when a line style
 * option was supplied. The rectangle is cached per matrix, so position, shape and hit testing
 * reuse it until the matrix values change. Rendering stops early when there is no attachment
 * agent, the context disables labels or the label is hidden. Callers can read and set an overlap
 * flag, and translating moves the connection point before laying out again.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public abstract partial class _BaseDataLabelFrame<T>:_TemplateAnnotation<T>,IDataLabelFrame,IDataLabelView,IOverlapLabelView,ILabelView,IView,IQueryInterface,IViewModel,IModel,IDataLabelModel where T: ILabelShapePrototype {
        private IStyle _connectLineStyle;
        private bool _overlap;
        private readonly ILineStyleOption _lineStyleOption;
        private readonly LabelGetter _labelGetter;
        protected readonly IView _ownerView;
        private string _matrixKey;
        private _RectangleShape _cachedShape;
        private IMatrix _transformMatrix;
        private bool _visibleValue;
        private int _zLevelValue;
        private int _zIndexValue;

        /// <summary>
        /// Passes null for all three base arguments. The label starts visible, untransformed, at
        /// z-level and z-index 0, with the overlap flag cleared.
        /// </summary>
        public _BaseDataLabelFrame(IView ownerView,LabelGetter labelGetter,ILineStyleOption lineOpion):base(null,null,null){
                    this._overlap = false;
                    _visible = true;
                    _transform = null;
                    _zLevel = 0;
                    _zIndex = 0;
                    _ownerView = ownerView;
                    this._labelGetter = labelGetter;
                    this._lineStyleOption = lineOpion;
        }
        /// <summary>
        /// An explicit cast, so content of another type throws InvalidCastException while null
        /// content returns null.
        /// </summary>
        public ILabelShapePrototype _labelShape(){
                    return (ILabelShapePrototype)_getContent();
        }
        public IPoint _lineStart(){
                    return _start;
        }
        /// <summary>
        /// Null until a matrix exists, because it reads the cached rectangle's center.
        /// </summary>
        public IPoint position{get{
                    var rectangleShape=_rectangleShape();
                    if(rectangleShape!=null){
                        return rectangleShape.center;
                    }
                    return null;
            }
        }
        public string text{get{
                    return this._labelGetter();
            }
        }
        public virtual IViewModel parent{get{
                    return null;
            }
        }
        public GrapeCity.DataVisualization.Options.ElementType type{get{
                    return ElementType.DataPointLabel;
            }
        }
        /// <summary>
        /// The key is the matrix values joined with no separator. For example, values 1,0,0,1,10,20
        /// give "10011020", and the shape is rebuilt with _toShape only when that string differs
        /// from the stored key.
        /// </summary>
        public _RectangleShape _rectangleShape(){
                    if (_matrix == null) {
                        return null;
                    }
                    var key = _matrixIdentify(_matrix);
                    if (key != this._matrixKey) {
                        this._matrixKey = key;
                        this._cachedShape = _toShape();
                    }
                    return this._cachedShape;
        }
        /// <summary>
        /// Supplies the stroke before the line style option is applied, so any stroke in the option
        /// overrides it. Subclasses override this to give a color.
        /// </summary>
        protected virtual IColor _defaultStrokeColor(){
                    return null;
        }
        /// <summary>
        /// Without an option this returns early and leaves _connectLineStyle as it was.
        /// </summary>
        private void _buildConnectLineStyle(){
                    var lineStyleOption = this._lineStyleOption;
                    if (lineStyleOption == null) {
                        return;
                    }
                    var lineStyle = _StyleUtility._buildStyle();
                    lineStyle.stroke = _defaultStrokeColor();
                    _OptionUtility._applyLineStyleOption(lineStyle, lineStyleOption);
                    _connectLineStyle = lineStyle;
        }
        protected override IStyle _getConnectLineStyle(){
                    return _connectLineStyle;
        }
        /// <summary>
        /// Clearing _matrixKey after _layout forces the next _rectangleShape call to rebuild, even
        /// if the new matrix has the same values. The connecting line is only switched on here and
        /// never switched off.
        /// </summary>
        public virtual void _layoutLabel(IRender render,IRenderContext context){
                    _layout(render,context);
                    this._matrixKey = null;
                    this._buildConnectLineStyle();
                    if (_connectLineStyle != null) {
                        showConnectingLine = true;
                    }
        }
        /// <summary>
        /// Drawing is wrapped in beginTransform/restoreTransform, so the annotation's styles and
        /// transform do not leak into later drawing.
        /// </summary>
        public override void _render(IRender render,IRenderContext context){
                    if (this._attachmentAgent() == null) {
                        return;
                    }
                    if (!context._renderLabel) {
                        return;
                    }
                    if (!_isVisible()) {
                        return;
                    }
                    _beforeRender(render, context);
                    render.beginTransform();
                    _StyleUtility._applyAllStyle(render, _annotationStyle());
                    _applyStyle(render);
                    _renderAnnotation(render, context);
                    render.restoreTransform();
                    _afterRender(render, context);
        }
        /// <summary>
        /// A hit counts only on the caller's current z-level and inside the shape. A prediction,
        /// when given, can still reject the result.
        /// </summary>
        public HitTestResult _hitTest(IPoint point,int currentZLevel,IPrediction<HitTestResult> prediction){
                    if (_zLevel != currentZLevel) {
                        return null;
                    }
                    if (!_contain(point)) {
                        return null;
                    }
                    var result = new HitTestResult(point, this, this, ElementType.DataPointLabel);
                    if (prediction == null) {
                        return result;
                    }
                    if (prediction.predicate(result)) {
                        return result;
                    }
                    return null;
        }
        public bool visible{get{
                    return _visible;
            }set{
                    _visible = value;
            }
        }
        /// <summary>
        /// Produces the cache key that _rectangleShape compares.
        /// </summary>
        public string _matrixIdentify(IMatrix matrix){
                    return ArrayExtension.join(matrix.values, "");
        }
        public bool _getOverlap(){
                    return this._overlap;
        }
        public void _setOverlap(bool value){
                    this._overlap = value;
        }
        /// <summary>
        /// Does nothing without a matrix. Otherwise it shifts the anchored connection point in
        /// place, so dx=3, dy=-2 moves (10,10) to (13,8), and lays out again from that transform
        /// info.
        /// </summary>
        public void _translate(double dx,double dy){
                        if (this._matrix == null) {
                            return;
                        }
                    _AnchoredTransformInfo transform =_getMatrixTransformInfo()as _AnchoredTransformInfo;
                    transform.connectionPoint.x += dx;
                    transform.connectionPoint.y += dy;
                    _layoutWithTransfromInfo(transform);
        }
        /// <summary>
        /// Falls back to a zero-sized rectangle, so callers receive a shape even before layout.
        /// </summary>
        public IShape _shape(){
                    var rectangleShape=this._rectangleShape();
                    if(rectangleShape!=null){
                        return rectangleShape;
                    }
                    return new _RectangleShape(0, 0, 0, 0, 0);
        }
        public IMatrix _transform{get{
                    return this._transformMatrix;
            }set{
                    this._transformMatrix = value;
            }
        }
        public bool _visible{get{
                    return this._visibleValue;
            }set{
                    this._visibleValue = value;
            }
        }
        public int _zLevel{get{
                    return this._zLevelValue;
            }set{
                    this._zLevelValue = value;
            }
        }
        public int _zIndex{get{
                    return this._zIndexValue;
            }set{
                    this._zIndexValue = value;
            }
        }
        public IView _getOwnerView(){
                    return _ownerView;
        }
        public virtual bool _isVisible(){
                    return _visible;
        }
        /// <summary>
        /// Answers "IDataLabelModel" with this label and passes every other name to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name){
                    if(name=="IDataLabelModel"){
                        return this;
                    }
                    return base.queryInterface(name);
        }
    }
}
