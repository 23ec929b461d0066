/*
 * Paints tool strips flat white with no border, and draws selected or checked items as rounded
 * shapes in ModernColors.Secondary. Items in any other state fall back to the professional
 * renderer. The rounded outline comes from RenderingTools.CreateRoundedRect. Antialiasing is
 * switched on only for each rounded fill or outline and then put back.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	internal class ModernToolStripRenderer : ToolStripProfessionalRenderer
	{
		public ModernToolStripRenderer()
		{
			// Turning this off keeps the corners square wherever the base renderer still draws.
			this.RoundedEdges = false;
		}

		/// <summary>
		/// Left empty so that no border is drawn around the strip.
		/// </summary>
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
		{
			// fixing not clearing hover background after pressing in system color theme.
			if(e.Item is ToolStripDropDownItem item && item.Pressed)
			{
				if(item.HasDropDownItems)
					return;
			}

			if(!e.Item.Selected)
			{
				base.OnRenderDropDownButtonBackground(e);
				return;
			}

			// The shape is inset by one pixel on each side, so a 24x22 item gets a 22x20 shape at
			// (1,1).
			var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));
			// The Graphics is shared with the rest of the strip's painting, so the original modes
			// are saved here and restored after the fill.
			var smoothingBe = e.Graphics.SmoothingMode;
			var pixelOffsetMode = e.Graphics.PixelOffsetMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;

			e.Graphics.FillPath(new SolidBrush(ModernColors.Secondary), path);

			e.Graphics.SmoothingMode = smoothingBe;
			e.Graphics.PixelOffsetMode = pixelOffsetMode;
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			if(e.ToolStrip is MenuStrip)
			{
				// The whole strip area is filled with white, replacing the base renderer's
				// background.
				var shape = new Rectangle(Point.Empty, e.ToolStrip.Size);
				using(var brush = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(brush, shape);
				}
			}
			else
			{
				var shape = new Rectangle(Point.Empty, e.ToolStrip.Size);
				using(var brush = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(brush, shape);
				}
			}
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			// A checked button gets only a 2 px outline, a selected unchecked one gets a fill, and
			// any other button uses the base look.
			if(e.Item is ToolStripButton button && button.CheckState == CheckState.Checked)
			{
				var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));
				RenderingTools.DrawPath(e.Graphics, new Pen(ModernColors.Secondary, 2), path);
			}
			else if(!e.Item.Selected)
			{
				base.OnRenderButtonBackground(e);
			}
			else
			{
				// The fill is inset by 1 rather than 2, so a 24-wide button gives a 23-wide shape.
				var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 1, e.Item.Size.Height - 1));
				RenderingTools.FillPath(e.Graphics, new SolidBrush(ModernColors.Secondary), path);
			}
		}
	}
}
