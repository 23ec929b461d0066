/*
 * Rendering and metrics contract for designer controls: it draws borders, edges, text, buttons,
 * images and shaded rectangles, splits bounds into button and content rectangles, converts inches
 * and 96-DPI sizes to current pixels, and supplies the shared colors, brushes, pens, fonts,
 * control info and chart gallery info. GetButtonRect and GetContentRect take the same bounds, flat
 * flag, width and alignment, so callers pass matching arguments to get the two regions of one
 * area.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IControlRendering
    {
        // Rendering
        void DrawBorder(Control forControl, PaintEventArgs pe, EdgeStyle style, Edges edges);

        void DrawEdge(Graphics graphics, Point start, Point end);

        /// <summary>
        /// The three DrawString overloads differ only in how appearance is given: a brush with a
        /// StringFormat, a brush alone, or a plain Color.
        /// </summary>
        void DrawString(Graphics graphics, string text, Font font, Brush textBrush, Rectangle bounds, StringFormat stringFormat);

        void DrawString(Graphics graphics, string text, Font font, Brush textBrush, Rectangle bounds);

        void DrawString(Graphics graphics, string text, Font font, Color textColor, Rectangle bounds);

        /// <summary>
        /// image is nullable, so a button can be drawn with no image; the bool flags carry its
        /// pressed, focus, hover, enabled and flat state.
        /// </summary>
        void DrawButton(Graphics graphics, Rectangle bounds, Image? image, bool isPressed, bool isFocused, bool isMouseOverButton, bool enabled, bool flat, ControlColors controlColors);

        void DrawImage(Graphics graphics, Image image, int x, int y);

        void DrawImage(Graphics graphics, Image image, Rectangle bounds);

        void DrawImageDisabled(Graphics graphics, Image image, Rectangle bounds);

        Rectangle GetButtonRect(Rectangle bounds, bool flat);

        /// <summary>
        /// The overloads add the button width, then the alignment; the shorter ones leave these to
        /// the implementation.
        /// </summary>
        Rectangle GetButtonRect(Rectangle bounds, bool flat, int buttonWidth);

        Rectangle GetButtonRect(Rectangle bounds, bool flat, int buttonWidth, ButtonAlign buttonAlign);

        Rectangle GetContentRect(Rectangle bounds, bool flat);

        Rectangle GetContentRect(Rectangle bounds, bool flat, int buttonWidth, ButtonAlign buttonAlign);

        int ControlIndent { get; }

        // Miscellaneous
        void DrawControlBackground(PaintEventArgs e);

        /// <summary>
        /// Converts inches to pixels separately for each axis, since DpiX and DpiY can differ; at
        /// 96 DPI, 0.25 in is 24 px.
        /// </summary>
        int InchesToPixelsX(float inchesX);

        int InchesToPixelsY(float inchesY);

        /// <summary>
        /// Scales a size given for 96 DPI to the current DPI on each axis; at 144 DPI, 10 scales to
        /// 10 × 144 / 96 = 15.
        /// </summary>
        int ScaleToCurrentDpiX(int widthAt96Pdi);

        int ScaleToCurrentDpiY(int heightAt96Pdi);

        float DpiX { get; }

        float DpiY { get; }

        // Styles
        ControlColors Colors { get; }

        ControlBrushes Brushes { get; }

        ControlPens Pens { get; }

        ControlFonts Fonts { get; }

        Color[] CustomColors { get; }

        void CenterVertically(Control child);

        ControlInfo ControlInfo(System.Type control);

        // Chart gallery
        ChartGalleryInfo ChartGalleryInfo { get; }

        /// <summary>
        /// The optional fill and border colors default to null, which leaves the choice to the
        /// implementation.
        /// </summary>
        void DrawHorizontalConvexRectangle(Rectangle bounds, Graphics g, Color? color = null, Color? borderColor = null);

        void DrawHorizontalConcaveRectangle(Rectangle bounds, Graphics g, Color? color = null, Color? borderColor = null);

        void DrawVerticalConvexRectangle(Rectangle bounds, Graphics g, Color? color = null, Color? borderColor = null);

        void DrawVerticalConcaveRectangle(Rectangle bounds, Graphics g, Color? color = null, Color? borderColor = null);

        void DrawFrameRectangle(Rectangle bounds, Graphics g, Color? color = null);
    }
}
