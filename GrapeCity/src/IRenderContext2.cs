/*
 * Supplies chart rendering with text measurement and a projection camera. The constructor creates
 * a Projected3dRenderer over a GdiGraphicsRenderer, and every camera property and orientation
 * query forwards to it, so that viewport holds all camera state. MeasureText uses the canvas when
 * one is set. Otherwise it calls MeasureTextSize, which lays the text out through the text metrics
 * provider within the style's bounds and then widens the size to the box that holds the text
 * rotated by the style's angle.
 */
using System.Collections.Generic;using System.Drawing;using System.Linq;
using GrapeCity.ActiveReports.Drawing;using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
;using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;using System.Numerics;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
internal sealed
class IRenderContext2:IProjectionCamera{private readonly ITextMetricsProvider textMetrics;private readonly Viewport3D viewport;private readonly
Canvas2 canvas;private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
.IChart chart;
/// <summary>
/// Both arguments are required, and a null one throws ArgumentNullException with its parameter
/// name. Each instance builds its own viewport, so camera settings are not shared between contexts.
/// </summary>
public IRenderContext2(ITextMetricsProvider tm,GrapeCity.ActiveReports.Extensibility.Rendering.Components
.Chart.IChart chart)
{if(tm==null){throw new System.ArgumentNullException("tm");}if(chart==null)
{throw new System.ArgumentNullException("chart");}this.chart=chart;textMetrics=
tm;viewport=new Projected3dRenderer(new GdiGraphicsRenderer());canvas=null;}
/// <summary>
/// Without a canvas, both rectangles start at (0,0): Bounds gets the rotated extent and
/// NorRotatedBounds the unrotated size. The label's AnchorPoint is used only on the canvas path.
/// </summary>
public TextMeasurement2 MeasureText(TextLabelShape args)
{if(canvas!=null){
return canvas.MeasureText(args.TextValue,args.AnchorPoint,args.Style);}
SizeF bw,bx;MeasureTextSize(args.TextValue,args.Style
,out bw,out bx);return new TextMeasurement2(new RectangleF(new PointF(0,0),bw),new RectangleF
(new PointF(0,0),bx));}
/// <summary>
/// A zero width or height in ExternalBounds falls back to OutputRegion's. Vertical text is split
/// into one character per line, so AB is measured as A and B on separate lines.
/// </summary>
private void MeasureTextSize(string text,TextFont style,out SizeF bounds,out SizeF
plainSize)
{if(textMetrics==null)
{plainSize=bounds=SizeF.Empty;return;}float width=style.ExternalBounds.Width;float
height=style.ExternalBounds.Height;if(width==0){width=OutputRegion.Width;}if(height==0){height=
OutputRegion.Height;}if(style.IsVertical)
{text=string.Join("\n",text.ToCharArray().Select(t=>t.ToString()).ToArray());}
StringFormatEx format=StringFormatEx.GetGenericTypographic;
// If a limit is still below float.Epsilon after the fallback, float.MaxValue leaves it unbounded.
// The measured size is rounded up to whole units. For a nonzero angle, degrees become radians, the
// four corners are rotated, and their extents give the bounds, so 100x20 at 90 degrees yields
// about 20x100.
CanvasRenderer.ApplyTextFormat(format,style);TextMetrics metrics=GrapeCity.ActiveReports.Drawing.TextMetricsProviderExtensions.MeasureString(textMetrics,
style.Font,text,chart.Style,format,width<float.Epsilon?float.MaxValue:width,height<float.Epsilon?float
.MaxValue:height);width=(float)System.Math.Ceiling(metrics.Width);height=(float)System.Math.Ceiling(metrics.
Height);plainSize=new SizeF(width,height);if(System.Math.Abs(style.Angle)<=float.Epsilon)
{bounds=plainSize;return;}Matrix3x2 rotation=Matrix3x2.CreateRotation((float)(0.017453292519943295*style.Angle))
;var corners=new[]{new Vector2(0,0),new Vector2(0,height),new Vector2(width,0),new Vector2(width,height)
}.Select(po=>Vector2.Transform(po,rotation)).ToArray();float minX=System.Math.Min(System.Math.
Min(System.Math.Min(corners[0].X,corners[1].X),corners[2].X),corners[3].X);float maxX=System.Math.Max(
System.Math.Max(System.Math.Max(corners[0].X,corners[1].X),corners[2].X),corners[3].X);float
minY=System.Math.Min(System.Math.Min(System.Math.Min(corners[0].Y,corners[1].Y),corners[2].Y),corners[3].Y);float
maxY=System.Math.Max(System.Math.Max(System.Math.Max(corners[0].Y,corners[1].Y),corners[2].Y),corners[3].Y);bounds=new SizeF(maxX-minX,
maxY-minY);}
public bool SetPlane(Vector3d plane0,Vector3d the_plane1,Vector3d plane2){
return viewport.SetPlane(plane0,the_plane1,plane2);}

public Size3D InputRegion {
get {return viewport.InputRegion;}
set {viewport.InputRegion=value;}}

public Rectangle OutputRegion {
get {return viewport.OutputRegion
;}
set {viewport.OutputRegion=value;}}

public float RotationAngleX {
get {return viewport.
RotationAngleX;}
set {viewport.RotationAngleX=value;}}

public float RotationAngleY {
get {return
 viewport.RotationAngleY;}
set {viewport.RotationAngleY=value;}}

public float DX {
get {return viewport.DX;}
set {viewport.DX=value;}}

public float DY {
get {return viewport.DY;}
set {viewport.DY
=value;}}

public float PerspectiveRatio {
get {return viewport.PerspectiveRatio;}
set {viewport.
PerspectiveRatio=value;}}

public ProjectionType Projection {
get {return viewport.Projection;}
set {viewport.Projection
=value;}}
public Vector3d GetObserverPoint(){return viewport.GetObserverPoint();}
public bool IsVectorOrientedToObserver(Vector3d p1){return viewport.IsVectorOrientedToObserver(p1);
}
public bool IsVectorOrientedToObserver(Vector3d p1,Vector3d p2){return viewport.
IsVectorOrientedToObserver(p1,p2);}
public bool IsPlaneOrientedToObserver(Vector3d plane0,Vector3d
the_plane1,Vector3d plane2){return viewport.IsPlaneOrientedToObserver(plane0,the_plane1,plane2);}

public object CurrentState {
get {return viewport.CurrentState;}
set {viewport.CurrentState=value;}}

public PointF[]TransformPoints(PointF[]points){return viewport.TransformPoints(points);}}
}
