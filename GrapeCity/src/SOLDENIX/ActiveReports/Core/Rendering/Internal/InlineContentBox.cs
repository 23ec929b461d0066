/*
 * Lays out nothing itself; it only gathers the boxes for its element's children.
 */
using GrapeCity.ActiveReports.Drawing; 
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes; 
using System.Collections.Generic; 
namespace GrapeCity.ActiveReports.Core.Rendering.Internal 
{ 
 internal sealed class InlineContentBox : LayoutBox2 
 { 
 private IList<LayoutBox2> children; 
 internal InlineContentBox(StyledElement element, ILayoutBox container, RenderContext context) : base(IBoxContent.Create(element), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, context) 
 { 
 } 
 /// <summary>
 /// Takes no room and draws nothing of its own: its children are laid out and drawn in the container.
 /// </summary>
 protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF available) 
 { 
 return System.Drawing.SizeF.Empty; 
 } 
 public override void Draw(GraphicsRenderContext context, IBoxStatusHolder holder) 
 { 
 } 
 public override IList<LayoutBox2> Children 
 { 
 get 
 { 
 if (children == null) 
 { 
 children = new List<LayoutBox2>(); 
 if (Content.Element.FirstChild != null) 
 { 
 // The boxes are enumerated with this box's Container, not this box, as their container, so they
 // are laid out as part of the surrounding box. This runs once, and Content.Element must be
 // present.
 BoxEnumerator enumerator = BoxEnumerator.Create(Content.Element.FirstChild, Container, false, RenderContext); 
 while (enumerator.MoveNext()) 
 { 
 children.Add(enumerator.Current); 
 } 
 } 
 } 
 return children; 
 } 
 } 
 } 
} 
