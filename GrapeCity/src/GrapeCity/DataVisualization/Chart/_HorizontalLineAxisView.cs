/*
 * Lays out an axis that runs along the horizontal edge of a plot. Each layout step calls the base
 * step and then shrinks the shared rectangle by the height that step used, advancing its top when
 * that band sits on the near side. Ticks produce vertical grid lines. For ordinal scales it builds
 * one full-height category-value view per data tick, holding the cartesian points whose x scale
 * value equals that tick. The clip rectangle grows to cover visible rotated labels, the unit label
 * and the left and right margins.
 */
using Extensions = GrapeCity.DataVisualization.TypeScript.Extensions;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart{
public class _HorizontalLineAxisView<TCoordinateSystemView> : _BaseLineAxisView<TCoordinateSystemView> where TCoordinateSystemView:ICoordinateSystemView{
public _HorizontalLineAxisView(TCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition):base(coordinateSystemView,axisDefinition){
}
/// <summary>
/// For a cartesian owner the identity hashes "horizontal" plus this view's index among the owner's
/// horizontal axes, so the second horizontal axis hashes "horizontal1" and reordering the axes
/// changes identities.
/// </summary>
protected override string _createIdentityContent(){
if(this._ownerView is ICartesianCoordinateSystemView){
var index = ArrayExtension.indexOf<IAxisView>((this._ownerView as ICartesianCoordinateSystemView)._getHorizontalAxisViews(),this);
return _Util.HashCode("horizontal" + Extensions.toString(index));
}
return base._createIdentityContent();
}
protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint){
return new _VerticalLineGridLineView(this,tick,isMajor,startPoint,endPoint);
}
public override IShape _shape(){
var rectangle = this._rectangle();
return new _RectangleShape(rectangle.center.x,rectangle.center.y,rectangle.width,rectangle.height,0);
}
/// <summary>
/// Removes the axis line's width from the remaining rectangle; with no line view nothing is
/// consumed.
/// </summary>
protected override void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context){
base._layoutLineView(render,rectangle,context);
if(this._lineView==null){
return;
}
var width = this._lineView._getWidth();
rectangle.height -= width;
// At the Near position the consumed band is the top of the rectangle, so the top moves past it;
// otherwise only the height shrinks, leaving the band at the bottom.
if(this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near){
rectangle.top += width;
}
}
protected override void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context){
base._layoutTickViews(render,rectangle,context);
var height = this._measureTicks(render,rectangle.size);
rectangle.height -= height;
if(this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near){
rectangle.top += height;
}
}
/**
 * shrink rectangle
 */
protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context){
base._layoutLabelViews(render,rectangle,context);
// The band is taken from the top only when the axis is Near and labels are not set to Far; labels
// at Far always take it from the bottom.
var isInversed = this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;
var labels = this._labels();
if((Extensions.Equals(labels, GrapeCity.DataVisualization.Options.AxisPosition.Far))){
isInversed=false;
}
// Plain labels use the last entry of the label height list and group labels use all earlier
// entries, so [12, 8, 20] gives labels 20 and group labels 12 + 8 = 20.
var height = ArrayExtension.get<double>(this._axisLabelHeightList, this._axisLabelHeightList.Count - 1);
rectangle.height -= height;
if(isInversed){
rectangle.top += height;
}
}
protected override void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context){
double height = default(double);
int index = default(int);
base._layoutGroupLabelViews(render,rectangle,context);
var isInversed = this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;
var labels = this._labels();
if((Extensions.Equals(labels, GrapeCity.DataVisualization.Options.AxisPosition.Far))){
isInversed=false;
}
height = 0;
index = 0;
while(index < this._axisLabelHeightList.Count - 1){
height += ArrayExtension.get<double>(this._axisLabelHeightList, index);
index = index + 1;
}
rectangle.height -= height;
if(isInversed){
rectangle.top += height;
}
}
protected override void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context){
var unitLabelView = this._unitLabelView();
if(unitLabelView==null){
return;
}
var isInversed = this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;
var labels = this._labels();
if((Extensions.Equals(labels, GrapeCity.DataVisualization.Options.AxisPosition.Far))){
isInversed=false;
}
// The unit label is measured against the remaining size, placed at the bottom edge when not
// inversed or left at the top when inversed, then its height is removed from the rectangle.
var actualRect = rectangle.clone();
var unitLabelSize = unitLabelView._measure(render,actualRect.size).Size;
if(!isInversed){
actualRect.top = rectangle.bottom - unitLabelSize.height;
}
actualRect.height = unitLabelSize.height;
unitLabelView._layout(render,actualRect,context);
rectangle.height -= unitLabelSize.height;
if(isInversed){
rectangle.top += unitLabelSize.height;
}
}
protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale){
var result = new List<ICategoryValueView>();
var plotRect = this._plotRect();
if(plotRect==null){
return result;
}
double categoryWidth;
// The category span is the nice range of the scale; if that is zero or negative, the data tick
// count is used instead, and with no ticks no views are made.
categoryWidth = scale.niceMax() - scale.niceMin();
if(categoryWidth<=0){
if(scale._dataTicks().Count<=0){
return result;
}
categoryWidth = scale._dataTicks().Count;
}
var y = plotRect.top;
var height = plotRect.height;
// Each view gets a TickPointCollector whose callback is created once and reused across all plot
// views, so points from every plot whose x matches the tick end up in one list.
foreach(var tick in scale._dataTicks()){
var collector = new TickPointCollector();
collector.Tick = tick;
var value = scale.value(collector.Tick);
if(!value.HasValue){
continue;
}
if(Functions.isNaN(value)){
continue;
}
// With a plot 400 wide and a span of 4, each category is 100 wide; a tick value of 150, used here
// as a horizontal coordinate, gives x = 100.
var valueWidth = plotRect.width / categoryWidth;
var x = value.Value - valueWidth / 2;
var valueType = this._itemValue(collector.Tick);
collector.Points = new List<IPointView>();
var plotViews = this._getCoordinateSystemView()._getPlotViews();
if(plotViews!=null){
var index = 0;
while(index < plotViews.Length){
var plotView = plotViews[index];
if(collector.Callback==null){
collector.Callback = new ITraverseViewCallBack<IPointView,ITraverseContext>(collector.CollectPoint);
}
plotView._traversePointView<ITraverseContext>(collector.Callback,null);
index = index + 1;
}
}
// Clips the category to the axis rectangle: with left 0, x = -20 and width 100, the width becomes
// 80 and x becomes 0; an overhang past the right edge is cut the same way.
if(x<this._rectangle().left){
valueWidth -= this._rectangle().left - x;
x = this._rectangle().left;
}
var right = this._rectangle().left + this._rectangle().width;
if(x + valueWidth > right){
valueWidth = right - x;
}
var shape = new _RectangleShape(x+valueWidth/2,y+height/2,valueWidth,height,0);
var categoryValueView = new _HorizontalCartesianCategoryValueView(valueType,this,collector.Points,shape,value.Value);
categoryValueView._setTick(collector.Tick);
ArrayExtension.push<ICategoryValueView>(result,new ICategoryValueView[]{categoryValueView});
}
return result;
}
/// <summary>
/// Relayout divides the plot width by the number of existing views rather than by the scale range,
/// and reuses each view's stored tick.
/// </summary>
protected override void _layoutCategoryValueView(){
if(this.___categoryValueViews==null){
return;
}
if(this.___categoryValueViews.Count>0){
var scaleModel = this._scaleModel;
var y = this._plotRect().top;
var width = this._plotRect().width / this.___categoryValueViews.Count;
var height = this._plotRect().height;
foreach(var view in this.___categoryValueViews){
var tick = view._getTick();
var value = scaleModel._value(tick);
if(!value.HasValue){
continue;
}
if(Functions.isNaN(value)){
continue;
}
// (value - width/2) + width/2 equals value, so each shape is centred on the tick value and spans
// the full plot height.
var shape = new _RectangleShape((value.Value-(width/2)) + width / 2, y+height/2, width, height, 0);
view._layout(shape);
}
}
return;
}
/// <summary>
/// Where the base margin reaches past the axis rectangle on the left or right, the overhang is
/// recorded as the left or right margin that the clip rectangle later adds.
/// </summary>
protected override IRectangle _setMargin(){
var margin = base._setMargin();
if(margin.left<this._rectangle().left){
this._setLeftMargin(this._rectangle().left-margin.left);
}
if(margin.right > this._rectangle().right){
this._setRightMargin(margin.right-this._rectangle().right);
}
return margin;
}
protected override IRectangle _getClipRectangle(){
var result = base._getClipRectangle();
var originValue = this._getAcutalOrigin();
var viewPosition = this.getViewPosition();
var labelPosition = this.getLabelPosition();
// When there is no actual origin or labels are None, and the view and label positions match, only
// the margins are added.
if((!originValue.HasValue || this._labels() == GrapeCity.DataVisualization.Options.AxisPosition.None) && viewPosition == labelPosition){
result.left -= this._getLeftMargin();
result.width += this._getLeftMargin()+this._getRightMargin();
return result;
}
// Each visible label adds the axis-aligned bounding box of its rotated rectangle, found from the
// min and max of its four corners.
foreach(var labelView in this._labelViews()){
if(labelView._isVisible() && this._labels() != GrapeCity.DataVisualization.Options.AxisPosition.None){
var rotatedRect=labelView._getRotatedRectangle();
var labelleft=Math.Min(rotatedRect.leftTop.x,rotatedRect.rightTop.x,rotatedRect.rightBottom.x,rotatedRect.leftBottom.x);
var labelright=Math.Max(rotatedRect.leftTop.x,rotatedRect.rightTop.x,rotatedRect.rightBottom.x,rotatedRect.leftBottom.x);
var labeltop=Math.Min(rotatedRect.leftTop.y,rotatedRect.rightTop.y,rotatedRect.rightBottom.y,rotatedRect.leftBottom.y);
var labelbottom=Math.Max(rotatedRect.leftTop.y,rotatedRect.rightTop.y,rotatedRect.rightBottom.y,rotatedRect.leftBottom.y);
result=_RectangleUtility._unionOfRectangles(new IRectangle[]{result,new Rect(labelleft,labeltop,labelright-labelleft,labelbottom-labeltop)});
}
}
var unitLabelView = this._unitLabelView();
if(!((unitLabelView==null))){
if(unitLabelView._isVisible()){
var unitpadding=unitLabelView._getOption().textStyle.padding;
var unitRotatedRect=unitLabelView._getRotatedRectangle();
var left=Math.Min(unitRotatedRect.leftTop.x,unitRotatedRect.rightTop.x,unitRotatedRect.rightBottom.x,unitRotatedRect.leftBottom.x);
var right=Math.Max(unitRotatedRect.leftTop.x,unitRotatedRect.rightTop.x,unitRotatedRect.rightBottom.x,unitRotatedRect.leftBottom.x);
var top=Math.Min(unitRotatedRect.leftTop.y,unitRotatedRect.rightTop.y,unitRotatedRect.rightBottom.y,unitRotatedRect.leftBottom.y);
var bottom=Math.Max(unitRotatedRect.leftTop.y,unitRotatedRect.rightTop.y,unitRotatedRect.rightBottom.y,unitRotatedRect.leftBottom.y);
var unitLabelRect = new Rect(left,top,(right-left),(bottom-top));
// Unit label padding is added on the left and right for a vertical orientation and on the top and
// bottom for a horizontal one; no padding adds nothing.
switch(this._orientation()){
case Orientation.Vertical:
{
unitLabelRect.left -= unitpadding==null?0d:(double)unitpadding.left.value;
unitLabelRect.width += unitpadding==null?0d:(double)unitpadding.left.value+unitpadding.right.value;
break;
}
case Orientation.Horizontal:
{
unitLabelRect.top -= unitpadding==null?0d:(double)unitpadding.top.value;
unitLabelRect.height += unitpadding==null?0d:(double)unitpadding.top.value+unitpadding.bottom.value;
break;
}
default:
{
break;
}
}
result = _RectangleUtility._unionOfRectangles(new IRectangle[]{result,unitLabelRect});
}
}
result.left -= this._getLeftMargin();
result.width += this._getLeftMargin()+this._getRightMargin();
return result;
}
/// <summary>
/// Per-tick state for the point traversal: the tick, the list that matching points are pushed onto,
/// and the cached callback.
/// </summary>
private sealed class TickPointCollector{
public double Tick;
public List<IPointView> Points;
public ITraverseViewCallBack<IPointView,ITraverseContext> Callback;
/// <summary>
/// Non-cartesian point views are skipped; a point matches only when its x scale value equals Tick
/// exactly as a double.
/// </summary>
internal void CollectPoint(IPointView view, ITraverseContext context){
if(!(view is ICartesianPointView)){
return;
}
var pointView = view as ICartesianPointView;
var xValue = pointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(pointView);
if(xValue == this.Tick){
ArrayExtension.push<IPointView>(this.Points,new IPointView[]{view});
}
}
}
}
}
