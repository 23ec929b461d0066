/*
 * Supplies a line-break box: an inline box that measures to an empty size and draws nothing, so
 * any effect comes from its place among sibling boxes.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class BreakBox : LayoutBox2 {
		public BreakBox(IBoxContent content, ILayoutBox container, RenderContext environment) : base(content, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, environment) { }

		protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF parentAvailable) {
			return System.Drawing.SizeF.Empty;
		}

		public override void Draw(GrapeCity.ActiveReports.Drawing.GraphicsRenderContext context, IBoxStatusHolder page) { }
	}
}
