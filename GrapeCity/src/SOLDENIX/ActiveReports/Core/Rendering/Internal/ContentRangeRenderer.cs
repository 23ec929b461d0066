/*
 * Draws a laid-out slice of a formatted-text item onto a graphics canvas. It draws the frame and
 * background first, then the item's measured HTML block, clipped and shifted to the slice's
 * position, and finally the clickable regions when the layout has none yet.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal sealed class ContentRangeRenderer : IGraphicsRenderer, IRenderer {
		public static readonly ContentRangeRenderer Instance = new ContentRangeRenderer();

		private ContentRangeRenderer() { }

		void IGraphicsRenderer.Render(GraphicsRenderContext grc, ILayoutArea layout) {
			FormattedContentRange contentRange = layout.ContentRange as FormattedContentRange;
			if (contentRange == null) {
				return;
			}

			// Borders are left off when the layout's parent is a CellCollection2.
			RenderHelpers2.RenderFrame(grc, layout, grc.DoBackground, !(layout.Parent is CellCollection2) && grc.DoBorders);
			DrawContent(grc, contentRange, new RectangleF(layout.Left, layout.Top, layout.Width, layout.Height));
			// Only an existing, empty interactivity list is filled, so a list that already holds
			// areas is not filled again.
			if (layout.InteractivityAreas is { Count: 0 }) {
				contentRange.ReportItem.ContainingBlock?.FillInteractivityMap(contentRange.ReportItem as IHasActionsMap, layout, PointF.Empty);
			}
		}

		private static void DrawContent(GraphicsRenderContext grc, FormattedContentRange range, RectangleF rect) {
			// The push/pop pair restores the clip and transform changed below.
			grc.Canvas.PushState();
			if (range != null) {
				grc.Canvas.IntersectClip(rect);
				grc.Canvas.Transform = MatrixEx.Translate(grc.Canvas.Transform, range.Offset.X + rect.Left, range.Offset.Y + rect.Top, MatrixOrderEx.Prepend);
				// FragmentStart stays -1 unless a horizontal split set it. A positive start such
				// as 4001 shifts the content left by 4001, so that part lands at the clip's left
				// edge.
				if (range.FragmentStart > 0f) {
					grc.Canvas.Transform = MatrixEx.Translate(grc.Canvas.Transform, 0f - range.FragmentStart, 0f, MatrixOrderEx.Prepend);
				}

				if (range.ReportItem.ContainingBlock != null) {
					range.ReportItem.ContainingBlock.Draw(grc, range);
				}
			}

			grc.Canvas.PopState();
		}
	}
}
