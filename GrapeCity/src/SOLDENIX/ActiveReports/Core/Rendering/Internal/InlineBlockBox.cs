/*
 * Adds nothing to BlockBox; it passes the element, container and render context straight to its
 * constructor.
 */
using GrapeCity.ActiveReports.Drawing; 
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes; 
namespace GrapeCity.ActiveReports.Core.Rendering.Internal 
{ 
 internal class InlineBlockBox : BlockBox 
 { 
 public InlineBlockBox(StyledElement element, ILayoutBox container, RenderContext context) : base(element, container, context) 
 { 
 } 
 } 
} 
