/*
 * Describes a box that takes no room and draws nothing itself. Its width limits, padding, border,
 * spacing, baseline and line count are plain stored values that nothing in it computes.
 * BlockContainerBox reads Spacing when it finds such a box among a table's columns. The computed
 * parts are CssWidth, which resolves the CSS width, and FindLineAt, which maps a row index to a
 * cell.
 */
using GrapeCity.ActiveReports.Drawing; 
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes; 
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css; 
using System; 
using System.Collections.Generic; 
using System.Drawing; 
namespace GrapeCity.ActiveReports.Core.Rendering.Internal 
{ 
 internal class InlineBox2 : LayoutBox2 
 { 
 private float minimumWidth; 
 private IList<LayoutBox2> children; 
 private float paddingTop; 
 private float contentWidthLimit; 
 private float contentWidth; 
 private int lineCount; 
 private float paddingBottom; 
 private float borderWidth; 
 private float spacing; 
 private bool isBroken; 
 private float baseline; 
 /// <summary>
 /// Stays BoxStyle.Empty unless an element with a resolved declaration is given; in that case the
 /// border widths are reset to four zeros.
 /// </summary>
 private BoxStyle style = BoxStyle.Empty; 
 public InlineBox2(StyledElement element, ILayoutBox container, RenderContext context) : base(IBoxContent.Create(element), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 if (element != null) 
 { 
 ICssStyleDeclaration declaration = StyleResolver.ResolveStyle(element, GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors.None, true); 
 if (declaration != null) 
 { 
 style = new BoxStyle(declaration, this); 
 style.borderWidths = new float[4]; 
 } 
 } 
 } 
 public InlineBox2(ILayoutBox container, RenderContext context) : base(null, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 } 
 public override void Draw(GraphicsRenderContext context, IBoxStatusHolder holder) 
 { 
 } 
 /// <summary>
 /// Takes no room of its own: the table layout sizes what it holds.
 /// </summary>
 protected override SizeF MeasureContent(SizeF available) 
 { 
 return SizeF.Empty; 
 } 
 internal BoxStyle Style 
 { 
 get 
 { 
 return style; 
 } 
 } 
 public override IList<LayoutBox2> Children 
 { 
 get 
 { 
 if (children == null) 
 { 
 children = new List<LayoutBox2>(); 
 } 
 return children; 
 } 
 } 
 /// <summary>
 /// Adds up the cells' RowSpan values and returns the first cell whose running total passes index.
 /// For example, spans 1 and 2 map index 0 to the first cell, 1 and 2 to the second, and 3 to null.
 /// </summary>
 internal TableCell2 FindLineAt(int index) 
 { 
 int total = 0; 
 foreach (TableCell2 cell in Children) 
 { 
 total += cell.RowSpan; 
 if (index < total) 
 { 
 return cell; 
 } 
 } 
 return null; 
 } 
 /// <summary>
 /// Returns -1 when there is no element, the width is not numeric, or it is auto. A percentage is
 /// taken from the container's child width, so 25% of 400 gives 100.
 /// </summary>
 internal float CssWidth 
 { 
 get 
 { 
 float width = -1f; 
 if (Content?.Element == null) 
 { 
 return width; 
 } 
 ICssValue cssValue = ComputedStyle().GetPropertyCssValue("width"); 
 CssNumericValue numericValue = cssValue as CssNumericValue; 
 if (numericValue == null) 
 { 
 return width; 
 } 
 if (numericValue.PrimitiveType == GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Percentage) 
 { 
 width = (float)(Container.ChildSize.Width * numericValue.GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Percentage)); 
 width /= 100f; 
 } 
 else if (!"auto".Equals(cssValue.CssText, StringComparison.InvariantCultureIgnoreCase)) 
 { 
 width = numericValue.GetAbsoluteValue(); 
 } 
 return width; 
 } 
 } 
 internal float PaddingTop 
 { 
 get 
 { 
 return paddingTop; 
 } 
 set 
 { 
 paddingTop = value; 
 } 
 } 
 internal float ContentWidthLimit 
 { 
 get 
 { 
 return contentWidthLimit; 
 } 
 set 
 { 
 contentWidthLimit = value; 
 } 
 } 
 internal float ContentWidth 
 { 
 get 
 { 
 return contentWidth; 
 } 
 set 
 { 
 contentWidth = value; 
 } 
 } 
 internal int LineCount 
 { 
 get 
 { 
 return lineCount; 
 } 
 set 
 { 
 lineCount = value; 
 } 
 } 
 /// <summary>
 /// Stays 0 until SetMinimumWidth is called.
 /// </summary>
 public override float MinimumContentWidth 
 { 
 get 
 { 
 return minimumWidth; 
 } 
 } 
 public override float MaximumContentWidth 
 { 
 get 
 { 
 return ContentWidthLimit; 
 } 
 } 
 internal float PaddingBottom 
 { 
 get 
 { 
 return paddingBottom; 
 } 
 set 
 { 
 paddingBottom = value; 
 } 
 } 
 internal float BorderWidth 
 { 
 get 
 { 
 return borderWidth; 
 } 
 set 
 { 
 borderWidth = value; 
 } 
 } 
 internal float Spacing 
 { 
 get 
 { 
 return spacing; 
 } 
 set 
 { 
 spacing = value; 
 } 
 } 
 /// <summary>
 /// Width comes from ContentWidth, so set ContentWidth first.
 /// </summary>
 internal void SetContentHeight(float height) 
 { 
 SetSize(new SizeF(ContentWidth, height)); 
 } 
 internal void SetMinimumWidth(float width) 
 { 
 minimumWidth = width; 
 } 
 internal bool IsBroken 
 { 
 get 
 { 
 return isBroken; 
 } 
 set 
 { 
 isBroken = value; 
 } 
 } 
 internal float Baseline2 
 { 
 get 
 { 
 return baseline; 
 } 
 set 
 { 
 baseline = value; 
 } 
 } 
 } 
} 
