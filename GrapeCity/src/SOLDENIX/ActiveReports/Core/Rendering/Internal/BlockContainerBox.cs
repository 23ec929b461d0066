/*
 * Lays out one row-like container whose children are table cells. Children are built lazily from
 * the element's child boxes, and any run of non-cell boxes is wrapped in a new TableCell2.
 * MeasureContent finds the nearest TableBox ancestor for spacing, places every cell at ContentTop,
 * gives each cell its height, aligns the cells to a shared baseline and returns the row's extent.
 * Draw walks the sorted children in row-local coordinates and hands each nested container the
 * matching child layout status. Page-break, orphan and widow settings are read once from the style
 * in the constructors.
 */
using GrapeCity.ActiveReports.Drawing; 
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes; 
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css; 
using System; 
using System.Collections.Generic; 
using System.Drawing; 
using System.Linq; 
namespace GrapeCity.ActiveReports.Core.Rendering.Internal 
{ 
 internal class BlockContainerBox : SortedContainerBox, ILayoutBox, IPageBreakRules 
 { 
 /// <summary>
 /// Cached absolute offset; PointF.Empty marks it as not yet computed.
 /// </summary>
 private PointF currentOffset = Point.Empty; 
 private BoxStyle style; 
 private ICssStyleDeclaration ownStyle; 
 /// <summary>
 /// Height given to every single-row cell; MeasureContent only ever raises it to the CSS height.
 /// </summary>
 private float contentHeight; 
 private float contentTop; 
 /// <summary>
 /// Added below each single-row cell when MeasureContent computes the row height.
 /// </summary>
 private float rowSpacing; 
 /// <summary>
 /// Stays null until EnsureChildren first runs; after that the same list is reused.
 /// </summary>
 private IList<LayoutBox2> children; 
 private int orphanMinimum = 2; 
 private int widowMinimum = 2; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakBefore; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakAfter; 
 private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid; 
 private List<LayoutBox2> sortedChildren; 
 /// <summary>
 /// Style comes from the element's computed style, and its four border widths are reset to zero.
 /// </summary>
 public BlockContainerBox(StyledElement element, ILayoutBox container, RenderContext context) : base(IBoxContent.Create(element), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 ICssStyleDeclaration declaration = ComputedStyle(); 
 style = new BoxStyle(declaration, this); 
 style.borderWidths = new float[4]; 
 ReadPageBreakRules(declaration); 
 } 
 /// <summary>
 /// Has no element; the given declaration becomes ownStyle, so ComputedStyle returns it instead of
 /// the base result.
 /// </summary>
 public BlockContainerBox(ICssStyleDeclaration declaration, ILayoutBox container, RenderContext context) : base(null, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 style = new BoxStyle(declaration, this); 
 ownStyle = declaration; 
 ReadPageBreakRules(declaration); 
 } 
 /// <summary>
 /// Only the first child decides: the loop returns on its first pass, and an empty row gives false.
 /// </summary>
 public override bool ForceToSplit(float height) 
 { 
 foreach (LayoutBox2 child in Children) 
 { 
 return child.ForceToSplit(height); 
 } 
 return false; 
 } 
 /// <summary>
 /// Largest RowSpan among the cells, or 0 when there are none.
 /// </summary>
 internal int MaxLineIndex 
 { 
 get 
 { 
 int max = 0; 
 foreach (TableCell2 cell in Children) 
 { 
 max = Math.Max(max, cell.RowSpan); 
 } 
 return max; 
 } 
 } 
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
 /// <summary>
 /// Takes the greatest first-line baseline among cells whose VerticalAlign is 0 and that have at
 /// least one line; it returns -1 when no cell qualifies.
 /// </summary>
 private float FindBaseline() 
 { 
 float baseline = -1f; 
 foreach (TableCell2 cell in Children) 
 { 
 if (cell.VerticalAlign == 0 && cell.Lines.Count > 0) 
 { 
 baseline = Math.Max(baseline, cell.Lines[0].Baseline); 
 } 
 } 
 return baseline; 
 } 
 /// <summary>
 /// Returns the first TableCell2 whose ColumnIndex equals index, skipping non-cell children. A
 /// spanning cell matches only its starting column. It returns null when nothing matches.
 /// </summary>
 internal TableCell2 FindChildByIndex(int index) 
 { 
 return Children.FirstOrDefault(delegate(LayoutBox2 child) 
 { 
 TableCell2 cell = child as TableCell2; 
 if (!(child is TableCell2)) 
 { 
 return false; 
 } 
 return cell.ColumnIndex == index; 
 }) as TableCell2; 
 } 
 internal BoxStyle Style 
 { 
 get 
 { 
 return style; 
 } 
 } 
 /// <summary>
 /// Walks up Parent until it reaches a TableBox or runs out of ancestors. With no table, all
 /// spacing stays 0 and row-spanning cells keep their height.
 /// </summary>
 protected override SizeF MeasureContent(SizeF available) 
 { 
 ILayoutBox ancestor = Parent; 
 for (; ancestor != null && !(ancestor is TableBox); ancestor = ancestor.Parent) 
 { 
 } 
 TableBox table = ancestor as TableBox; 
 bool useColumnSpacing = false; 
 float horizontalSpacing = 0f; 
 float verticalSpacing = 0f; 
 if (table != null) 
 { 
 TableBorderSpacing borderSpacing = table.BorderSpacing; 
 // A collapsed table supplies one horizontal and one vertical spacing. Otherwise each cell's
 // spacing comes from its last spanned column.
 if (borderSpacing.IsCollapsed) 
 { 
 borderSpacing = table.BorderSpacing; 
 horizontalSpacing = borderSpacing.HorizontalSpacing; 
 borderSpacing = table.BorderSpacing; 
 verticalSpacing = borderSpacing.VerticalSpacing; 
 } 
 else 
 { 
 useColumnSpacing = true; 
 } 
 } 
 if (Content != null && Content.Element != null) 
 { 
 ICssValue heightValue = ComputedStyle().GetPropertyCssValue("height"); 
 if (heightValue != null && heightValue is CssLengthValue) 
 { 
 float cssHeight = ((CssNumericValue)heightValue).GetAbsoluteValue(); 
 if (cssHeight > contentHeight) 
 { 
 contentHeight = cssHeight; 
 } 
 } 
 } 
 float baseline = FindBaseline(); 
 // Each cell starts at ContentTop. A row-spanning cell gets its height over the spanned rows from
 // the table, and every other cell gets ContentHeight, before it is aligned to the common
 // baseline.
 foreach (TableCell2 cell in Children) 
 { 
 cell.Location = new PointF(cell.Location.X, contentTop); 
 if (cell.RowSpan > 1) 
 { 
 if (ancestor != null) 
 { 
 cell.SetHeight(TableBox.GetRowSpanHeight(ancestor, this, cell.RowSpan, verticalSpacing)); 
 } 
 } 
 else 
 { 
 cell.SetHeight(contentHeight); 
 } 
 cell.AlignVertically(baseline); 
 } 
 float totalHeight = 0f; 
 float totalWidth = 0f; 
 float columnSpacing = 0f; 
 // columnSpacing is not reset between cells, so a cell whose column is not an InlineBox2 reuses
 // the previous value.
 foreach (TableCell2 cell in Children) 
 { 
 if (useColumnSpacing) 
 { 
 InlineBox2 column = table.Columns[cell.ColumnIndex + cell.ColumnSpan - 1] as InlineBox2; 
 if (column != null) 
 { 
 columnSpacing = column.Spacing; 
 } 
 } 
 if (cell.RowSpan == 1) 
 { 
 // Row-spanning cells are left out of the height. For example, a cell at Y 0 with height 20 and
 // rowSpacing 2 gives 22.
 totalHeight = Math.Max(cell.Location.Y + cell.Size.Height + rowSpacing, totalHeight); 
 } 
 // The width is the furthest right edge plus spacing. For example, X 10, width 50 and column
 // spacing 4 give 64, and then horizontalSpacing is added once.
 totalWidth = Math.Max(cell.Location.X + cell.Size.Width + columnSpacing, totalWidth); 
 } 
 totalWidth += horizontalSpacing; 
 return new SizeF(totalWidth, totalHeight); 
 } 
 internal float ContentHeight 
 { 
 get 
 { 
 return contentHeight; 
 } 
 set 
 { 
 contentHeight = value; 
 } 
 } 
 internal float ContentTop 
 { 
 get 
 { 
 return contentTop; 
 } 
 set 
 { 
 contentTop = value; 
 } 
 } 
 internal float RowSpacing 
 { 
 get 
 { 
 return rowSpacing; 
 } 
 set 
 { 
 rowSpacing = value; 
 } 
 } 
 /// <summary>
 /// For example, offset 100, Y 20 and height 30 give 150; with a limit of 140 the fallback is
 /// returned instead.
 /// </summary>
 internal override float FindFloatBottom(float limit, float fallback, float offset) 
 { 
 float bottom = offset + Location.Y + Size.Height; 
 if (bottom > limit) 
 { 
 return fallback; 
 } 
 return bottom; 
 } 
 public override void Draw(GraphicsRenderContext context, IBoxStatusHolder holder) 
 { 
 // Nothing is drawn when the status is Complete or still the default value.
 if (holder.CurrentBoxStatus.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.Complete) 
 { 
 return; 
 } 
 if (holder.CurrentBoxStatus.Status == default(GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus)) 
 { 
 return; 
 } 
 LayoutBox status = holder.CurrentBoxStatus; 
 RectangleF bounds = new RectangleF(Location, Size); 
 // Location is prepended to the transform so children draw in row-local coordinates; PopState
 // restores the canvas afterwards.
 context.Canvas.PushState(); 
 context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, bounds.Location.X, bounds.Location.Y, MatrixOrderEx.Prepend); 
 IPageBreakRules child; 
 int statusIndex = 0; 
 for (int i = 0; i < SortedChildren.Count; i++) 
 { 
 child = SortedChildren[i] as IPageBreakRules; 
 if (child != null) 
 { 
 // Child statuses are consumed in order, one per nested container that has sorted children. The
 // holder is pointed at that child status while the container draws and is then restored. Other
 // children draw with the row's own status.
 if (child.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > statusIndex) 
 { 
 holder.CurrentBoxStatus = holder.CurrentBoxStatus.Children[statusIndex]; 
 ((LayoutBox2)child).Draw(context, holder); 
 statusIndex++; 
 holder.CurrentBoxStatus = status; 
 } 
 else 
 { 
 ((LayoutBox2)child).Draw(context, holder); 
 } 
 } 
 } 
 context.Canvas.PopState(); 
 } 
 /// <summary>
 /// The size left for children. For example, a MaxSize width of 200 with 5 of spacing on each side
 /// leaves 190; height is reduced the same way.
 /// </summary>
 public SizeF ChildSize 
 { 
 get 
 { 
 SizeF size = MaxSize; 
 SizeF topLeft = HtmlBox.SumTopLeftSpacing(style); 
 SizeF bottomRight = HtmlBox.SumBottomRightSpacing(style); 
 size.Height -= topLeft.Height + bottomRight.Height; 
 size.Width -= topLeft.Width + bottomRight.Width; 
 return size; 
 } 
 } 
 /// <summary>
 /// Equals the container's ChildSize, or an empty size when there is no container.
 /// </summary>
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
 /// <summary>
 /// Builds the cells once. Each run of non-cell boxes is gathered into one new TableCell2 that uses
 /// this row's style; a following real cell closes the run. Each loose box gets a copy made from
 /// its content.
 /// </summary>
 protected virtual void EnsureChildren() 
 { 
 // Later calls return the cached list, even when it is empty.
 if (children != null) 
 { 
 return; 
 } 
 children = new List<LayoutBox2>(); 
 if (Content == null || Content.Element.FirstChild == null) 
 { 
 return; 
 } 
 BoxEnumerator enumerator = BoxEnumerator.Create(Content.Element.FirstChild, this, false, RenderContext); 
 while (enumerator.MoveNext()) 
 { 
 LayoutBox2 box = enumerator.Current; 
 if (box != null) 
 { 
 if (box is TableCell2) 
 { 
 // Children returns the list already assigned above, so adding through it does not rebuild
 // anything.
 Children.Add(box); 
 } 
 else 
 { 
 bool pending = true; 
 TableCell2 cell = new TableCell2(ComputedStyle(), this, RenderContext); 
 LayoutBox2 copy = LayoutBox2.Create(box.Content, cell, RenderContext); 
 cell.Children.Add(copy); 
 // This inner loop consumes the enumerator, so the outer loop resumes after the real cell that
 // closed the run.
 while (enumerator.MoveNext()) 
 { 
 box = enumerator.Current; 
 if (box is TableCell2) 
 { 
 Children.Add(cell); 
 pending = false; 
 Children.Add(box); 
 break; 
 } 
 copy = LayoutBox2.Create(box.Content, cell, RenderContext); 
 cell.Children.Add(copy); 
 } 
 // The run reached the end of the boxes without a real cell, so the last wrapper is added here.
 if (pending) 
 { 
 Children.Add(cell); 
 } 
 } 
 } 
 } 
 } 
 /// <summary>
 /// Does the same grouping for children added some other way. It stops early when the element has a
 /// first child, because EnsureChildren has already grouped those. For example, [a, cell1, b, c]
 /// becomes [cell(a), cell1, cell(b, c)]. The loose boxes are moved as they are, not copied.
 /// </summary>
 internal void WrapLooseChildren() 
 { 
 if (Content != null) 
 { 
 if (Content.Element.FirstChild != null) 
 { 
 return; 
 } 
 } 
 if (children == null) 
 { 
 EnsureChildren(); 
 } 
 LayoutBox2 box; 
 List<LayoutBox2> wrapped = new List<LayoutBox2>(); 
 System.Collections.IEnumerator enumerator = children.GetEnumerator(); 
 while (enumerator.MoveNext()) 
 { 
 box = enumerator.Current as LayoutBox2; 
 if (box is TableCell2) 
 { 
 wrapped.Add(box); 
 } 
 else 
 { 
 bool pending = true; 
 TableCell2 cell = new TableCell2(ComputedStyle(), this, RenderContext); 
 cell.Children.Add(box); 
 while (enumerator.MoveNext()) 
 { 
 box = enumerator.Current as LayoutBox2; 
 if (box is TableCell2) 
 { 
 wrapped.Add(cell); 
 pending = false; 
 wrapped.Add(box); 
 break; 
 } 
 cell.Children.Add(box); 
 } 
 if (pending) 
 { 
 wrapped.Add(cell); 
 } 
 } 
 } 
 // The existing list is refilled in place, so anyone holding the children reference sees the new
 // order.
 children.Clear(); 
 foreach (TableCell2 cell in wrapped) 
 { 
 children.Add(cell); 
 } 
 } 
 public override ICssStyleDeclaration ComputedStyle() 
 { 
 if (ownStyle != null) 
 { 
 return ownStyle; 
 } 
 return base.ComputedStyle(); 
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
 public bool ContentCanOverflow 
 { 
 get 
 { 
 return true; 
 } 
 } 
 public override List<LayoutBox2> SortedChildren 
 { 
 get 
 { 
 // The list is built and sorted by LayoutBox2's own ordering the first time it is read, then kept.
 // It copies the children field rather than the Children property.
 if (sortedChildren == null) 
 { 
 sortedChildren = new List<LayoutBox2>(); 
 sortedChildren.AddRange(children); 
 sortedChildren.Sort(); 
 } 
 return sortedChildren; 
 } 
 } 
 public PointF CurrentOffset 
 { 
 get 
 { 
 // Computed from the parent's offset plus Location. For example, a parent at (10, 20) and a
 // Location of (5, 0) give (15, 20). A real result of (0, 0) looks uncomputed, so it is worked out
 // again on every read.
 if (currentOffset.Equals(PointF.Empty)) 
 { 
 currentOffset = new PointF(Parent.CurrentOffset.X + Location.X, Parent.CurrentOffset.Y + Location.Y); 
 } 
 return currentOffset; 
 } 
 } 
 /// <summary>
 /// Orphans and widows are read only from CssLengthValue values and truncated to int. Unknown
 /// page-break keywords keep the default. Breaks inside accept only auto and avoid.
 /// </summary>
 private void ReadPageBreakRules(ICssStyleDeclaration declaration) 
 { 
 ICssValue value = declaration.GetPropertyCssValue("orphans"); 
 if (value != null && value is CssLengthValue) 
 { 
 orphanMinimum = (int)((CssLengthValue)value).GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Number); 
 } 
 value = declaration.GetPropertyCssValue("widows"); 
 if (value != null && value is CssLengthValue) 
 { 
 widowMinimum = (int)((CssLengthValue)value).GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Number); 
 } 
 // Values are matched exactly and case-sensitively. Before and after otherwise keep the enum's
 // default value, and breaking inside keeps Avoid.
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
