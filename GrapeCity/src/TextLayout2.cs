/*
 * Immutable pair of a text's outline points and its rectangle, both set only by the constructor.
 */
using System.Drawing;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal struct
TextLayout2{private PointF[]textBounds;private RectangleF textRectangle;public PointF[]TextBounds {
get {return textBounds;}}public RectangleF TextRectangle {
get {return textRectangle;}}public TextLayout2(PointF[]bounds,RectangleF rect){
textBounds=bounds;textRectangle=rect;}}
}
