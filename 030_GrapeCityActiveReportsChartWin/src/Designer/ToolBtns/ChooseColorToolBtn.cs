/*
 * Shows a colour picker in a drop-down and paints the current colour as a swatch on the toolbar
 * button. When the picker raises Picked, its colour is written into the public Color field, and
 * the next Draw call fills the swatch with it.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class ChooseColorToolBtn : ToolStripDropDown, IButtonRenderer
    {
		/// <summary>
		/// Public field that the swatch is painted from on every Draw; the picker handler or any
		/// caller may set it.
		/// </summary>
		public Color Color;
		private ColorPicker control = new ColorPicker();
        
        public ChooseColorToolBtn()
            : base()
        {
            control.Size = new Size(208, 228);
            control.Picked += new ChangeEventHandler(colorPicker_Picked);

            // The host is sized to the picker's fixed 208 x 228 and starts hidden, with AutoSize
            // off so the size stays fixed.
            Items.Add(new ToolStripControlHost(control)
            {
                AutoSize = false,
                Size = control.Size,
                Visible = false
            });
        }

        #region IButtonRenderer Members
        void IButtonRenderer.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // Each paint of the button sets the hosted picker back to visible, undoing the hidden
            // state set in the constructor.
            Items[0].Visible = true;
            using (Brush brush = new SolidBrush(Color))
            {
                // Insets the swatch 6 px from the left and 4 px from top and bottom, and leaves 16
                // px on the right; a 40 x 22 button gives an 18 x 14 swatch.
                g.FillRectangle(brush, new Rectangle(bounds.X + 6, bounds.Y + 4, bounds.Width - 22, bounds.Height - 8));
            }

            if (!enabled)
            {
                PaintHelper.FillDisabledOverlay(g, bounds);
            }
        }
        #endregion

        internal ColorPicker Control
        {
            get { return control; }
        }

        #region EventHandler
        /// <summary>
        /// Copies the picked colour into Color; the swatch shows it on the next repaint.
        /// </summary>
        private void colorPicker_Picked(object sender, ColorChangedEventArgs e)
        {
            Color = e.NewColor;
        }
        #endregion

    }
}
