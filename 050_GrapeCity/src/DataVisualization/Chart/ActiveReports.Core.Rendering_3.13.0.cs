/*
 * Builds chart drawing paths, either by checking and wrapping a path expression string or by
 * assembling lists of move, line, arc and close commands for rectangles, arcs and donut segments.
 * The shape methods all get their commands from the shared default command builder and pass the
 * finished list to the shared default path builder created in the static constructor. Angles go
 * through cos and sin, and any sweep at or within 0.001 of _Utility._PI2 is clamped 0.001 below it
 * and treated as a full circle.
 */
namespace GrapeCity.DataVisualization.Chart;
/// <summary>
/// The static default instance is the builder that the shape methods use to turn their command
/// lists into paths.
/// </summary>
public class _PathBuilder : IPathBuilder{public static readonly IPathBuilder _defaultPathBuilder;   public  IPath _buildPathFromExpression(string expression)
         {
             // A null expression, or one that parses to no commands, returns null rather than
             // throwing.
             if (this._isValidPathExpression(expression))
             {
                 return new _SvgPath(expression) ;
             }
             return null;
         }
   public  IPath _buildPath(System.Collections.Generic.List<IPathCommand> commands = null)
         {
             // A null commands argument is passed straight through to the _Path constructor.
             return new _Path(commands) ;
         }
   public  IPath _buildRectangle(IPoint leftTop, IPoint rightTop, IPoint rightBottom, IPoint leftBottom)
         {
             var p = _PathCommandBuilder._defaultPathCommandBuilder ;
             var items = new System.Collections.Generic.List<IPathCommand>() ;
             // The corners are visited in argument order and then closed, so the winding of the
             // outline follows the order in which the caller passes the points.
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildMoveToPathCommand(leftTop.x, leftTop.y, false, 0, 0)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildLineToPathCommand(rightTop.x, rightTop.y, false, 0, 0)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildLineToPathCommand(rightBottom.x, rightBottom.y, false, 0, 0)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildLineToPathCommand(leftBottom.x, leftBottom.y, false, 0, 0)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildClosePathCommand()) ;
             return _defaultPathBuilder._buildPath(commands : items) ;
         }
   public  IPath _buildArc(double cx, double cy, double radius, double startAngle, double sweepAngle)
         {
             var p = _PathCommandBuilder._defaultPathCommandBuilder ;
             var items = new System.Collections.Generic.List<IPathCommand>() ;
             // The start point lies on the circle at startAngle; for example cx=10, cy=20,
             // radius=5 and startAngle=0 give the point (15, 20).
             var startX = cx + (radius) * (GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle)) ;
             var startY = cy + (radius) * (GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildMoveToPathCommand(startX, startY, false, 0, 0)) ;
             var r = radius ;
             bool isFullCircle = false ;
             // Clamping keeps the arc's end point just short of its start point, and the close
             // command added later joins the two.
             if (sweepAngle >= _Utility._PI2 || (GrapeCity.DataVisualization.TypeScript.Math.abs(sweepAngle - _Utility._PI2)) <= 0.001)
             {
                 isFullCircle = true ;
                 sweepAngle = _Utility._PI2 - 0.001 ;
             }
             // A zero radius adds no arc, leaving only the move command, plus a close command when
             // the sweep was a full circle.
             if (r != 0)
             {
                 // The last arc argument is 1 only for a negative sweep and 0 otherwise.
                 var largeArc = sweepAngle < 0 ? 1 : 0 ;
                 GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildCanvasArcToPathCommand(r, r, 0, cx, cy, startAngle, sweepAngle, largeArc)) ;
             }
             if (isFullCircle)
             {
                 GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildClosePathCommand()) ;
             }
             return _defaultPathBuilder._buildPath(commands : items) ;
         }
   public  IPath _buildDonutSegment(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle)
         {
             bool isFullCircle = false ;
             if (sweepAngle >= _Utility._PI2 || (GrapeCity.DataVisualization.TypeScript.Math.abs(sweepAngle - _Utility._PI2)) <= 0.001)
             {
                 isFullCircle = true ;
                 sweepAngle = _Utility._PI2 - 0.001 ;
             }
             // The end angle is computed after clamping, so for a full circle it is _Utility._PI2
             // - 0.001 past the start.
             var endAngle = startAngle + sweepAngle ;
             var p = _PathCommandBuilder._defaultPathCommandBuilder ;
             var items = new System.Collections.Generic.List<IPathCommand>() ;
             var outerStart = new Point(cx, cy) ;
             outerStart.x += radius * (GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle)) ;
             outerStart.y += radius * (GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle)) ;
             GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildMoveToPathCommand(outerStart.x, outerStart.y, false, 0, 0)) ;
             var r = radius ;
             if (r != 0)
             {
                 var largeArc = sweepAngle < 0 ? 1 : 0 ;
                 GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildCanvasArcToPathCommand(r, r, 0, cx, cy, startAngle, sweepAngle, largeArc)) ;
             }
             // With equal radii there is no inner edge, so only the outer arc is drawn, and it is
             // closed only for a full circle.
             if (radius == innerRadius)
             {
                 if (isFullCircle)
                 {
                     GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildClosePathCommand()) ;
                 }
             }
             else
             {
                 var innerEnd = new Point(cx, cy) ;
                 innerEnd.x += innerRadius * (GrapeCity.DataVisualization.TypeScript.Math.cos(endAngle)) ;
                 innerEnd.y += innerRadius * (GrapeCity.DataVisualization.TypeScript.Math.sin(endAngle)) ;
                 if (isFullCircle)
                 {
                     // For a full ring, a move command starts the inner circle as a separate
                     // subpath, so no line joins the outer circle to the inner one.
                     GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildMoveToPathCommand(innerEnd.x, innerEnd.y, false, 0, 0)) ;
                 }
                 else
                 {
                     GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildLineToPathCommand(innerEnd.x, innerEnd.y, false, 0, 0)) ;
                 }
                 var r1 = innerRadius ;
                 if (r1 != 0)
                 {
                     // The inner arc runs back from endAngle with the sweep negated, so the flag
                     // flips: a positive sweep of 1.0 gives -1.0 and a flag of 1.
                     var largeArc = -sweepAngle < 0 ? 1 : 0 ;
                     GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildCanvasArcToPathCommand(r1, r1, 0, cx, cy, endAngle, -sweepAngle, largeArc)) ;
                 }
                 // For a partial segment, the close command draws the second radial edge from the
                 // end of the inner arc back to the outer start point; a full ring stays open.
                 if (!isFullCircle)
                 {
                     GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, p._buildClosePathCommand()) ;
                 }
             }
             return _defaultPathBuilder._buildPath(commands : items) ;
         }
   private bool _isValidPathExpression(string expression)
         {
             if (expression != null)
             {
                 // Validation parses the whole expression with the default command builder and
                 // only checks that at least one command comes out.
                 var items = _PathCommandBuilder._defaultPathCommandBuilder._buildPathCommands(expression) ;
                 if (items != null && items.Count > 0)
                 {
                     return true ;
                 }
             }
             return false ;
         }
    static _PathBuilder()
         {
             // Runs once, before the first use of _defaultPathBuilder.
             _defaultPathBuilder = new _PathBuilder() ;
         }
    public _PathBuilder()
         {
         }
 }
