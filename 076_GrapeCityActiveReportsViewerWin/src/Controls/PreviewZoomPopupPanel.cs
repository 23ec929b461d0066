/*
 * Drop-down panel for choosing the viewer's zoom, with fit-to-page and fit-to-width buttons plus
 * one button per zoom percentage. The constructor binds each fit button's highlight to the toolbar
 * model's fit flags. SetZoomValues then adds the percentage buttons, each bound to the model's
 * zoom value. Any click changes the viewer's zoom and then runs ClickAction. The fit buttons'
 * icons are scaled to the control's DPI when a handle is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class PreviewZoomPopupPanel : PopUpPanel
    {
        /// <summary>
        /// Runs after every button click, once the zoom has been applied; it may be null.
        /// </summary>
        internal Action ClickAction;
        private Viewer _viewer;
        /// <summary>
        /// The handle whose icons were last scaled, so repeated handle-created calls with the same
        /// handle do not scale the icons twice.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;

        internal PreviewZoomPopupPanel(Viewer viewer)
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            _viewer = viewer;
            fitToWidthBtn.Bind(
                _viewer.ViewModel.Toolbar,
                m => m.IsFitWidth,
                (btn, b) => { btn.Active = b; }
            );

            fitToPageBtn.Bind(
              _viewer.ViewModel.Toolbar,
              m => m.IsFitPage,
              (btn, b) => { btn.Active = b; }
            );
        }

        /// <summary>Raises the <see cref="System.Windows.Forms.Control.HandleCreated"/> event.</summary>
        /// <param name="e">An <see cref="System.EventArgs">EventArgs</see> that contains the event data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Handle == _lastHandle)
            {
                return;
            }
            _lastHandle = Handle;
            if (!DesignMode)
            {
                // The designer sets the icons to 24x24, and this scales that size by the control's
                // DPI.
                fitToPageBtn.ImageSize = df.Scale(this, fitToPageBtn.ImageSize);
                fitToWidthBtn.ImageSize = df.Scale(this, fitToWidthBtn.ImageSize);
            }
        }

        public void SetZoomValues(List<int> zoomList)
        {
            // Builds buttons from the highest percentage to the lowest; a duplicate value produces
            // a second button.
            foreach (var zoom in zoomList.OrderByDescending(i => i))
            {
                ToolHoverButton btn = new ToolHoverButton();
                btn.Active = false;
                btn.ActiveColor = Color.FromArgb(175, 175, 175);
                btn.HoverColor = Color.FromArgb(216, 216, 216);
                btn.ActiveFontColor = Color.Empty;
                btn.HorizontalTextOffset = 40;
                btn.IsTextShown = true;
                btn.Size = df.Scale(this, new Size(105, 30));
                btn.Location = new Point(0, 0);
                btn.Dock = DockStyle.Top;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatStyle = FlatStyle.Flat;
                // A label such as "150%" is parsed back by GetZoom when the highlight is updated.
                btn.Text = zoom.ToString() + "%";
                btn.blockClick = true;
                btn.Click += (a, _) =>
                {
                    if (_viewer != null)
                    {
                        // The percentage becomes a zoom factor, so 150 sets the viewer's Zoom to
                        // 1.5.
                        _viewer.Zoom = zoom / 100f;
                    }
                    ClickAction?.Invoke();
                };
                backgroundPanel.Controls.Add(btn);
                // The panel grows by one button's scaled height for each added value.
                Height += btn.Height;
                btn.Bind(
                   _viewer.ViewModel.Toolbar,
                   m => m.ZoomValue,
                   (button, value) =>
                   {
                       // Highlights only the button whose label parses to the same number as the
                       // model's value. For example, "150 %" and "150%" both parse to 150, so they
                       // match.
                       button.Active = this.GetZoom(value) == this.GetZoom(button.Text);
                   }
               );
            }
        }

        private int GetZoom(string value)
        {
            int v;
            // Trim removes spaces and '%' only at the ends. Text that still fails to parse yields
            // 100, which then matches a "100%" button.
            if (!Int32.TryParse(value.Trim(new char[] { ' ', '%' }), out v))
            {
                return 100;
            }
            return v;
        }

        private void fitToPageBtn_Click(object sender, EventArgs e)
        {
            if (_viewer != null)
            {
                // Fit modes go through the toolbar command rather than a direct Zoom assignment.
                _viewer.ViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitPage);
            }
            ClickAction?.Invoke();

        }

        private void fitToWidthBtn_Click(object sender, EventArgs e)
        {
            if (_viewer != null)
            {
                _viewer.ViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitWidth);
            }
            ClickAction?.Invoke();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the designer container only on an explicit Dispose, not during
                // finalization.
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel backgroundPanel;
        private ToolHoverButton fitToPageBtn;
        private ToolHoverButton fitToWidthBtn;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewZoomPopupPanel));
            this.backgroundPanel = new System.Windows.Forms.Panel();
            this.fitToWidthBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.fitToPageBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.backgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundPanel
            // 
            this.backgroundPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.backgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.backgroundPanel.Controls.Add(this.fitToWidthBtn);
            this.backgroundPanel.Controls.Add(this.fitToPageBtn);
            this.backgroundPanel.Location = new System.Drawing.Point(1, 1);
            this.backgroundPanel.Name = "backgroundPanel";
            this.backgroundPanel.Size = new System.Drawing.Size(133, 60);
            this.backgroundPanel.TabIndex = 0;
            // 
            // fitToPageBtn
            // 
            this.fitToPageBtn.Active = false;
            this.fitToPageBtn.blockClick = true;
            this.fitToPageBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.fitToPageBtn.ActiveFontColor = System.Drawing.Color.Empty;
            this.fitToPageBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.fitToPageBtn.FlatAppearance.BorderSize = 0;
            this.fitToPageBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fitToPageBtn.HorizontalTextOffset = 40;
            this.fitToPageBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.fitToPageBtn.Image = ((System.Drawing.Image)(resources.GetObject("fitToPageBtn.Image")));
            this.fitToPageBtn.ImagePosition = new System.Drawing.Point(8, 3);
            this.fitToPageBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.fitToPageBtn.IsTextShown = false;
            this.fitToPageBtn.Location = new System.Drawing.Point(0, 0);
            this.fitToPageBtn.Name = "fitToPageBtn";
            this.fitToPageBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.fitToPageBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.fitToPageBtn.Size = new System.Drawing.Size(133, 30);
            this.fitToPageBtn.TabIndex = 3;
            this.fitToPageBtn.Text = "Fit To Page";
            this.fitToPageBtn.UseVisualStyleBackColor = true;
            this.fitToPageBtn.Click += new System.EventHandler(this.fitToPageBtn_Click);
            // 
            // fitToWidthBtn
            // 
            this.fitToWidthBtn.Active = false;
            this.fitToWidthBtn.blockClick = true;
            this.fitToWidthBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.fitToWidthBtn.ActiveFontColor = System.Drawing.Color.Empty;
            this.fitToWidthBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.fitToWidthBtn.FlatAppearance.BorderSize = 0;
            this.fitToWidthBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fitToWidthBtn.HorizontalTextOffset = 40;
            this.fitToWidthBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.fitToWidthBtn.Image = ((System.Drawing.Image)(resources.GetObject("fitToWidthBtn.Image")));
            this.fitToWidthBtn.ImagePosition = new System.Drawing.Point(8, 3);
            this.fitToWidthBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.fitToWidthBtn.IsTextShown = false;
            this.fitToWidthBtn.Location = new System.Drawing.Point(0, 30);
            this.fitToWidthBtn.Name = "fitToWidthBtn";
            this.fitToWidthBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.fitToWidthBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.fitToWidthBtn.Size = new System.Drawing.Size(133, 30);
            this.fitToWidthBtn.TabIndex = 4;
            this.fitToWidthBtn.Text = "Fit To Width";
            this.fitToWidthBtn.UseVisualStyleBackColor = true;
            this.fitToWidthBtn.Click += new System.EventHandler(this.fitToWidthBtn_Click);
            // 
            // PreviewZoomPopupPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.Controls.Add(this.backgroundPanel);
            this.MinimumSize = new System.Drawing.Size(102, 0);
            this.Name = "PreviewZoomPopupPanel";
            this.Size = new System.Drawing.Size(135, 62);
            this.backgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
