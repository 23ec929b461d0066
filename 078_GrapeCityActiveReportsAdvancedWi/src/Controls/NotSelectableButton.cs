/*
 * A button that cannot take focus, can swap its text color while the mouse is over it, and can
 * redraw its text in a chosen color and position when disabled. MouseEnterBtn stores ForeColor in
 * _cachedFontColor before applying HoverFontColor, and MouseLeaveBtn puts it back, so the two rely
 * on running in enter-then-leave order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal class NotSelectableButton : Button
    {
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public Color HoverFontColor { get; set; }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal bool RepaintTextOnDisable { get; set; }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal Point TextRepaintPoint { get; set; }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal Color TextRepaintColor { get; set; }

        /// <summary>
        /// ForeColor from before the hover; it holds a meaningful value only after MouseEnterBtn
        /// has run with a non-empty HoverFontColor.
        /// </summary>
        private Color _cachedFontColor;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotSelectableButton" /> class.
        /// </summary>
        public NotSelectableButton()
        {
            InitializeComponent();
            // With Selectable off, clicking or tabbing does not move focus to this button.
            SetStyle(ControlStyles.Selectable, false);
            MouseEnter += MouseEnterBtn;
            MouseLeave += MouseLeaveBtn;
            // Color.Empty turns hover recoloring off until a color is set.
            HoverFontColor = Color.Empty;
        }

        public void MouseEnterBtn(Object sender, EventArgs e)
        {
            if (HoverFontColor != Color.Empty)
            {
                this._cachedFontColor = this.ForeColor;
                this.ForeColor = this.HoverFontColor;
            }
        }

        public void MouseLeaveBtn(Object sender, EventArgs e)
        {
            // Uses the same test as MouseEnterBtn, which keeps the store and the restore paired
            // while HoverFontColor stays unchanged.
            if (HoverFontColor != Color.Empty)
            {
                this.ForeColor = this._cachedFontColor;
            }
        }

        private void NotSelectableButton_Paint(object sender, PaintEventArgs e)
        {
            // Drawn only when repainting is requested and the button is disabled. The text goes
            // over what the base paint produced, at TextRepaintPoint rather than at the button's
            // text alignment.
            if (!RepaintTextOnDisable || Enabled) return;
            var brush = new SolidBrush(TextRepaintColor);
            e.Graphics.DrawString(Text, Font, brush, TextRepaintPoint);
            brush.Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Paint += this.NotSelectableButton_Paint;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
