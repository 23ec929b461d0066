/*
 * Paints tool strips with a flat look: no border, a white background, and rounded fills or
 * outlines in ModernColors.Secondary behind hovered and checked items. WinForms calls these
 * overrides while painting a tool strip. The highlight shapes come from
 * RenderingTools.CreateRoundedRect and are drawn anti-aliased, either through the RenderingTools
 * helpers or inline with the Graphics settings saved and then restored. Items that are neither
 * hovered nor checked fall back to the base professional renderer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal class ModernToolStripRenderer : ToolStripProfessionalRenderer
	{
		public ModernToolStripRenderer()
		{
			// Turns off the base renderer's rounded strip corners so the white fill stays square.
			RoundedEdges = false;
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			// Do not draw the Border.
		}

		protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
		{
			// A pressed drop-down that has items returns early, so nothing is painted behind it in
			// that state.
			if (e.Item is ToolStripDropDownItem item && item.Pressed)
			{
				if (item.HasDropDownItems)
				{
					return;
				}
			}

			if (!e.Item.Selected)
			{
				base.OnRenderDropDownButtonBackground(e);
				return;
			}

			// The shape is inset by one pixel on each side: a 24x22 item gives a 22x20 shape at
			// (1,1).
			GraphicsPath path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));

			SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;
			PixelOffsetMode oldPixelOffsetMode = e.Graphics.PixelOffsetMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			e.Graphics.FillPath(new SolidBrush(ModernColors.Secondary), path);
			e.Graphics.SmoothingMode = oldSmoothingMode;
			e.Graphics.PixelOffsetMode = oldPixelOffsetMode;
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			if (e.ToolStrip is MenuStrip)
			{
				Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
				using (Brush brush = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(brush, bounds);
				}
			}
			else
			{
				Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
				using (Brush brush = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(brush, bounds);
				}
			}
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			// The checked state is tested first, so a checked button keeps its 2-pixel outline
			// even while hovered.
			if (e.Item is ToolStripButton button && button.CheckState == CheckState.Checked)
			{
				GraphicsPath path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));

				RenderingTools.DrawPath(e.Graphics, new Pen(ModernColors.Secondary, 2), path);
			}
			else if (!e.Item.Selected)
			{
				base.OnRenderButtonBackground(e);
			}
			else
			{
				// The hover fill is inset less than the checked outline: a 24x22 button gives a
				// 23x21 shape.
				GraphicsPath path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 1, e.Item.Size.Height - 1));

				RenderingTools.FillPath(e.Graphics, new SolidBrush(ModernColors.Secondary), path);
			}
		}
	}
}
