/*
 * Mutable text style for chart labels: font, color, anchor, angle, alignment, writing settings and
 * an external bounding size. Defaults are a TopLeft anchor, black color and centered alignment on
 * both axes. IRenderContext2 reads ExternalBounds, IsVertical, Angle and Font when measuring text.
 * Clone copies the fields shallowly through MemberwiseClone.
 */
using System.Drawing; using GrapeCity.ActiveReports.Drawing; using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal sealed class TextFont:
System.ICloneable {private bool isVertical;private bool? verticalLabelAxis;private string direction;private string
writingMode;private TextAnchor anchor=TextAnchor.TopLeft;private Color color=Color.Black;
/// <summary>
/// MaxHeight and MaxWidth truncate ExternalBounds toward zero, so 12.9 gives 12.
/// </summary>
private SizeF externalBounds;private GrapeCity.ActiveReports.Drawing.FontInfo font;private float
angle;private StringAlignmentEx alignment=StringAlignmentEx.Center;private StringLineAlignmentEx
lineAlignment=StringLineAlignmentEx.Center;public int MaxHeight {get {return(int)externalBounds.Height
;}}public int MaxWidth {get {return(int)externalBounds.Width;}}public bool IsVertical {
get {return isVertical;}set {isVertical=value;}}public bool? VerticalLabelAxis {get {
return verticalLabelAxis;}set {verticalLabelAxis=value;}}public string Direction {get {return direction;}set {
direction=value;}}public string WritingMode {get {return writingMode;}set {writingMode=value;}}
/// <summary>
/// SysFont returns the same field as Font but has no setter.
/// </summary>
public SizeF ExternalBounds {get {return externalBounds;}set {externalBounds=value;}}public
GrapeCity.ActiveReports.Drawing.FontInfo Font {get {return font;
}set {font=value;}}public GrapeCity.ActiveReports.Drawing.FontInfo
SysFont {get {return font;}}public TextAnchor Anchor {
get {return anchor;}
set {anchor=value;}}public Color Color {get {return color;}set {color=value;}}
public float Angle {get {return angle;}set {angle=value;}}
public StringAlignmentEx Alignment {get {return alignment;}
set {alignment=value;}}public StringLineAlignmentEx LineAlignment {
get {
return lineAlignment;}
set {lineAlignment=value;}}public object Clone(){return MemberwiseClone();}}
}
