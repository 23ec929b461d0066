/*
 * A Button that cannot take focus, with two optional behaviours. While the mouse is over it,
 * ForeColor swaps to HoverFontColor. When it is disabled, it can also draw its Text again at a
 * chosen point and colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class NotSelectableButton : Button
    {
        private IContainer components;

        public NotSelectableButton()
        {
            InitializeComponent();

            SetStyle(ControlStyles.Selectable, false);

            this.MouseEnter += MouseEnterBtn;
            this.MouseLeave += MouseLeaveBtn;

            HoverFontColor = Color.Empty;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color HoverFontColor { get; set; }

        /// <summary>
        /// Holds the ForeColor from before the hover so that MouseLeaveBtn can restore it; it is
        /// written only when HoverFontColor is non-empty on enter.
        /// </summary>
        private Color cachedFontColor;

        public void MouseEnterBtn(object sender, EventArgs e)
        {
            if (HoverFontColor != Color.Empty)
            {
                cachedFontColor = this.ForeColor;
                this.ForeColor = HoverFontColor;
            }
        }

        public void MouseLeaveBtn(object sender, EventArgs e)
        {
            // This uses the same check as on enter, so while HoverFontColor is empty, ForeColor is
            // never touched by hovering.
            if (HoverFontColor != Color.Empty)
            {
                this.ForeColor = cachedFontColor;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool RepaintTextOnDisable { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Point TextRepaintPoint { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Color TextRepaintColor { get; set; }

        /// <summary>
        /// This Paint handler, attached in InitializeComponent, draws over what the button has
        /// already rendered. It repeats Text in the button's Font using TextRepaintColor at
        /// TextRepaintPoint. It returns early when RepaintTextOnDisable is false or the button is
        /// enabled.
        /// </summary>
        private void NotSelectableButton_Paint(object sender, PaintEventArgs e)
        {
            if (!RepaintTextOnDisable || this.Enabled)
            {
                return;
            }

            SolidBrush brush = new SolidBrush(TextRepaintColor);
            e.Graphics.DrawString(this.Text, this.Font, brush, TextRepaintPoint);
            brush.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Paint += new PaintEventHandler(this.NotSelectableButton_Paint);
            this.ResumeLayout(false);
        }
    }
}
