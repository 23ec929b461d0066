/*
 * Draws a formatted-text layout area. It paints the frame, then draws the owner's measured block,
 * clipped to the area and shifted to the slice held by the area's FormattedContentRange. It then
 * fills the interactivity map when the device supports interactivity. One shared instance is used,
 * and it keeps no state.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	sealed class FormattedTextRenderer : IGraphicsRenderer
	{
		#region Singleton
		private FormattedTextRenderer() { }
		public static readonly FormattedTextRenderer Instance = new FormattedTextRenderer();
		#endregion

		void IGraphicsRenderer.Render(GraphicsRenderContext renderContext, ILayoutArea area)
		{
            FormattedContentRange range = area.ContentRange as FormattedContentRange;

		    if (range == null)
		        return;

			// Borders are not drawn when the area's parent is a GridCellList.
			GraphicalUtils.RenderFrame(renderContext, area, renderContext.DoBackground, !(area.Parent is GridCellList) && renderContext.DoBorders);
			RenderPage(renderContext, range, new RectangleF(area.Left, area.Top, area.Width, area.Height));

		    // The map is filled only when the area's interactivity list exists and is empty, so a
		    // list that already has entries is not filled again.
		    if (renderContext.TargetDevice[Features.FeatureInteractivity].Supported && area.InteractivityAreas != null && area.InteractivityAreas.Count == 0)
		    {
                range.OwnerContainer.ContainingBlock?.FillInteractivityMap(range.OwnerContainer as IHasActionsMap, area, PointF.Empty);
		    }
		}

		private static void RenderPage(GraphicsRenderContext renderContext, FormattedContentRange range, RectangleF rect)
		{
			// PushState and PopState bracket the clip and transforms so they do not carry over
			// into later drawing.
			renderContext.Canvas.PushState();
			if (range != null)
			{
				renderContext.Canvas.IntersectClip(rect);
				// The prepended translations move content to the area origin plus the range
				// offset, then left by HorizontalStart, so with a start of 401 the content at X
				// 401 lands at the area's left edge.
				renderContext.Canvas.Transform = MatrixEx.Translate(renderContext.Canvas.Transform, range.Offset.X + rect.Left, range.Offset.Y + rect.Top, MatrixOrderEx.Prepend);
				if (range.HorizontalStart > 0)
					renderContext.Canvas.Transform = MatrixEx.Translate(renderContext.Canvas.Transform, -range.HorizontalStart, 0, MatrixOrderEx.Prepend);

                if (range.OwnerContainer.ContainingBlock != null)
                    range.OwnerContainer.ContainingBlock.Draw(renderContext, range);
			}
			renderContext.Canvas.PopState();
		}
	}
}
