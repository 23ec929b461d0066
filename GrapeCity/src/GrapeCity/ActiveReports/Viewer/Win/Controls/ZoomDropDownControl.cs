/*
 * A white dropdown with one flat, left-aligned button per caption, stacked vertically and
 * stretched with the control's width. Any button click is forwarded through ButtonClicked with the
 * button as sender, and that button's Name and Text both equal its caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Views;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ZoomDropDownControl : UserControl
    {
        private IContainer components;

        public ZoomDropDownControl(string[] text)
        {
            this.InitializeComponent();
            // The row pitch is 23 pixels scaled by the DPI height factor and rounded; a factor of
            // 1.25 gives 28.75, which rounds to 29.
            var panelHeight = (int)Math.Round(23f * DpiScaling.ScalingFactor.Height);
            var pos = 0;
            foreach (var t in text)
            {
                var btn = new Button
                {
                    Text = t,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    FlatAppearance = { BorderColor = Color.White, BorderSize = 0 },
                    FlatStyle = FlatStyle.Flat,
                    Location = new Point(0, pos),
                    Name = t,
                    Size = new Size(137, 23).ScaleToCurrentDpi(),
                    TabIndex = 0
                };
                btn.FlatAppearance.MouseOverBackColor = ModernColors.Secondary;
                btn.UseVisualStyleBackColor = true;
                btn.TextAlign = ContentAlignment.MiddleLeft;
                this.Controls.Add(btn);
                // The handler passes the clicked button as sender, so subscribers can tell which
                // caption was chosen.
                btn.Click += (s, e) => this.ButtonClicked(s, e);
                pos += panelHeight;
            }
        }

        /// <summary>
        /// Raised for a click on any caption button.
        /// </summary>
        public event EventHandler ButtonClicked;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Margin = new Padding(0);
            this.Name = "ZoomDropDownControl";
            this.Size = new Size(137, 230);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
