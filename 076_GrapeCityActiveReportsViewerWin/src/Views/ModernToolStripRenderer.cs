/*
 * Paints tool strips in a flat style: borders are skipped, backgrounds are filled white, and
 * hovered or checked buttons get a rounded highlight in ModernColors.Secondary. Rounded shapes
 * come from RenderingTools.CreateRoundedRect. The button highlights are drawn through
 * RenderingTools, while the drop-down highlight sets and restores the same anti-aliasing modes
 * inline. Items in any other state fall back to the base professional renderer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal class ModernToolStripRenderer : ToolStripProfessionalRenderer
    {
        public ModernToolStripRenderer() : base()
        {
            // With RoundedEdges off, the base renderer paints square strip corners to match the
            // flat look.
            this.RoundedEdges = false;
        }

        /// <summary>
        /// The empty override means no border line is painted around any tool strip.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            //don't paint border
        }

        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            var item = e.Item as ToolStripDropDownItem;
            // A pressed item with no child items is not caught here and falls through to the
            // selection logic below.
            if (item != null && item.Pressed)
            {
                if (item.HasDropDownItems)
                {
                    //don't paint selection for dropdown button when opened items collection
                    return;
                }
            }
            // Unselected items keep the base renderer's default background.
            if (!e.Item.Selected)
            {
                base.OnRenderDropDownButtonBackground(e);
                return;
            }
            // The rectangle is inset one pixel on each side, so a 24x22 item gives a 22x20
            // rectangle at (1,1).
            var rect = new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2);
            using (var path = RenderingTools.CreateRoundedRect(rect))
            using (var brush = new SolidBrush(ModernColors.Secondary))
            {
                // The smoothing and pixel-offset modes are saved and restored around the fill so
                // later drawing on the shared Graphics is unaffected.
                var oldSmoothingMode = e.Graphics.SmoothingMode;
                var oldOffsetMode = e.Graphics.PixelOffsetMode;
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                e.Graphics.FillPath(brush, path);
                e.Graphics.SmoothingMode = oldSmoothingMode;
                e.Graphics.PixelOffsetMode = oldOffsetMode;
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is MenuStrip)
            {
                var rect = new Rectangle(Point.Empty, e.ToolStrip.Size);
                using (var brush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
            else
            {
                var rect = new Rectangle(Point.Empty, e.ToolStrip.Size);
                using (var brush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            var button = e.Item as ToolStripButton;
            // The checked state is tested first, so a checked button keeps its 2-pixel rounded
            // outline even while hovered and never gets the hover fill.
            if (button != null && (button.CheckState) == CheckState.Checked)
            {
                var bounds = new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2);
                using (var path = RenderingTools.CreateRoundedRect(bounds))
                using (var pen = new Pen(ModernColors.Secondary, 2))
                {
                    RenderingTools.DrawPath(e.Graphics, pen, path);
                }
            }
            else if (!e.Item.Selected)
            {
                base.OnRenderButtonBackground(e);
                return;
            }
            else
            {
                // This hover fill is one pixel smaller than the item in each direction and starts
                // at (1,1), so a 24x22 button gives a 23x21 rectangle.
                var rect = new Rectangle(1, 1, e.Item.Size.Width - 1, e.Item.Size.Height - 1);
                using (var path = RenderingTools.CreateRoundedRect(rect))
                using (var brush = new SolidBrush(ModernColors.Secondary))
                {
                    RenderingTools.FillPath(e.Graphics, brush, path);
                }
            }
        }
    }
}
