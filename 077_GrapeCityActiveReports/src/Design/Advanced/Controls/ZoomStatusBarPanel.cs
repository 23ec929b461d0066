/*
 * Status bar control for reading and changing a report designer's zoom through plus, minus,
 * actual-size and percent buttons and an inline text box. Every change path ends in SetZoomValue,
 * which clamps the zoom to 50–400 percent, sends it to the designer as a percent string and
 * relabels the percent button. The designer's ZoomChanged event feeds back into the same method,
 * so the label follows zoom changes made elsewhere. Presses on the percent button are timed
 * against the system double-click time: a single press toggles the preset popup, and a double
 * press swaps the button for an editable text box.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Drawing = System.Drawing;
using ComponentModel = System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class ZoomStatusBarPanel : UserControl
    {
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
        public override System.Drawing.Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                // The chained assignment copies the color to three child buttons, so
                // InitializeComponent must have created them first; actualSizeBtn keeps its own
                // color.
                base.ForeColor = minusBtn.ForeColor = plusBtn.ForeColor = percentBtn.ForeColor = value;
            }
        }

        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
        public FlatDesigner ReportDesigner
        {
            get { return _reportDesigner; }
            set
            {
                _reportDesigner = value;
                if (_reportDesigner != null)
                {
                    // Each non-null assignment builds a fresh popup with seven fixed presets and
                    // adds another ZoomChanged subscription; a previously assigned designer stays
                    // subscribed.
                    _zoomPopupPanel = new ZoomPopupPanel(_reportDesigner);
                    _zoomPopupPanel.SetZoomButtons(new List<string>() { "50%", "75%", "100%", "125%", "150%", "200%", "400%" });
                    percentBtn.PopUpPanel = _zoomPopupPanel;
                    // Picking a preset closes the popup and copies the preset's label onto the
                    // percent button.
                    _zoomPopupPanel.ClickAction = (z) =>
                    {
                        percentBtn.HidePopUp();
                        percentBtn.Text = z;
                    };

                    _reportDesigner.ZoomChanged += OnZoomChanged;
                }
            }
        }

        private ZoomPopupPanel _zoomPopupPanel;
        private Timer doubleClickTimer;
        private bool isFirstClick = true;
        private bool isDoubleClick = false;
        /// <summary>
        /// This step is added or subtracted per plus or minus click, so a zoom of 1.0 becomes 1.1
        /// or 0.9.
        /// </summary>
        private float _zoomStep = 0.1f;
        private FlatDesigner _reportDesigner;

        /// <summary>
        /// Initializes a new instance of the ZoomStatusBarPanel class.
        /// </summary>
        public ZoomStatusBarPanel()
        {
            InitializeComponent();
            InitTooltips();

            percentTB.Cursor = Cursors.Default;
            percentTB.LostFocus += (object s, EventArgs e) => PercentTB_Leave();
            percentTB.Visible = false;
            doubleClickTimer = new Timer();

            percentBtn.MouseDown += PercentBtn_MouseDown;
            // ClickAllow is switched off here; opening and closing the popup is driven by
            // PercentBtn_MouseDown and the timer tick instead.
            percentBtn.ClickAllow = false;

            percentTB.KeyDown += tb_KeyDown;
            doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
            doubleClickTimer.Tick += doubleClickTimer_Tick;
        }

        internal void ScaleToCurrentDpi()
        {
            actualSizeBtn.Height = DpiScaler.ScaleToCurrentDpiY(actualSizeBtn.Height);
            // This scales in place from the current values, so each repeated call scales again.
            // actualSizeBtn must have an image at this point.
            actualSizeBtn.Image = DpiScaler.ScaleToCurrentDpi(actualSizeBtn.Image, actualSizeBtn.Image.Size);
            percentBtn.Height = DpiScaler.ScaleToCurrentDpiY(percentBtn.Height);
            minusBtn.Height = DpiScaler.ScaleToCurrentDpiY(minusBtn.Height);
            plusBtn.Height = DpiScaler.ScaleToCurrentDpiY(plusBtn.Height);
        }

        private void PercentBtn_MouseDown(object sender, MouseEventArgs e)
        {
            // The first press only starts the timer, which runs for one double-click interval. A
            // press that arrives while the timer still runs marks a double press, and
            // doubleClickTimer_Tick decides and resets both flags.
            if (isFirstClick)
            {
                isFirstClick = false;
                doubleClickTimer.Start();
                return;
            }

            if (doubleClickTimer.Enabled)
            {
                isDoubleClick = true;
            }
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            // Sends the designer's zoom back through SetZoomValue, so a value outside 50–400
            // percent is pulled back into range and the label shows the rounded percent.
            SetZoomValue(_reportDesigner.Zoom);
        }
        private void InitTooltips()
        {
            toolTip.SetToolTip(plusBtn, Resources.AdvancedResources.ZoomIn);
            toolTip.SetToolTip(minusBtn, Resources.AdvancedResources.ZoomOut);
            toolTip.SetToolTip(percentBtn, Resources.AdvancedResources.CurrentZoom);
        }

        private void plusBtn_Click(object sender, EventArgs e)
        {
            if (percentTB.Visible)
                PercentTB_Leave();
            // Requires ReportDesigner to be set. An open text box is committed and closed before
            // the step is applied.
            SetZoomValue(ReportDesigner.Zoom + _zoomStep);
        }

        private void minusBtn_Click(object sender, EventArgs e)
        {
            if (percentTB.Visible)
                PercentTB_Leave();
            SetZoomValue(ReportDesigner.Zoom - _zoomStep);
        }

        private void SetZoomValue(float zoom)
        {
            // Clamps to 0.5–4. For example, 0.5 minus a 0.1 step gives 0.4, which stays at 0.5
            // ("50%"); 1.1 becomes "110%" once zoom * 100 is rounded to a whole number.
            zoom = zoom < 0.5f ? 0.5f : zoom;
            zoom = zoom > 4f ? 4f : zoom;
            string percentStr = (Math.Round(zoom * 100)).ToString() + "%";
            if (ReportDesigner != null)
            {
                ReportDesigner.ExecuteAction(DesignerAction.ZoomValue, percentStr);
            }

            // The label is updated even when no designer is set.
            percentBtn.Text = percentStr;
        }

        private void actualSizeBtn_Click(object sender, EventArgs e)
        {
            if (percentTB.Visible)
                PercentTB_Leave();
            SetZoomValue(1);
        }

        private void percentTB_Click(object sender, EventArgs e)
        {
            plusBtn_Click(this, EventArgs.Empty);
        }

        private void doubleClickTimer_Tick(object sender, EventArgs e)
        {
            doubleClickTimer.Stop();
            // A double press opens the text box editor; otherwise percentBtn.Active decides
            // whether the popup is hidden or opened.
            if (isDoubleClick)
            {
                percentTB_DoubleClick();
            }
            else
            {
                if (percentBtn.Active)
                {
                    percentBtn.HidePopUp();
                }
                else
                {
                    percentBtn.OpenPopUp();
                }
            }
            isFirstClick = true;
            isDoubleClick = false;
        }

        private void percentTB_DoubleClick()
        {
            // Shows the plain number, for example "125" for a zoom of 1.25, ready for typing.
            percentTB.Text = (_reportDesigner.Zoom * 100).ToString();
            if (percentBtn.Active)
            percentBtn.HidePopUp();
            percentBtn.Visible = false;
            percentTB.Visible = true;
            percentTB.SelectAll();
            percentTB.Focus();
        }

        private void PercentTB_Leave()
        {
            // Text such as "150%" trims to 150 and sets a zoom of 1.5. Anything int.TryParse
            // rejects, such as "12.5", leaves the zoom unchanged and just closes the box.
            if (int.TryParse(percentTB.Text.Trim('%', ' '), out int zoom))
            {
                SetZoomValue(zoom / 100f);  
            }
            percentBtn.Visible = true;
            percentTB.Visible = false;
        }

        private void tb_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the typed value, just as losing focus does.
            if (e.KeyCode == Keys.Enter)
            {
                PercentTB_Leave();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Detached on every Dispose call, so the designer's event no longer reaches this
            // panel.
            if (_reportDesigner != null)
            {
                _reportDesigner.ZoomChanged -= OnZoomChanged;
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton plusBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton percentBtn;
        private System.Windows.Forms.TextBox percentTB;
        private GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton minusBtn;
        private System.Windows.Forms.ToolTip toolTip;
        private GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton actualSizeBtn;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoomStatusBarPanel));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.percentBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(false, 3, 0);
            this.actualSizeBtn = new GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton();
            this.percentTB = new System.Windows.Forms.TextBox();
            this.minusBtn = new GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton();
            this.plusBtn = new GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton();
            // 
            // actualSizeBtn
            // 
            resources.ApplyResources(this.actualSizeBtn, "actualSizeBtn");
            this.actualSizeBtn.FlatAppearance.BorderSize = 0;
            this.actualSizeBtn.ForeColor = System.Drawing.Color.White;
            this.actualSizeBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.actualSizeBtn.Name = "actualSizeBtn";
            this.toolTip.SetToolTip(this.actualSizeBtn, resources.GetString("actualSizeBtn.ToolTip"));
            this.actualSizeBtn.UseVisualStyleBackColor = true;
            this.actualSizeBtn.Click += new System.EventHandler(this.actualSizeBtn_Click);
            // 
            // percentBtn
            // 

            this.percentBtn.Active = false;
            this.percentBtn.blockClick = true;
            this.percentBtn.ActiveColor = System.Drawing.Color.Empty;
            this.percentBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.percentBtn, "percentBtn");
            this.percentBtn.FlatAppearance.BorderSize = 0;
            this.percentBtn.ForeColor = System.Drawing.Color.White;
            this.percentBtn.HoverColor = System.Drawing.Color.FromArgb(45, 54, 76);
            this.percentBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.percentBtn.IsTextShown = true;
            this.percentBtn.Name = "percentBtn";
            this.percentBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.percentBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.percentBtn.PopUpPanel = null;
            this.percentBtn.ShowArrow = false;
            this.percentBtn.UseVisualStyleBackColor = true;
            // 
            // percentTB
            // 
            this.percentTB.BackColor = System.Drawing.Color.White;
            this.percentTB.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.percentTB, "percentTB");
            this.percentTB.ForeColor = System.Drawing.Color.Black;
            this.percentTB.Name = "percentTB";
            // 
            // minusBtn
            // 
            resources.ApplyResources(this.minusBtn, "minusBtn");
            this.minusBtn.FlatAppearance.BorderSize = 0;
            this.minusBtn.ForeColor = System.Drawing.Color.White;
            this.minusBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.minusBtn.Name = "minusBtn";
            this.minusBtn.UseVisualStyleBackColor = true;
            this.minusBtn.Click += new System.EventHandler(this.minusBtn_Click);
            // 
            // plusBtn
            // 
            resources.ApplyResources(this.plusBtn, "plusBtn");
            this.plusBtn.FlatAppearance.BorderSize = 0;
            this.plusBtn.ForeColor = System.Drawing.Color.White;
            this.plusBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.plusBtn.Name = "plusBtn";
            this.plusBtn.UseVisualStyleBackColor = true;
            this.plusBtn.Click += new System.EventHandler(this.plusBtn_Click);
            // 
            // ZoomStatusBarPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.actualSizeBtn);
            this.Controls.Add(this.minusBtn);
            this.Controls.Add(this.percentTB);
            this.Controls.Add(this.percentBtn);
            this.Controls.Add(this.plusBtn);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "ZoomStatusBarPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
