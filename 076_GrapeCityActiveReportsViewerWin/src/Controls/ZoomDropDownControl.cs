/*
 * A white panel that stacks one flat, left-aligned button per given label, top to bottom. Every
 * button click is forwarded through the single ButtonClicked event with the clicked button as the
 * sender, and each button's Name equals its label. The panel size comes from the designer code;
 * only the buttons depend on the constructor argument.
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

        public event EventHandler ButtonClicked;

        public ZoomDropDownControl(string[] buttonLabels)
        {
            InitializeComponent();

            // The row step is 23 pixels times the DPI height factor, rounded; e.g. a factor of 1.5
            // gives 34.5, which Math.Round takes to the even value 34.
            int buttonHeight = (int)Math.Round(23f * DpiScaling.ScalingFactor.Height);
            int top = 0;
            foreach (var label in buttonLabels)
            {
                Button button = new Button
                {
                    Text = label,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    FlatAppearance =
                    {
                        BorderColor = Color.White,
                        BorderSize = 0
                    },
                    FlatStyle = FlatStyle.Flat,
                    Location = new Point(0, top),
                    Name = label,
                    Size = new Size(137, 23).Scale(),
                    TabIndex = 0
                };
                button.FlatAppearance.MouseOverBackColor = ModernColors.Secondary;
                button.UseVisualStyleBackColor = true;
                button.TextAlign = ContentAlignment.MiddleLeft;
                Controls.Add(button);
                // The button itself is passed as the sender, so handlers can tell the buttons
                // apart by its Name or Text.
                button.Click += (x, y) => ButtonClicked(x, y);

                // The next button starts one scaled row lower, so the buttons neither overlap nor
                // leave gaps.
                top += buttonHeight;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's container is disposed here; the buttons are in Controls, which
            // the base Dispose handles.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            // ZoomDropDownControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ZoomDropDownControl";
            this.Size = new System.Drawing.Size(137, 230);
            this.ResumeLayout(false);
        }

        #endregion
   }
}
