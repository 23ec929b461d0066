/*
 * Lays out the data labels of a pie plot: each visible label is wrapped and given a smart
 * position, and outside labels are then pushed apart along the pie's tangent to stop overlaps.
 * Outside labels are ordered by start angle and treated as a ring, so the first follows the last.
 * Runs of overlapping neighbours are grouped, and every pass spreads each group from its middle
 * label outward. Each pass first stores every label's rectangle so that a failed spread can be
 * undone. Leader lines are added, and then every wrapped label, inside or outside, is laid out
 * from its final rotated rectangle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart{
public class _LibreOfficePiePlotDataLabelViewLayout<TPlotView> : _RadialCartesianPlotDataLabelViewListLayoutPolicy<TPlotView> where TPlotView : IBarCartesianPlotView
{
/// <summary>
/// The plot rectangle read here bounds every label move and gives the pie centre.
/// </summary>
private readonly IRectangle plotRect;public _LibreOfficePiePlotDataLabelViewLayout(TPlotView plotView):base(plotView)
{
this.plotRect=plotView._rectangle();}public override void _layoutDataLabelViewList(IRender render,List<IDataLabelView> labels,IRenderContext context)
{
// Sorting by sweep in descending order gives the largest slices their smart position first; each
// later label is placed against the array of those already placed.
labels=ArrayExtension.sort(labels,(a,b)=>{
return (((IPointDataLabelView)b)._getPointView() as IBarRadialCartesianPointView)._getSweep()-(((IPointDataLabelView)a)._getPointView() as IBarRadialCartesianPointView)._getSweep();
});
var radialBarDataLabelViewExArray=new List<_RadialBarDataLabelViewEx>();foreach(var labelView in labels)
{
var radialBarDataLabelViewEx=this._createContoursForDataLabelView(labelView);if(radialBarDataLabelViewEx!=null){
ArrayExtension.push(radialBarDataLabelViewExArray,new[]{radialBarDataLabelViewEx});
radialBarDataLabelViewEx._setSmartLabelPosition(render,radialBarDataLabelViewExArray);
}
}
var sortedRadialBarDataLabelViewExs=ArrayExtension.sort(ArrayExtension.filter(radialBarDataLabelViewExArray,(labelViewEx=>{
return labelViewEx._getLabelPosition()==LabelPosition.Outside;
})
),(a,b)=>
{
return (a._dataLabelView()._getPointView() as IBarRadialCartesianPointView)._getStartAngle()-(b._dataLabelView()._getPointView() as IBarRadialCartesianPointView)._getStartAngle();
});var diagonal=Math.abs(Math.sqrt(Math.pow(this.plotRect.width,2)+Math.pow(this.plotRect.height,2)));if(diagonal<=1){
return;
}
var labelViewLists=this._divideIntoGroups(sortedRadialBarDataLabelViewExs);var maxRatio=100;
// The pass count is tested after each pass, so two or more outside labels get 101 passes. Fewer
// than two get one pass, which returns false.
while(this._layoutLabelsBetweenX(this.plotRect,labelViewLists,sortedRadialBarDataLabelViewExs)&&maxRatio>0)
{
maxRatio--;
}
foreach(var sortedRadialBarDataLabelViewEx in sortedRadialBarDataLabelViewExs)
{
var rotatedRectangle=sortedRadialBarDataLabelViewEx._getRotatedRectangle();var boundRectangle=rotatedRectangle.getBoundRectangle();var startPoint=sortedRadialBarDataLabelViewEx._startPoint;
var endX=rotatedRectangle.center.x;var endY=rotatedRectangle.center.y;
// The line ends on the side of the label's bounding box that faces the start point; the other
// coordinate stays at the centre. A start point inside the box leaves the end at the centre, so no
// line is set.
if(startPoint.x<=boundRectangle.left)
{
endX=boundRectangle.left;
}else if(startPoint.x>=boundRectangle.right)
{
endX=boundRectangle.right;
}else if(startPoint.y<=boundRectangle.top)
{
endY=boundRectangle.top;
}else if(startPoint.y>=boundRectangle.bottom)
{
endY=boundRectangle.bottom;
}
IPoint endPoint=new Point(endX,endY);
if(!rotatedRectangle.center.equalsWith(endPoint)){
sortedRadialBarDataLabelViewEx.linePoints=new List<IPoint>(){startPoint,endPoint};
}
}
this._layoutDataLabelView(render,radialBarDataLabelViewExArray,context);
}private IPoint _calculateCenterOfPie()
{
return this.plotRect.center;
}
private List<_RadialBarDataLabelViewExGroup> _divideIntoGroups(List<_RadialBarDataLabelViewEx> sortedLabels)
{
// Groups are runs of labels, each overlapping the next in the ring. For A∩B, B∩C false, C∩D false,
// D∩A, the runs are [A,B] and [C]. The leftover [D] wraps round and joins the front, giving
// [D,A,B] and [C].
var contourAmount=sortedLabels.Count;var groups=new List<_RadialBarDataLabelViewExGroup>();if(contourAmount<=1){
if(contourAmount>0){
ArrayExtension.push(groups,new[]{new _RadialBarDataLabelViewExGroup(sortedLabels)});
}
return groups;
}
var index=0;var group=new List<_RadialBarDataLabelViewEx>();
while(index<contourAmount)
{
var contour=ArrayExtension.get(sortedLabels,index);ArrayExtension.push(group,new[]{contour});
if(!_ShapeUtil._whetherIntersect(contour._getRotatedRectangle(),contour.getNext(sortedLabels)._getRotatedRectangle())){
ArrayExtension.push(groups,new[]{new _RadialBarDataLabelViewExGroup(group)});
group=new List<_RadialBarDataLabelViewEx>();
}
index++;
}
if(group.Count>0){
if(groups.Count<=0){
return new List<_RadialBarDataLabelViewExGroup>(){new _RadialBarDataLabelViewExGroup(sortedLabels)};
}
group=ArrayExtension.concat(group,ArrayExtension.get(groups,0).items());
ArrayExtension.set(groups,0,new _RadialBarDataLabelViewExGroup(group));
}
return groups;
}
private bool _layoutLabelsBetweenX(IRectangle rectangle,List<_RadialBarDataLabelViewExGroup> groups,List<_RadialBarDataLabelViewEx> sortedLabels)
{
if(sortedLabels.Count<2){
return false;
}
var lastLabel=ArrayExtension.get(sortedLabels,sortedLabels.Count-1);var label=lastLabel;
do
{
// These snapshots are what _resetRotatedRectangles restores when a group spread fails.
label._setPreviousRotatedRectangle(label._getRotatedRectangle().clone() as _RectangleShape);
label=label.getNext(sortedLabels);
}while(label!=lastLabel);
foreach(var group in groups)
{
var first=ArrayExtension.get(group.items(),0);var last=ArrayExtension.get(group.items(),group.items().Count-1);var middle=first;var count=1d;var current=first;
while(current!=last)
{
count++;
current=current.getNext(sortedLabels);
}
// The middle is reached in steps minus one moves from the first label. With 5 labels, steps is 3
// and the middle is the third; with 4, steps is 2 and the middle is the second.
var steps=Math.floor(count/2);var isOdd=!(count%2==0);
if(isOdd)
{
steps++;
}
if(steps>1)
{
current=first;
while((steps=steps-1)>0)
{
current=current.getNext(sortedLabels);
}
middle=current;
}
// A strict try undoes all moves when a label would leave the plot. The retry ignores such failures
// and keeps every move that fits.
if(!this._checkCollisionItem(first,last,middle,isOdd,false,rectangle,sortedLabels))
{
this._checkCollisionItem(first,last,middle,isOdd,true,rectangle,sortedLabels);
}
}
foreach(var group in groups)
{
var nextGroup=group.getNext(groups);
// Overlapping neighbour groups are spread from this group's last label toward the next group's
// last label, with the boundary label as middle.
if(group._isOverlapWith(nextGroup,true))
{
var groupLast=ArrayExtension.get(group.items(),group.items().Count-1);var nextGroupLast=ArrayExtension.get(nextGroup.items(),nextGroup.items().Count-1);var middle=groupLast;
if(!this._checkCollisionItem(groupLast,nextGroupLast,middle,true,false,rectangle,sortedLabels))
{
this._checkCollisionItem(groupLast,nextGroupLast,middle,true,true,rectangle,sortedLabels);
}
}
var previousGroup=group.getPrevious(groups);
if(group._isOverlapWith(previousGroup,false))
{
var previousGroupFirst=ArrayExtension.get(previousGroup.items(),0);var groupFirst=ArrayExtension.get(group.items(),0);var middle=groupFirst;
if(!this._checkCollisionItem(previousGroupFirst,groupFirst,middle,true,false,rectangle,sortedLabels))
{
this._checkCollisionItem(previousGroupFirst,groupFirst,middle,true,true,rectangle,sortedLabels);
}
}
}
return true;
}private bool _checkCollisionItem(_RadialBarDataLabelViewEx first,_RadialBarDataLabelViewEx last,_RadialBarDataLabelViewEx middle,bool isOdd,bool ignoreFailure,IRectangle plotRect,List<_RadialBarDataLabelViewEx> labels)
{
// In the forward loop each label after the middle is moved ahead past each earlier label it
// overlaps. The backward loop then moves labels from start back to first. With an even count, the
// label right after the middle moves only half the forward distance.
var start=isOdd?middle.getPrevious(labels):middle;
var next=middle.getNext(labels);var current=next;
while(current.getPrevious(labels)!=last)
{
var other=next.getPrevious(labels);
while(other!=current)
{
if(!this._checkCollisionInGroup(current,other,plotRect,isOdd?false:current==next,true)&&!ignoreFailure)
{
this._resetRotatedRectangles(labels);
return false;
}
other=other.getNext(labels);
}
current=current.getNext(labels);
}
current=start;
while(current.getNext(labels)!=first)
{
var other=next.getNext(labels);
while(other!=current)
{
if(!this._checkCollisionInGroup(current,other,plotRect,false,false)&&!ignoreFailure)
{
this._resetRotatedRectangles(labels);
return false;
}
other=other.getPrevious(labels);
}
current=current.getPrevious(labels);
}
return true;
}private bool _checkCollisionInGroup(_RadialBarDataLabelViewEx current,_RadialBarDataLabelViewEx next,IRectangle plotRect,bool isHalf,bool isForward)
{
double widthUnit=plotRect.width/100.0d,heightUnit=plotRect.height/100.0d;
if(!this._detectOverlapWith(current,next)){
return true;
}
// The move runs along the tangent, perpendicular to the line from the pie centre to the label's
// start point. A mostly horizontal tangent uses the overlap width, and a vertical one uses the
// height. Example: for a start point straight above the centre the tangent is (1,0). An overlap 10
// wide in a plot 400 wide moves the label 10+4=14 along x.
var previousRotatedRectangle=current._getRotatedRectangle();var nextRotatedRectangle=next._getRotatedRectangle();var intersection=_RectangleUtility._intersectionOfRectangle(new IRectangle[]{previousRotatedRectangle.getBoundRectangle(),nextRotatedRectangle.getBoundRectangle()});var point1=current._startPoint;var point2=this._calculateCenterOfPie();var vectorX0=point1.x-point2.x;var vectorY0=point1.y-point2.y;var r=Math.sqrt(Math.pow(vectorX0,2)+Math.pow(vectorY0,2));var unitVectorX=vectorX0/r;var unitVectorY=vectorY0/r;var vectorX=-unitVectorY;var vectorY=unitVectorX;var ifRotateClockwise=Math.abs(vectorX)>Math.abs(vectorY);var distance=ifRotateClockwise? intersection.width: intersection.height;
distance+=ifRotateClockwise? widthUnit: heightUnit;
if(isHalf){
distance=distance/2.0d;
}
if(!isForward){
distance=distance*-1;
}
// A clone is tested first, so a move that would leave the plot leaves the label untouched and
// reports failure.
var currentRectangle=current._getRotatedRectangle();var translatedRectangle=(currentRectangle.clone()) as _RectangleShape;translatedRectangle._translate(distance*vectorX,distance*vectorY);var boundingRectangle=translatedRectangle.getBoundRectangle();if(boundingRectangle.right>plotRect.right||boundingRectangle.bottom>plotRect.bottom||boundingRectangle.top<plotRect.top||boundingRectangle.left<plotRect.left){
return false;
}
currentRectangle._translate(distance*vectorX,distance*vectorY);
return true;
}
private void _resetRotatedRectangles(List<_RadialBarDataLabelViewEx> labels)
{
foreach(var dataLabelViewEx in labels)
{
dataLabelViewEx._setRotatedRectangle(dataLabelViewEx._getPreviousRotatedRectangle());
}
return;
}
private bool _detectOverlapWith(_RadialBarDataLabelViewEx a,_RadialBarDataLabelViewEx b)
{
// A missing label counts as no overlap.
if(a==null){
return false;
}if(b==null){
return false;
}
return _ShapeUtil._whetherIntersect(a._getRotatedRectangle(),b._getRotatedRectangle());
}
private _RadialBarDataLabelViewEx _createContoursForDataLabelView(IDataLabelView dataLabelView)
{
// Labels of hidden points get no wrapper and are left out of all later steps.
if(!((IPointDataLabelView)dataLabelView)._getPointView()._isVisible()){
return null;
}
return new _RadialBarDataLabelViewEx(dataLabelView as _RadialBarDataLabelView);
}
private void _layoutDataLabelView(IRender render,List<_RadialBarDataLabelViewEx> labelViewList,IRenderContext context)
{
foreach(var labelView in labelViewList)
{
// The layout rectangle is axis-aligned, with the rotated rectangle's size and centre; the rotation
// is passed on separately as the text angle.
labelView._dataLabelView().linePoints=labelView.linePoints;var rotatedRect=labelView._getRotatedRectangle();labelView._dataLabelView()._setTextAngle(rotatedRect.angle);labelView._dataLabelView()._setTextLocation(rotatedRect.center);var rect=new Rect(rotatedRect.center.x-rotatedRect.size.width/2,rotatedRect.center.y-rotatedRect.size.height/2,rotatedRect.size.width,rotatedRect.size.height);labelView._dataLabelView()._layout(render,rect,context);
}
}
}}
