/*
 * Makes a picture box act as a button whose background follows the pointer: MainHoverColor on
 * enter, MainClickColor while pressed, and MainColor after release or leave. The constructor wires
 * the four mouse handlers, and each one reads the color properties when its event fires.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Drawing = System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents pressable button with three colors - main, hover and click.
    /// </summary>
    internal sealed partial class HoverPictureBox : PictureBox
    {
        public Drawing.Color MainColor { get; set; }

        public Drawing.Color MainHoverColor { get; set; }

        public Drawing.Color MainClickColor { get; set; }

        public HoverPictureBox()
        {
            InitializeComponent();
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;
            // Double buffering lets background changes repaint without flicker.
            DoubleBuffered = true;
        }

        private void OnMouseDown(object sender, MouseEventArgs e) => BackColor = MainClickColor;

        /// <summary>
        /// Release returns to MainColor even while the pointer stays inside, so the hover color
        /// comes back only on the next enter.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e) => BackColor = MainColor;

        private void OnMouseEnter(object sender, EventArgs e) => BackColor = MainHoverColor;

        private void OnMouseLeave(object sender, EventArgs e) => BackColor = MainColor;

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }
    }
}
