/*
 * Read-only pair of measured rectangles: Bounds holds the rotated extent and NorRotatedBounds the
 * unrotated one. The private constructor requires both values.
 */
using System.Drawing;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal sealed class
TextMeasurement2{private RectangleF _bounds;private RectangleF _norRotatedBounds;private TextMeasurement2
(){}
internal TextMeasurement2(RectangleF bounds,RectangleF norRotatedBounds){_bounds=bounds;_norRotatedBounds
=norRotatedBounds;}
public RectangleF Bounds {get {return _bounds;}}
public RectangleF NorRotatedBounds {get {return _norRotatedBounds;}}}}
