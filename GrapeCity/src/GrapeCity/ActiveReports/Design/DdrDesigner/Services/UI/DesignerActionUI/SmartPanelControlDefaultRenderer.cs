/*
 * Paints SmartPanelControl in its Default style. SmartPanelControl.OnPaint calls
 * RenderControlBackground and then RenderTitle, and the selected page's Paint event is routed to
 * RenderPanelBackground. The bounds properties recompute their rectangles from the panel's current
 * client size on every read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal sealed class SmartPanelControlDefaultRenderer : ISmartPanelControlRenderer
    {
        private readonly SmartPanelControl _smartPanel;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Zero height, so TitleBounds is an empty strip and the navigation bar starts at the very
        /// top.
        /// </summary>
        private const int TitleBarHeight = 0;
        private const int NavigationBarHeight = 24;
        private const int NavigationBarBorderSize = 2;
        public const int PanelPadding = 8;

        public SmartPanelControlDefaultRenderer(SmartPanelControl smartPanel, IServiceProvider serviceProvider)
        {
            _smartPanel = smartPanel;
            _serviceProvider = serviceProvider;
        }

        private SmartPanelControl SmartPanel => _smartPanel;

        public Rectangle TitleBounds => new Rectangle(0, 0, SmartPanel.ClientSize.Width, TitleBarHeight);

        public Rectangle NavigationBarBounds => new Rectangle(
            0,
            0,
            SmartPanel.ClientSize.Width,
            NavigationBarHeight + NavigationBarBorderSize
        );

        public Rectangle PanelBounds
        {
            get
            {
                // Places the panel 8 pixels below the 26-pixel navigation bar and insets it by 8
                // on every side. For a 400x300 client area, top = 26 + 8 = 34, which gives (8, 34,
                // 384, 258).
                int top = NavigationBarBounds.Bottom + SmartPanelControlDefaultRenderer.PanelPadding;
                return new Rectangle(
                    SmartPanelControlDefaultRenderer.PanelPadding,
                    top,
                    SmartPanel.ClientSize.Width - SmartPanelControlDefaultRenderer.PanelPadding * 2,
                    SmartPanel.ClientSize.Height - (top + SmartPanelControlDefaultRenderer.PanelPadding)
                );
            }
        }


        public void RenderTitle(Graphics g)
        {
            if (SmartPanel.Parent == null)
            {
                return;
            }

            // Copies the current step's title into the parent's caption on every repaint, so the
            // host window's title follows the selected step. With no wizard group or step, the
            // title is null.
            SmartPanel.Parent.Text = SmartPanel.SelectedStep?.Title;
        }

        public void RenderControlBackground(Graphics g, Rectangle clipRectangle)
        {
            g.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, clipRectangle);
        }

        public void RenderPanelBackground(PaintEventArgs pe)
        {
            pe.Graphics.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, pe.ClipRectangle);
        }

        /// <summary>
        /// Returns a new ToolbarExDefaultRenderer on every call.
        /// </summary>
        public IToolbarExRenderer GetToolbarRenderer() => new ToolbarExDefaultRenderer(_serviceProvider);
    }
}
