/*
 * Default toolbar renderer: fills the background with a vertical gradient. For each visible button
 * it draws a fill and outline that depend on its state, a centered image and, when focused, a
 * focus rectangle. Colors come from the ControlRendering carried by the render arguments.
 * Separators draw nothing, so they show as blank space of their own width, and items are spaced 2
 * pixels apart.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarExDefaultRenderer : IToolbarExRenderer
	{
		private readonly IControlRendering _controlRendering;

		public ToolbarExDefaultRenderer(IServiceProvider serviceProvider)
		{
			_controlRendering = new ControlRendering(serviceProvider, null);
		}

		public void RenderToolbarBackground(ToolbarExRenderArgs e)
		{
			using (var backgroundBrush = new LinearGradientBrush(e.Bounds,
				e.ControlRendering.Colors.ToolbarBackgroundStart,
				e.ControlRendering.Colors.ToolbarBackgroundEnd,
				90F))
			{
				e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
			}
		}

		public void RenderToolbarButton(ToolbarExItemRenderArgs e)
		{
			if (!e.Item.Visible)
				return;

			if (e.Item.Enabled)
			{
				// paint item background
				var color = e.ControlRendering.Colors.Selected;
				// Enabled items get a fill only when hovered or selected: hovered and selected
				// uses SelectedHighlight, while every other filled case uses Selected.
				if (e.IsMouseOver)
				{
					if (e.Item.Selected)
						color = e.ControlRendering.Colors.SelectedHighlight;
					using (var existingColorBrush = new SolidBrush(color))
						e.Graphics.FillRectangle(existingColorBrush, e.Bounds);
				}
				else if (e.Item.Selected)
				{
					using (var existingColorBrush = new SolidBrush(color))
						e.Graphics.FillRectangle(existingColorBrush, e.Bounds);
				}
			}

			// item highlighter when mouse over
			if (e.Item.Enabled && (e.IsMouseOver || e.Item.Selected))
			{
				using (var pen = new Pen(e.ControlRendering.Colors.ActiveCaptionStart, 1f))
				{
					var rect = e.Item.Bounds;
					// Shrinks by one because a one-pixel pen draws the right and bottom edges
					// outside the width; a 20×20 item gets an outline on pixels 0 to 19.
					rect.Width -= 1;
					rect.Height -= 1;
					e.Graphics.DrawRectangle(pen, rect);
				}
			}

			// item image
			var image = ((ToolbarItemBase)(object)e.Item).Image;
			if (image != null)
			{
				// Centers the image, clamped so that a larger image starts at the top-left; for
				// example, width 20 and image width 16 give an offset of 2.
				int left = e.Bounds.Left + Math.Max(0, (e.Bounds.Width - image.Width) / 2);
				int top = e.Bounds.Top + Math.Max(0, (e.Bounds.Height - image.Height) / 2);
				var bounds = new Rectangle(left, top, image.Width, image.Height);
				if (e.Item.Enabled)
					e.ControlRendering.DrawImage(e.Graphics, image, bounds);
				else
					e.ControlRendering.DrawImageDisabled(e.Graphics, image, bounds);
			}

			// focus cues
			if (e.Focused)
			{
				var rect = e.Bounds;
				rect.Inflate(-1, -1);
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}
		}

		public void RenderSeparator(ToolbarExItemRenderArgs e)
		{
			// separators item are empty space, don't draw anything
		}

		public int ItemSpacing
		{
			get { return 2; }
		}
	}
}
