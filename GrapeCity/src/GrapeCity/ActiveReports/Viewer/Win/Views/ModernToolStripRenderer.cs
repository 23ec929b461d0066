/*
 * Paints WinForms tool strips and menus in a flat style. Strips get square corners, no border and
 * a plain white background. Hovered drop-down buttons and plain buttons get rounded highlight
 * shapes in ModernColors.Secondary, built and drawn through RenderingTools. Checked buttons get a
 * rounded outline instead of a fill. Unselected items fall back to the base professional renderer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Views {
  internal class ModernToolStripRenderer : ToolStripProfessionalRenderer {
    public ModernToolStripRenderer() {
      // Makes the base renderer draw square rather than rounded strip corners.
      RoundedEdges = false;
    }

    protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
      // Do nothing to prevent border
    }

    protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e) {
      var button = e.Item as ToolStripDropDownItem;
      // A pressed drop-down that has items gets no background here while its list is open; a
      // pressed one without items goes on to the hover check below.
      if (button != null && button.Pressed) {
        if (button.HasDropDownItems) {
          return;
        }
      }
      if (!e.Item.Selected) {
        base.OnRenderDropDownButtonBackground(e);
        return;
      }
      // Insets the shape by one pixel on each side, so a 24x22 item gets the rectangle
      // (1,1,22,20).
      var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));
      // The Graphics is shared with later item rendering, so both modes are saved and restored
      // around the fill.
      var prevSmoothingMode = e.Graphics.SmoothingMode;
      var prevPixelOffsetMode = e.Graphics.PixelOffsetMode;
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
      e.Graphics.FillPath(new SolidBrush(ModernColors.Secondary), path);
      e.Graphics.SmoothingMode = prevSmoothingMode;
      e.Graphics.PixelOffsetMode = prevPixelOffsetMode;
    }

    protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
      if (e.ToolStrip is MenuStrip) {
        var rect = new Rectangle(Point.Empty, e.ToolStrip.Size);
        using (var brush = new SolidBrush(Color.White)) {
          e.Graphics.FillRectangle(brush, rect);
        }
      }
      else {
        var rect = new Rectangle(Point.Empty, e.ToolStrip.Size);
        using (var brush = new SolidBrush(Color.White)) {
          e.Graphics.FillRectangle(brush, rect);
        }
      }
    }

    protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
      var button = e.Item as ToolStripButton;
      // The checked state is tested before hover, so a checked button always shows a 2-pixel
      // outline even under the mouse.
      if (button != null && button.CheckState == CheckState.Checked) {
        var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 2, e.Item.Size.Height - 2));
        RenderingTools.DrawPath(e.Graphics, new Pen(ModernColors.Secondary, 2), path);
      }
      else if (!e.Item.Selected) {
        base.OnRenderButtonBackground(e);
      }
      else {
        // This rectangle is one pixel larger than the checked outline's; for a 24x22 item it is
        // (1,1,23,21), reaching the item's right and bottom edges.
        var path1 = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.Item.Size.Width - 1, e.Item.Size.Height - 1));
        RenderingTools.FillPath(e.Graphics, new SolidBrush(ModernColors.Secondary), path1);
      }
    }
  }
}
