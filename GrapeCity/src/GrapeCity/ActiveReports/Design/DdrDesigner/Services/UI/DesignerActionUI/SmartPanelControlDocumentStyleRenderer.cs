/*
 * Paints SmartPanelControl in its DocumentView style, which ReInitializeStyle installs, and also
 * acts as that style's toolbar renderer by returning itself from GetToolbarRenderer. The layout
 * has no title area, a 24-pixel navigation bar at the top, and a panel that fills the rest of the
 * client area without padding. Toolbar painting layers two vertical gradients under a three-sided
 * border. Each button's fill and border depend on whether it is selected, hovered and enabled, and
 * its image and focus cue are drawn on top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal sealed class SmartPanelControlDocumentStyleRenderer : ISmartPanelControlRenderer, IToolbarExRenderer
    {
        private readonly SmartPanelControl _smartPanel;
        private const int NavigationBarHeight = 24;
        private const int PanelPadding = 0;

        public SmartPanelControlDocumentStyleRenderer(SmartPanelControl smartPanel)
        {
            _smartPanel = smartPanel;
        }

        private SmartPanelControl SmartPanel => _smartPanel;

        /// <summary>
        /// This style has no title area, and RenderTitle draws nothing to match.
        /// </summary>
        public Rectangle TitleBounds => Rectangle.Empty;

        public Rectangle NavigationBarBounds => new Rectangle(
            0,
            0,
            SmartPanel.ClientSize.Width,
            NavigationBarHeight
        );

        public Rectangle PanelBounds
        {
            get
            {
                // The panel starts right under the navigation bar and takes the rest of the
                // height. For a 400x300 client area this gives (0, 24, 400, 276).
                int top = NavigationBarBounds.Bottom;
                return new Rectangle(
                    0,
                    top,
                    SmartPanel.ClientSize.Width,
                    SmartPanel.ClientSize.Height - top
                );
            }
        }

        public void RenderTitle(Graphics g)
        {
        }

        public void RenderControlBackground(Graphics g, Rectangle clipRectangle)
        {
            g.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, clipRectangle);
        }

        public void RenderPanelBackground(PaintEventArgs pe)
        {
            pe.Graphics.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, pe.ClipRectangle);
        }

        public IToolbarExRenderer GetToolbarRenderer() => this;

        public void RenderToolbarBackground(ToolbarExRenderArgs e)
        {
            Rectangle r = e.Bounds;
            // The dark gradient covers the whole bounds first. The lighter gradient is then drawn
            // one pixel in from the top and left, so a one-pixel dark edge remains on those two
            // sides.
            Rectangle rcFill1 = new Rectangle(r.X, r.Y, r.Width, r.Height);

            using (LinearGradientBrush backBrush = new LinearGradientBrush(
                rcFill1,
                e.ControlRendering.Colors.ControlStartDark,
                e.ControlRendering.Colors.ControlEndDark,
                90f
            ))
            {
                e.Graphics.FillRectangle(backBrush, rcFill1);
            }

            Rectangle rcFill2 = new Rectangle(r.X + 1, r.Y + 1, r.Width - 1, r.Height - 1);
            using (LinearGradientBrush backBrush = new LinearGradientBrush(
                rcFill2,
                e.ControlRendering.Colors.ControlStart,
                e.ControlRendering.Colors.ControlEnd,
                90f
            ))
            {
                e.Graphics.FillRectangle(backBrush, rcFill2);
            }
            
            // Width and height are reduced by 1 so the right line falls inside the bounds. For
            // bounds (0, 0, 100, 24) the lines run along y = 0, x = 0 and x = 99, and no bottom
            // line is drawn.
            using (Pen borderPen = new Pen(e.ControlRendering.Colors.ControlEndDark, 1))
            {
                Rectangle drawRec = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height - 1);
                e.Graphics.DrawLine(borderPen, drawRec.Left, drawRec.Top, drawRec.Right, drawRec.Top);
                e.Graphics.DrawLine(borderPen, drawRec.Left, drawRec.Top, drawRec.Left, drawRec.Bottom);
                e.Graphics.DrawLine(borderPen, drawRec.Right, drawRec.Top, drawRec.Right, drawRec.Bottom);
            }
        }

        public void RenderToolbarButton(ToolbarExItemRenderArgs e)
        {
            if (e.Item.Selected)
            {
                // Brushes from the Create methods are disposed here after filling. A selected
                // button that is hovered and enabled gets the light variant.
                Brush buttonBrush;
                if (e.IsMouseOver && e.Item.Enabled)
                {
                    buttonBrush = e.ControlRendering.Brushes.CreateControlLightBrush(e.Item.Bounds, 90f);
                }
                else
                {
                    buttonBrush = e.ControlRendering.Brushes.CreateControlBrush(e.Item.Bounds, 90f);
                }
                
                e.Graphics.FillRectangle(buttonBrush, e.Bounds);

                if (buttonBrush != null)
                {
                    buttonBrush.Dispose();
                }
            }
            else
            {
                if (e.IsMouseOver && e.Item.Enabled)
                {
                    using (Brush backBrush = new SolidBrush(e.ControlRendering.Colors.ContentLight))
                    {
                        e.Graphics.FillRectangle(backBrush, e.Bounds);
                    }
                }
                else
                {
                    // Idle unselected buttons reuse the ControlStart to ControlEnd gradient of the
                    // toolbar's inner fill, so they blend into the bar.
                    using (LinearGradientBrush backBrush = new LinearGradientBrush(
                        e.Bounds,
                        e.ControlRendering.Colors.ControlStart,
                        e.ControlRendering.Colors.ControlEnd,
                        90f
                    ))
                    {
                        e.Graphics.FillRectangle(backBrush, e.Bounds);
                    }
                }
            }

            if (e.Item.Enabled)
            {
                if (e.IsMouseOver || e.Item.Selected)
                {
                    using (Pen borderPen = new Pen(e.ControlRendering.Colors.ControlDark))
                    {
                        // Shrinking by one pixel keeps DrawRectangle's right and bottom edges
                        // inside the item bounds.
                        Rectangle rc = e.Item.Bounds;
                        rc.Width -= 1;
                        rc.Height -= 1;
                        e.Graphics.DrawRectangle(borderPen, rc);
                    }
                }
            }

            // Every item rendered here must be a ToolbarButton; otherwise this cast throws
            // InvalidCastException.
            Image image = ((ToolbarButton) e.Item).Image;
            if (image != null)
            {
                // Centers the image: a 16-pixel image in 24-pixel bounds gets an offset of 4. An
                // image larger than the bounds has its offset clamped to 0, so it is aligned to
                // the top-left.
                int x = e.Bounds.Left + Math.Max(0, (e.Bounds.Width - image.Width) / 2);
                int y = e.Bounds.Top + Math.Max(0, (e.Bounds.Height - image.Height) / 2);
                Rectangle drawingRect = new Rectangle(x, y, image.Width, image.Height);
                if (e.Item.Enabled)
                {
                    e.ControlRendering.DrawImage(e.Graphics, image, drawingRect);
                }
                else
                {
                    e.ControlRendering.DrawImageDisabled(e.Graphics, image, drawingRect);
                }
            }

            if (e.Focused)
            {
                var rc = e.Bounds;
                // The focus rectangle is inset one pixel so it sits just inside the button's edge.
                rc.Inflate(-1, -1);
                ControlPaint.DrawFocusRectangle(e.Graphics, rc);
            }
        }

        /// <summary>
        /// Separators draw nothing in this style.
        /// </summary>
        public void RenderSeparator(ToolbarExItemRenderArgs e)
        {
        }

        public int ItemSpacing => 2;
    }
}
