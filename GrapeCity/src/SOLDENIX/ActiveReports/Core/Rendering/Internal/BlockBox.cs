/*
 * Builds a block's child boxes lazily from its element's child nodes, stacks them top to bottom
 * when measured, and paints its background before drawing the children. Several values are cached
 * on first use: the children list, a sorted copy of it, and the absolute offset. The orphan, widow
 * and page-break values are read once in the constructor from the computed CSS declaration.
 * Drawing walks the sorted children and steps the holder's layout status into one child status for
 * each child it draws, then restores it.
 */
using GrapeCity.ActiveReports.Drawing; 
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes; 
using System; 
using System.Collections.Generic; 
using System.Drawing; 
namespace GrapeCity.ActiveReports.Core.Rendering.Internal 
{ 
 /// <summary>
 /// Stacks its children vertically in document order and paints its background; reads the same
 /// pagination rules as BlockContainerBox, but reports that content cannot overflow.
 /// </summary>
 internal class BlockBox : SortedContainerBox, ILayoutBox, IPageBreakRules 
 { 
 /// <summary>
 /// (0,0) doubles as "not yet computed" for CurrentOffset, so a box whose real offset is (0,0)
 /// recomputes it on every read.
 /// </summary>
 private PointF currentOffset = Point.Empty; 
 private BoxStyle style; 
 private IList<LayoutBox2> children; 
 /// <summary>
 /// Orphan and widow minimums start at 2 and breaks inside at Avoid; breaks before and after start
 /// at the enum default. The constructor's CSS read can override each of them.
 /// </summary>
 private int orphanMinimum = 2; 
 private int widowMinimum = 2; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakBefore; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakAfter; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid; 
 /// <summary>
 /// Filled on first read of SortedChildren and never rebuilt, so children added later are missing
 /// from it.
 /// </summary>
 private List<LayoutBox2> sortedChildren; 
 public BlockBox(StyledElement element, ILayoutBox container, RenderContext context) : base(IBoxContent.Create(element), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 ICssStyleDeclaration declaration = ComputedStyle(); 
 style = new BoxStyle(declaration, this); 
 // Replaces the style's border widths with four zeros, which are the values ChildSize's spacing
 // sums see.
 style.borderWidths = new float[4]; 
 ReadPageBreakRules(declaration); 
 } 
 /// <summary>
 /// Only the first child decides, as the loop returns on its first pass.
 /// </summary>
 public override bool ForceToSplit(float height) 
 { 
 foreach (LayoutBox2 child in Children) 
 { 
 return child.ForceToSplit(height); 
 } 
 // Reached only when there are no children.
 return false; 
 } 
 /// <summary>
 /// MaxSize comes from here: the container's ChildSize, or an empty size when there is no
 /// container.
 /// </summary>
 private SizeF GetMaxSize() 
 { 
 SizeF size = SizeF.Empty; 
 ILayoutBox container = Container; 
 if (container != null) 
 { 
 size = container.ChildSize; 
 } 
 return size; 
 } 
 internal BoxStyle Style 
 { 
 get 
 { 
 return style; 
 } 
 } 
 /// <summary>
 /// Children go one under another, starting at this box's own Y, not at 0. A vertical gap is added
 /// only when the direct parent is a TableBox with collapsed spacing. Heights 10 and 20 with a gap
 /// of 2 place the children at Y and Y+12.
 /// </summary>
 protected override SizeF MeasureContent(SizeF available) 
 { 
 // The spacing stays 0 for any other parent, including a TableBox that is not collapsed; tables
 // further up are not looked for.
 float spacing = 0f; 
 if (Parent is TableBox) 
 { 
 TableBorderSpacing borderSpacing = ((TableBox)Parent).BorderSpacing; 
 if (borderSpacing.IsCollapsed) 
 { 
 borderSpacing = ((TableBox)Parent).BorderSpacing; 
 spacing = borderSpacing.VerticalSpacing; 
 } 
 } 
 float top; 
 PointF location = Location; 
 top = location.Y; 
 foreach (LayoutBox2 child in Children) 
 { 
 // Children are measured against MaxSize; the available size passed in is not used.
 SizeF childSize = child.Measure(MaxSize); 
 location = Location; 
 child.Location = new PointF(location.X, top); 
 top += childSize.Height + spacing; 
 } 
 // The result is the farthest right and bottom child edges, in the same coordinates as the child
 // locations. Because stacking starts at this box's own Y, Location.Y 50 and a single child 10
 // high give a height of 60. With no children the size is (0,0).
 float height = 0f; 
 float width = 0f; 
 foreach (LayoutBox2 child in Children) 
 { 
 location = child.Location; 
 height = Math.Max(location.Y + child.Size.Height, height); 
 location = child.Location; 
 width = Math.Max(location.X + child.Size.Width, width); 
 } 
 return new SizeF(width, height); 
 } 
 public override void Draw(GraphicsRenderContext context, IBoxStatusHolder holder) 
 { 
 // Nothing is drawn for a status that is Complete or still at its default value.
 if (holder.CurrentBoxStatus.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.Complete) 
 { 
 return; 
 } 
 if (holder.CurrentBoxStatus.Status == default(GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus)) 
 { 
 return; 
 } 
 // Kept so the holder can be reset after each child has moved it into a child status.
 LayoutBox status = holder.CurrentBoxStatus; 
 RectangleF bounds = new RectangleF(Location, Size); 
 context.Canvas.PushState(); 
 // Prepending the translation makes all later drawing relative to this box's top-left corner;
 // PopState undoes it.
 context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, bounds.Location.X, bounds.Location.Y, MatrixOrderEx.Prepend); 
 IPageBreakRules child; 
 int statusIndex; 
 if (Content != null && Content.Element != null) 
 { 
 Color background = Color.Transparent; 
 ICssValue backgroundValue = ComputedStyle().GetPropertyCssValue("background-color"); 
 if (backgroundValue != null) 
 { 
 background = HtmlBox.GetColor(backgroundValue); 
 } 
 // Only the alpha is compared, so any colour that is not fully transparent is filled, in local
 // coordinates.
 if (background.A != Color.Transparent.A) 
 { 
 // The transform already holds the offset, so the fill starts at the origin with the box's size.
 bounds.Location = PointF.Empty; 
 using (BrushEx brush = context.Canvas.CreateSolidBrush(background)) 
 { 
 context.Canvas.FillRectangle(brush, bounds); 
 } 
 } 
 } 
 statusIndex = 0; 
 // statusIndex rises only for children that are drawn, so status entries are matched in order to
 // drawn children, not to sorted positions.
 for (int i = 0; i < SortedChildren.Count; i++) 
 { 
 child = SortedChildren[i] as IPageBreakRules; 
 // Unlike the row box, children without sorted children are not drawn at all.
 if (child != null && child.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > statusIndex) 
 { 
 holder.CurrentBoxStatus = holder.CurrentBoxStatus.Children[statusIndex]; 
 ((LayoutBox2)child).Draw(context, holder); 
 statusIndex++; 
 holder.CurrentBoxStatus = status; 
 } 
 } 
 context.Canvas.PopState(); 
 } 
 public SizeF ChildSize 
 { 
 get 
 { 
 SizeF size = MaxSize; 
 SizeF topLeft = HtmlBox.SumTopLeftSpacing(style); 
 SizeF bottomRight = HtmlBox.SumBottomRightSpacing(style); 
 // Not clamped: a 400-wide maximum with 10 of spacing on each side leaves 380, and spacing larger
 // than the size gives a negative value.
 size.Height -= topLeft.Height + bottomRight.Height; 
 size.Width -= topLeft.Width + bottomRight.Width; 
 return size; 
 } 
 } 
 public SizeF MaxSize 
 { 
 get 
 { 
 return GetMaxSize(); 
 } 
 } 
 public ILayoutBox Parent 
 { 
 get 
 { 
 return Container; 
 } 
 } 
 public override IList<LayoutBox2> Children 
 { 
 get 
 { 
 EnsureChildren(); 
 return children; 
 } 
 } 
 public override bool HasChildren 
 { 
 get 
 { 
 return Children.Count > 0; 
 } 
 } 
 protected virtual void EnsureChildren() 
 { 
 if (children != null) 
 { 
 return; 
 } 
 // The list is assigned before enumerating, so the Children.Add calls below reach it through the
 // getter without re-entering this method.
 children = new List<LayoutBox2>(); 
 // Content and its element are read without a null check.
 if (Content.Element.FirstChild == null) 
 { 
 return; 
 } 
 // Enumerated boxes are created with this box as their container.
 BoxEnumerator enumerator = BoxEnumerator.Create(Content.Element.FirstChild, this, false, RenderContext); 
 while (enumerator.MoveNext()) 
 { 
 LayoutBox2 box = enumerator.Current; 
 // Any box that is not one of these layout types is dropped.
 if (box is BlockContainerBox || box is BlockBox || box is InlineElementBox || box is InlineBlockBox || box is InlineContentBox || box is InlineBox2 || box is TableCell2 || box is InlineBlockLayout || box is TableBox) 
 { 
 Children.Add(box); 
 } 
 } 
 } 
 public int OrphanMinimum 
 { 
 get 
 { 
 return orphanMinimum; 
 } 
 } 
 public int WidowMinimum 
 { 
 get 
 { 
 return widowMinimum; 
 } 
 } 
 public bool ContentCanOverflow 
 { 
 get 
 { 
 return false; 
 } 
 } 
 public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakBefore 
 { 
 get 
 { 
 return pageBreakBefore; 
 } 
 } 
 public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakAfter 
 { 
 get 
 { 
 return pageBreakAfter; 
 } 
 } 
 public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakInside 
 { 
 get 
 { 
 return pageBreakInside; 
 } 
 } 
 public override List<LayoutBox2> SortedChildren 
 { 
 get 
 { 
 if (sortedChildren == null) 
 { 
 sortedChildren = new List<LayoutBox2>(); 
 // Reading Children here builds the list first if it does not exist yet; the sort uses
 // LayoutBox2's default ordering.
 sortedChildren.AddRange(Children); 
 sortedChildren.Sort(); 
 } 
 return sortedChildren; 
 } 
 } 
 public PointF CurrentOffset 
 { 
 get 
 { 
 if (currentOffset.Equals(PointF.Empty)) 
 { 
 // Adds this box's location to the parent's absolute offset, which recurses up the chain: a parent
 // at (10,20) and a location of (5,30) give (15,50).
 currentOffset = new PointF(Parent.CurrentOffset.X + Location.X, Parent.CurrentOffset.Y + Location.Y); 
 } 
 return currentOffset; 
 } 
 } 
 private void ReadPageBreakRules(ICssStyleDeclaration declaration) 
 { 
 ICssValue value = declaration.GetPropertyCssValue("orphans"); 
 // Only a CssLengthValue is used, and the number is truncated, so 2.9 gives 2; any other value
 // type keeps the default.
 if (value != null && value is CssLengthValue) 
 { 
 orphanMinimum = (int)((CssLengthValue)value).GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Number); 
 } 
 value = declaration.GetPropertyCssValue("widows"); 
 if (value != null && value is CssLengthValue) 
 { 
 widowMinimum = (int)((CssLengthValue)value).GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Number); 
 } 
 // A null value or any other keyword leaves the break-before value unchanged.
 string text = declaration.GetPropertyValue("page-break-before"); 
 if (text != null) 
 { 
 switch (text) 
 { 
 case "auto": 
 pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto; 
 break; 
 case "avoid": 
 pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid; 
 break; 
 case "always": 
 pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Always; 
 break; 
 case "left": 
 pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Left; 
 break; 
 case "right": 
 pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Right; 
 break; 
 } 
 } 
 text = declaration.GetPropertyValue("page-break-after"); 
 if (text != null) 
 { 
 switch (text) 
 { 
 case "auto": 
 pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto; 
 break; 
 case "avoid": 
 pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid; 
 break; 
 case "always": 
 pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Always; 
 break; 
 case "left": 
 pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Left; 
 break; 
 case "right": 
 pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Right; 
 break; 
 } 
 } 
 text = declaration.GetPropertyValue("page-break-inside"); 
 if (text != null) 
 { 
 // Only auto and avoid are accepted here; other keywords, such as always, keep Avoid.
 switch (text) 
 { 
 case "auto": 
 pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto; 
 break; 
 case "avoid": 
 pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid; 
 break; 
 } 
 } 
 } 
 } 
} 
