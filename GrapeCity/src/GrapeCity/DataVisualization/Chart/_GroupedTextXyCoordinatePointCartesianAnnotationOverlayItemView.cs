/*
 * Builds text annotations that are grouped under a host text item and tied to its attachment
 * manager and parent view. Each item makes a rectangle-box text/symbol annotation from the
 * text-group overlay option, then fills in its text, symbol and layered style. It lays out its
 * rectangle from the host's inner and outer rotated rectangles. The two concrete classes below add
 * only an identity hash; the second one extends a different base class.
 */
namespace GrapeCity.DataVisualization.Chart {
public  abstract class _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView: _XyCoordinateValueCartesianAnnotationOverlayItemView, IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView, IInnerAndOutterRotateRectLayouter, ITextGroupOverlayItemModel  {
 private readonly  ITextXyCoordinateValueCartesianAnnotationOverlayItemView _hostItemView;
 private IStyle  _baseStyle;
public  _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ITextXyCoordinateValueCartesianAnnotationOverlayItemView hostItemView): base(overlayView, overlayGroupView){
this._hostItemView=hostItemView;
}
/// <summary>
/// Reads and writes go to the annotation, so this is usable only once the annotation exists and is
/// a rectangle-box text annotation.
/// </summary>
public GrapeCity.DataVisualization.Options.ITextPlotTextSymbolOption symbol{
get {
return this._rectangleBoxTextSymbolAnnotation().symbol;
}
set {
this._rectangleBoxTextSymbolAnnotation().symbol=value;
}
}
public string text{
get {
// The option's text is passed to the inner-property lookup, and the result is turned into a string
// or null.
return _AnyTypeUtility._toStringOrNull(this._innerProperty("text", this._option().text, false));
}
}
public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle{
get {
// Returns null when no inner text style is set. Otherwise each read deep-copies it into a new
// option object, so editing the result changes nothing stored.
var  innerStyle=this._innerProperty("textStyle", null, false);
if (innerStyle==null){
return null;
}
var  option=new GrapeCity.DataVisualization.Options._TextStyleOption(default(System.Nullable<System.Text.Json.JsonElement>), false);
_Util.deepAssign(option, innerStyle);
return option;
}
}
public _RectangleBoxTextSymbolAnnotation _rectangleBoxTextSymbolAnnotation() {
return this._annotation as _RectangleBoxTextSymbolAnnotation;
}
public GrapeCity.DataVisualization.Options.ITextGroupOverlayOption _option() {
return this._getAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()as GrapeCity.DataVisualization.Options.ITextGroupOverlayOption;
}
 /// <summary>
 /// With no host this returns false and nothing is bound. On success the item takes the host's
 /// parent view as its own.
 /// </summary>
 private bool  _bindHostItemView() {
if (this._hostItemView==null){
return false;
}
 AttachmentAgentManager  manager=this._hostItemView._hostAttachmentManager();
 bool  bound=this._bindAttachmentManager(manager, "Host");
if (bound){
this.___parentView=this._hostItemView._getParentView();
}
return bound;
}
public  override  void _bindCoordinateValue(ICoordinateValue coordinateValue) {
// The coordinate value is ignored, because binding always goes through the host item.
this._bindHostItemView();
}
public  override  void _bindPointView(ICartesianPointView pointView) {
// The item joins the point's overlay item list only after it has bound to the host.
if (this._bindHostItemView()){
GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IOverlayItemView>(pointView._overlayItemViews(), new IOverlayItemView[]{this});
}
}
protected  override  Chart.IAnnotation _createAnnotation() {
// The option's textStyle must be non-null here, since its overflow and alignment are read
// directly.
return new _RectangleBoxTextSymbolAnnotation(null, null, this._option().position, this._option().placement, this._option().textStyle.overflow, this._option().textStyle.alignment){rotate=this._option().angle,symbol=this._option().symbol,fixedWidth=this._option().width,};
}
public  override  void initialize() {
base.initialize();
// The symbol is set again after base initialization, when the annotation created above is in
// place.
this._rectangleBoxTextSymbolAnnotation().symbol=this._option().symbol;
}
protected  override  void _customizeAnnotation(Chart.IAnnotation annotation) {
 _RectangleBoxTextSymbolAnnotation  textAnnotation = annotation as _RectangleBoxTextSymbolAnnotation;
 string  textValue = this.text;
// Expression text is evaluated. Any other text has bound values resolved against the parent.
if (_OverlayExpression._isExcelExpression(textValue)){
textAnnotation._text(this._parseExcelExpression(textValue));
}
else{
textAnnotation._text(AnnotationLib._parseTextBoundValues(this.parent, textValue));
}
}
public  override  void _runConditionalFormatRules() {
base._runConditionalFormatRules();
 _RectangleBoxTextSymbolAnnotation  textAnnotation=this._rectangleBoxTextSymbolAnnotation();
// With no proxy, or no result for "symbol", the symbol is left unchanged. A null value clears it,
// and any other value is merged into the existing symbol.
if (this._proxy()==null){
return;
}
 PropertyValueResult  result=this._proxy().GetValue("symbol", true);
if (result==null){
return;
}
if (result.value!=null){
_Util.deepAssign(textAnnotation.symbol, result.value);
}
else{
textAnnotation.symbol=null;
}
}
protected  override  void _beforeAnnotationLayout() {
// Caps the text width at the plot rectangle's width before layout.
this._rectangleBoxTextSymbolAnnotation().maxWidth=this._ownerView._getPlotView()._rectangle().width;
}
 private IStyle  _getBaseStyle() {
// Built once and cached, so the option style is applied on first use only.
if (this._baseStyle==null){
this._baseStyle=_StyleUtility._buildStyle(null, "none", null, "#666666", 0.0, null, null);
_OptionUtility._applyOverlayStyleOption(this._baseStyle, this._option().style);
}
return this._baseStyle;
}
protected  override  void _customizeAnnotationStyle(Chart.IAnnotation annotation) {
 // Clones the cached base so it is never changed. Later steps override earlier ones: black text
 // fill, then item style, then option textStyle, then the per-item textStyle.
 IStyle  annotationStyle=_StyleCloneMaker._styleCloneMaker._cloneOf(this._getBaseStyle());
annotationStyle.textFill="#000000";
_StyleUtility._applyAllStyle(annotationStyle, this.style);
_OptionUtility._applyTextStyleOption(annotationStyle, this._option().textStyle);
_OptionUtility._applyTextStyleOption(annotationStyle, this.textStyle);
annotation._applyCustomStyle(annotationStyle);
}
public _RectangleShape layoutWithInnerAndOutterRotateRect(_RectangleShape inner, _RectangleShape outter) {
 GrapeCity.DataVisualization.Options.ITextGroupOverlayOption  option=this._option();
return this._layoutRectangle(option.hAlign, option.vAlign, option.groupAlign, option.placement, inner, outter);
}
 private _RectangleShape  _layoutRectangle(GrapeCity.DataVisualization.Options.AnnotationAlign hAlign, GrapeCity.DataVisualization.Options.AnnotationAlign vAlign, System.Nullable<GrapeCity.DataVisualization.Options.AnnotationAlign> groupAlign, GrapeCity.DataVisualization.Options.Placement placement, _RectangleShape inner, _RectangleShape outter) {
 _RectangleBoxTextSymbolAnnotation  textAnnotation=this._rectangleBoxTextSymbolAnnotation();
// With a group alignment the item fills the whole outer rectangle and only hAlign is set. The
// value comes from groupAlign, with hAlign as a fallback.
if (groupAlign.HasValue){
textAnnotation.hAlign=_NativeExtension._toNonNullEnum<GrapeCity.DataVisualization.Options.AnnotationAlign>(groupAlign, hAlign);
return outter.clone() as _RectangleShape;
}
 IPoint  center=inner.center;
 IPoint  outterCenter=outter.center;
 ISize  size=inner.size;
 ISize  outterSize=outter.size;
 // Offset between the two centers, used to slide the inner center along one axis below.
 Vector  offset=Vector.pointSub(center, outterCenter);
textAnnotation.hAlign=hAlign;
textAnnotation.vAlign=vAlign;
switch (placement) {
 case GrapeCity.DataVisualization.Options.Placement.Auto:
 case GrapeCity.DataVisualization.Options.Placement.Top:
 case GrapeCity.DataVisualization.Options.Placement.Bottom: {
// Height comes from the outer rectangle, while width and angle stay as in the inner one. The
// center moves along the inner's unit vertical axis by the offset's projection on it, so a 20-unit
// gap along that axis gives a shift of 20.
size.height=outterSize.height;
 Vector  vertical=Vector.pointSub(inner.leftTop, inner.leftBottom).standard(1);
center=Vector.endPoint(center, vertical, offset.dot(vertical));
break;
}
 case GrapeCity.DataVisualization.Options.Placement.Left:
 case GrapeCity.DataVisualization.Options.Placement.Right: {
// Same as above, with width taken from the outer rectangle and the shift along the inner's
// horizontal axis.
size.width=outterSize.width;
 Vector  horizontal=Vector.pointSub(inner.leftTop, inner.rightTop).standard(1);
center=Vector.endPoint(center, horizontal, offset.dot(horizontal));
break;
}
}
// Placements with no case here keep the inner center and size unchanged.
return new _RectangleShape(center.x, center.y, size.width, size.height, inner.angle);
}
public  override  Chart.IQueryInterface queryInterface(string name) {
// This item answers for the layouter interface itself. It asks the annotation next and the base
// class last.
if (name=="IInnerAndOutterRotateRectLayouter"){
return this;
}
 Chart.IQueryInterface  result=this._rectangleBoxTextSymbolAnnotation().queryInterface(name);
if (result!=null){
return result;
}
return base.queryInterface(name);
}
}
}
namespace GrapeCity.DataVisualization.Chart {
public  class _GroupedTextXyPointCartesianAnnotationOverlayItemView: _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView  {
protected  readonly  ICartesianPointView  _pointView;
public  _GroupedTextXyPointCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView, ITextXyCoordinateValueCartesianAnnotationOverlayItemView hostItemView): base(overlayView, overlayGroupView, hostItemView){
this._pointView=pointView;
}
protected  override  string _createIdentityContent() {
// Identity is the hash of the point view id followed by the owner id.
return _Util.HashCode("overlay-item"+this._pointView._id()+this._ownerView._id());
}
}
public  class _TextXyCoordinateValueAnnotationOverlayItemView: _TextXyCoordinatePointAnnotationOverlayItemView  {
public  _TextXyCoordinateValueAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, string groupName): base(overlayView, overlayGroupView, groupName){
}
protected  override  string _createIdentityContent() {
// The identity includes the owner's item count when this runs, so it depends on how many items
// exist at that moment.
return _Util.HashCode("overlay-item"+this._ownerView._id()+this._ownerView._getAnnotationOverlayItemViews().Count);
}
}
}
