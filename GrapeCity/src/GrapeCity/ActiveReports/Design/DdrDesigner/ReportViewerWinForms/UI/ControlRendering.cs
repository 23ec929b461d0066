using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Singleton that provides drawing services for controls.
    /// </summary>
    public sealed class ControlRendering : IControlRendering, IColorableControl
    {
        /// <summary>
        /// Every public member forwards to this implementation, which may be shared with other
        /// ControlRendering instances through the service container.
        /// </summary>
        private IControlRendering Impl { get; }

        /// <summary>
        /// Creates an instance of the <see cref="ControlRendering"/> class.
        /// If a rendering implementation is found in the
        /// service provider's service container, that implementation is
        /// used instead of a new one.
        /// </summary>
        /// <param name="serviceProvider">Service provider.  Cannot be <see langword="null"/>.</param>
        /// <param name="themeManager">Theme manager used to color the rendering implementation.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceProvider"/> is <see langword="null"/>.
        /// </exception>
        public ControlRendering(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            // The implementation is chosen once, so a theme manager supplied later has no effect
            // on this instance.
            Impl = GetImpl(serviceProvider, themeManager);
        }

        private static IControlRendering GetImpl(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            // Passing a theme manager selects the themed implementation; the two types are
            // registered under separate service keys so both can exist side by side.
            var implType = themeManager == null ? typeof(ControlRenderingImpl) : typeof(VsControlRenderingImpl);
            // Reuses an implementation already registered for this type, so every caller sharing
            // the provider draws with the same colors and fonts.
            var result = serviceProvider.GetService(implType) as IControlRendering;
            if (result != null)
            {
                // A reused implementation is not added to the theme manager again, which avoids
                // registering it twice.
                return result;
            }

            // The provider itself is tried as a container first, then asked for one; either may be
            // missing.
            var container = (serviceProvider as IServiceContainer) ?? serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (implType == typeof (ControlRenderingImpl))
            {
                result = new ControlRenderingImpl(serviceProvider);
            }
            else
            {
                result = new VsControlRenderingImpl(serviceProvider);
                // Registering with the theme manager lets later theme changes recolor the new
                // implementation.
                themeManager.AddControl(result as IColorableControl);
            }
            // Without a container the implementation is not cached, and each ControlRendering then
            // builds its own.
            container?.AddService(implType, result);
            return result;
        }

        /// <summary>
        /// Draws a control border.
        /// </summary>
        /// <param name="forControl">The control whose border is to be painted.  May not be <see langword="null"/></param>
        /// <param name="pe">Paint event arugments.</param>
        /// <param name="style">Border style.</param>
        /// <param name="edges">Sides along which to draw painting.</param>
        public void DrawBorder(Control forControl, PaintEventArgs pe, EdgeStyle style, Edges edges)
            => Impl.DrawBorder(forControl, pe, style, edges);

        /// <summary>
        /// Draws a horizontal or a vertical line.
        /// </summary>
        /// <param name="graphics">Drawing surface</param>
        /// <param name="start">Start point of the line.</param>
        /// <param name="end">End point of the line.</param>
        public void DrawEdge(Graphics graphics, Point start, Point end) => Impl.DrawEdge(graphics, start, end);

        /// <summary>
        /// Draws string.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font</param>
        /// <param name="textBrush">The <see cref="Brush"/> to use for painting the text.</param>
        /// <param name="bounds">Bounds.</param>
        /// <param name="stringFormat">String formatting.</param>
        public void DrawString(Graphics graphics, string text, Font font, Brush textBrush, Rectangle bounds,
            StringFormat stringFormat) =>
            Impl.DrawString(graphics, text, font, textBrush, bounds, stringFormat);

        /// <summary>
        /// Draws string with the default string format.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font</param>
        /// <param name="textBrush">The <see cref="Brush"/> to use for painting the text.</param>
        /// <param name="bounds">Bounds.</param>
        public void DrawString(Graphics graphics, string text, Font font, Brush textBrush, Rectangle bounds)
            => Impl.DrawString(graphics, text, font, textBrush, bounds);

        /// <summary>
        ///Draws string with the default string format.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font</param>
        /// <param name="textColor">Color</param>
        /// <param name="bounds">Bounds.</param>
        public void DrawString(Graphics graphics, string text, Font font, Color textColor, Rectangle bounds)
            => Impl.DrawString(graphics, text, font, textColor, bounds);

        /// <summary>
        /// Draws a button.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="bounds">Button bounds.</param>
        /// <param name="image">Button image.</param>
        /// <param name="isPressed">Indicates whether the button should be rendered in the depresed state.</param>
        /// <param name="isFocused">Indicates whether the button has focus.</param>
        /// <param name="isMouseOverButton">Indicates whether the mouse is hovering over the button.</param>
        /// <param name="enabled">Indicates whether the button should be rendered as disabled.</param>
        /// <param name="flat">Style of border.</param>
        /// <param name="controlColors">Colors to use for rendering the button in disabled, normal, and mouse over modes.</param>
        public void DrawButton(Graphics graphics, Rectangle bounds, Image image,
            bool isPressed, bool isFocused, bool isMouseOverButton, bool enabled, bool flat, ControlColors controlColors)
            => Impl.DrawButton(graphics, bounds, image, isPressed, isFocused, isMouseOverButton, enabled, flat, controlColors);

        /// <summary>
        /// Draws an image at the specified location.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="image">Image to draw.</param>
        /// <param name="x">X-coordinate of the upper left corner of the drawn image.</param>
        /// <param name="y">Y-coordinate of the upper left corner of the drawn image.</param>
        public void DrawImage(Graphics graphics, Image image, int x, int y) => Impl.DrawImage(graphics, image, x, y);

        /// <summary>
        /// Draws an image at the specified bounds.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="image">Image to draw.</param>
        /// <param name="bounds">Bounds in which the image is drawn.</param>
        public void DrawImage(Graphics graphics, Image image, Rectangle bounds) => Impl.DrawImage(graphics, image, bounds);

        /// <summary>
        /// Draws an image at the specified location using the drop shadow effect.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="image">Image to draw.</param>
        /// <param name="bounds">Image location.</param>
        public void DrawImageDisabled(Graphics graphics, Image image, Rectangle bounds) => Impl.DrawImageDisabled(graphics, image, bounds);

        /// <summary>
        /// Gets the button's rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle used to draw button in.</param>
        /// <param name="flat">Indicator of border style.</param>
        /// <returns>Button's rectangle.</returns>
        public Rectangle GetButtonRect(Rectangle bounds, bool flat)
            => Impl.GetButtonRect(bounds, flat);

        /// <summary>
        /// Gets the button's rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle used to draw button in.</param>
        /// <param name="flat">Indicator of border style.</param>
        /// <param name="buttonWidth">Button width.</param>
        /// <returns>Button's rectangle.</returns>
        public Rectangle GetButtonRect(Rectangle bounds, bool flat, int buttonWidth)
            => Impl.GetButtonRect(bounds, flat, buttonWidth);

        /// <summary>
        /// Gets the button's rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle used to draw button in.</param>
        /// <param name="flat">Indicator of border style.</param>
        /// <param name="buttonWidth">Button width.</param>
        /// <param name="buttonAlign">Button align.</param>
        /// <returns>Button's rectangle.</returns>
        public Rectangle GetButtonRect(Rectangle bounds, bool flat, int buttonWidth, ButtonAlign buttonAlign)
            => Impl.GetButtonRect(bounds, flat, buttonWidth, buttonAlign);

        /// <summary>
        /// Gets the button's rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle used to draw button in.</param>
        /// <param name="flat">Indicator of border style.</param>
        /// <returns>Button's rectangle.</returns>
        public Rectangle GetContentRect(Rectangle bounds, bool flat)
            => Impl.GetContentRect(bounds, flat);

        /// <summary>
        /// Gets the button's rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle used to draw button in.</param>
        /// <param name="flat">Indicator of border style.</param>
        /// <param name="buttonWidth">Button width.</param>
        /// <param name="buttonAlign">Button align.</param>
        /// <returns>Button's rectangle.</returns>
        public Rectangle GetContentRect(Rectangle bounds, bool flat, int buttonWidth,
            ButtonAlign buttonAlign)
            => Impl.GetContentRect(bounds, flat, buttonWidth, buttonAlign);

        /// <summary>
        /// Horizontal indent between controls.
        /// </summary>
        public int ControlIndent => Impl.ControlIndent;

        /// <summary>
        /// Draws control background.
        /// </summary>
        /// <param name="e">PaintEventArgs.</param>
        public void DrawControlBackground(PaintEventArgs e)
            => Impl.DrawControlBackground(e);

        #region ScreenCoordinateSystem

        /// <summary>
        /// Converts a horizontal coordinate in inches to pixels.
        /// </summary>
        /// <param name="inchesX">Value to convert expressed in inches.</param>
        /// <returns>Value converted to pixels.</returns>
        public int InchesToPixelsX(float inchesX)
            => Impl.InchesToPixelsX(inchesX);

        /// <summary>
        /// Converts a vertical coordinate in inches to pixels.
        /// </summary>
        /// <param name="inchesY">Value to convert expressed in inches.</param>
        /// <returns>Value converted to pixels.</returns>
        public int InchesToPixelsY(float inchesY) => Impl.InchesToPixelsY(inchesY);

        /// <summary>
        /// The vertical gap between two stacked smart panel controls, as LayoutUtils works it out for this rendering.
        /// </summary>
        public int GetGap(Control previousControl, Control currentControl) => GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap(this, previousControl, currentControl);

        /// <summary>
        /// The left indention of a smart panel control, as LayoutUtils works it out for this rendering.
        /// </summary>
        public int GetIndention(Control control) => GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetIndention(this, control);

        /// <summary>
        /// The horizontal gutter between two side-by-side smart panel controls, as LayoutUtils works it out.
        /// </summary>
        public int GetGutter(Control leftControl, Control rightControl) => GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(this, leftControl, rightControl);

        /// <summary>
        /// Converts value in DPI 96 for <see cref="DpiX"/> to current specified DPI for <see cref="DpiX"/>.
        /// </summary>
        /// <param name="widthAt96Pdi">DPI 96 value.</param>
        /// <returns>Value converted to current specified DPI.</returns>
        public int ScaleToCurrentDpiX(int widthAt96Pdi)
            => Impl.ScaleToCurrentDpiX(widthAt96Pdi);

        /// <summary>
        ///  Converts value in DPI 96 for <see cref="DpiY"/> to current specified DPI for <see cref="DpiY"/>.
        /// </summary>
        /// <param name="heightAt96Pdi">DPI 96 value.</param>
        /// <returns>Value converted to current specified DPI.</returns>
        public int ScaleToCurrentDpiY(int heightAt96Pdi)
            => Impl.ScaleToCurrentDpiY(heightAt96Pdi);

        /// <summary>
        /// Horizontal resolution of the display device for which the system is configured.
        /// </summary>
        public float DpiX => Impl.DpiX;

        /// <summary>
        /// Vertical resolution of the display device for which the system is configured.
        /// </summary>
        public float DpiY => Impl.DpiY;
        #endregion

        #region Look&Feel Components

        /// <summary>
        /// Gets a reference to the <see cref="ControlColors"/> instance.
        /// </summary>
        public ControlColors Colors => Impl.Colors;


        /// <summary>
        /// Gets a reference to the <see cref="ControlBrushes"/> instance.
        /// </summary>
        public ControlBrushes Brushes => Impl.Brushes;


        /// <summary>
        /// Gets a reference to the <see cref="ControlPens"/> instance.
        /// </summary>
        public ControlPens Pens => Impl.Pens;


        /// <summary>
        /// Gets a reference to the <see cref="ControlFonts"/> instance.
        /// </summary>
        public ControlFonts Fonts => Impl.Fonts;

        /// <summary>
        /// Gets a reference to an array of colors used in color pickers.
        /// </summary>
        public Color[] CustomColors => Impl.CustomColors;
        #endregion

        /// <summary>
        /// Centers vertically the supplied control.
        /// </summary>
        /// <param name="child">The control to be centered.</param>
        public void CenterVertically(Control child)
            => Impl.CenterVertically(child);

        /// <summary>
        /// Gets information about the specified type of <see cref="Control"/>.
        /// </summary>
        /// <param name="control">Control type for which to get <see cref="ControlInfo"/> instance.
        /// </param>
        /// <returns>Reference to control info.</returns>
        public ControlInfo ControlInfo(Type control)
            => Impl.ControlInfo(control);

        /// <summary>
        ///  Gets a reference to the <see cref="ChartGalleryInfo"/> instance.
        /// </summary>
        public ChartGalleryInfo ChartGalleryInfo => Impl.ChartGalleryInfo;

        /// <summary>
        /// Draws a convex rectangle on bounds using g and color for background draw with different tone and borderColor for borders.
        /// </summary>
        /// <param name="bounds">Required bounds.</param>
        /// <param name="g">Drawn graphics.</param>
        /// <param name="color">Color of background.</param>
        /// <param name="borderColor">Color of borders.</param>
        public void DrawHorizontalConvexRectangle(Rectangle bounds, Graphics g, Color? color = default,
            Color? borderColor = default)
            => Impl.DrawHorizontalConvexRectangle(bounds, g, color, borderColor);


        /// <summary>
        /// Draws a concave rectangle on bounds using g and color for background draw with different tone and borderColor for borders.
        /// </summary>
        /// <param name="bounds">Required bounds.</param>
        /// <param name="g">Drawn graphics.</param>
        /// <param name="color">Color of background.</param>
        /// <param name="borderColor">Color of borders.</param>
        public void DrawHorizontalConcaveRectangle(Rectangle bounds, Graphics g, Color? color = default,
            Color? borderColor = default)=> Impl.DrawHorizontalConcaveRectangle(bounds, g, color, borderColor);


        /// <summary>
        /// Draws a vertical convex rectangle on bounds using g and color for background draw with different tone and borderColor for borders.
        /// </summary>
        /// <param name="bounds">Required bounds.</param>
        /// <param name="g">Drawn graphics.</param>
        /// <param name="color">Color of background.</param>
        /// <param name="borderColor">Color of borders.</param>
        public void DrawVerticalConvexRectangle(Rectangle bounds, Graphics g, Color? color = default,
            Color? borderColor = default)=> Impl.DrawVerticalConvexRectangle(bounds, g, color, borderColor);


        /// <summary>
        /// Draws a vertical concave rectangle on bounds using g and color for background draw with different tone and borderColor for borders.
        /// </summary>
        /// <param name="bounds">Required bounds.</param>
        /// <param name="g">Drawn graphics.</param>
        /// <param name="color">Color of background.</param>
        /// <param name="borderColor">Color of borders.</param>
        public void DrawVerticalConcaveRectangle(Rectangle bounds, Graphics g, Color? color = default,
            Color? borderColor = default)
            => Impl.DrawVerticalConcaveRectangle(bounds, g, color, borderColor);


        /// <summary>
        /// Draws a frame rectangle on bounds using g and color for background draw with different tone.
        /// </summary>
        /// <param name="bounds">Required bounds.</param>
        /// <param name="g">Drawn graphics.</param>
        /// <param name="color">Color of background.</param>
        public void DrawFrameRectangle(Rectangle bounds, Graphics g, Color? color = default)
            => Impl.DrawFrameRectangle(bounds, g, color);

        #region IColorableControl
        /// <summary>
        /// Returns an empty sequence rather than null when the implementation is not colorable.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
            => (Impl as IColorableControl)?.GetElements() ?? new ColorableElement[] { };

        /// <summary>
        /// Returns an empty sequence when the implementation is not colorable, so callers can
        /// enumerate without a null check.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IColorableControl> GetChildControls()
            => (Impl as IColorableControl)?.GetChildControls() ?? new IColorableControl[] {};

        /// <summary>
        /// Reads null and ignores writes when the implementation is not colorable.
        /// </summary>
        public Action<IColorableControl> ReApplyColors
        {
            // Reads the callback from the shared implementation, so all wrappers see the same
            // value.
            get => (Impl as IColorableControl)?.ReApplyColors;
            // A value set through one wrapper replaces the callback for every wrapper that shares
            // the implementation.
            set
            {
                if (Impl is IColorableControl controlImpl)
                {
                    controlImpl.ReApplyColors = value;
                }
            }
        }
        #endregion
    }
}
