using System.Drawing;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal sealed class
ChartTextMeasurement{private RectangleF _bounds;private RectangleF _norRotatedBounds;private ChartTextMeasurement
(){}
/// <summary>
/// MeasureText fills Bounds with the rotated size and NorRotatedBounds with the unrotated size.
/// </summary>
internal ChartTextMeasurement(RectangleF bounds,RectangleF norRotatedBounds){_bounds=bounds;_norRotatedBounds
=norRotatedBounds;}
public RectangleF Bounds {get {return _bounds;}}
public RectangleF NorRotatedBounds {get {return _norRotatedBounds;}}}}
