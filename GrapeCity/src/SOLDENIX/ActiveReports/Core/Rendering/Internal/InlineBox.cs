/*
 * Defines an inline layout box that reports no content size of its own and, when drawn, fills a
 * rectangle of its current Size with solid blue.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class InlineBox : LayoutBox2 {
		public InlineBox(IBoxContent content, ILayoutBox container, RenderContext environment) : base(content, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, environment) { }

		/// <summary>
		/// Ignores the available space and reports zero width and height for the content.
		/// </summary>
		protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF parentAvailable) {
			return System.Drawing.SizeF.Empty;
		}

		/// <summary>
		/// The fill starts at the local origin, not at Location, and the brush is disposed once the
		/// single fill is done.
		/// </summary>
		public override void Draw(GrapeCity.ActiveReports.Drawing.GraphicsRenderContext context, IBoxStatusHolder page) {
			using (GrapeCity.ActiveReports.Drawing.BrushEx brush = context.Canvas.CreateSolidBrush(System.Drawing.Color.Blue))
				context.Canvas.FillRectangle(brush, new System.Drawing.RectangleF(System.Drawing.PointF.Empty, Size));
		}
	}
}
