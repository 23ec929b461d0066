/*
 * Drives a designer's zoom from a strip of status-bar buttons. Minus and plus step the zoom, and
 * the actual-size button resets it. The percent button opens a popup of preset levels on a single
 * click and turns into an editable text box on a double click. Changes from these controls go
 * through SetZoomValue, which clamps to 50–400 %, sends the percent string to the designer and
 * shows it on the button. The designer's ZoomChanged event feeds outside zoom changes into the
 * same path, and the zoom handlers expect ReportDesigner to be set because they read its Zoom.
 */
namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using ZoomPopupPanel = GrapeCity.ActiveReports.Design.Advanced.Controls.ZoomPopupPanel;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Advanced.Win.Internal;
    using GrapeCity.ActiveReports.Design;
    using GrapeCity.ActiveReports.Viewer.Win.Controls;
    using System.Drawing;
    using System.Collections.Generic;
    using GrapeCity.ActiveReports.Advanced.Win.Resources;

    using static GrapeCity.ActiveReports.Advanced.Win.Internal.DpiScaling;

    internal class ZoomStatusBarControl : UserControl
    {
        #region Fields
        private ZoomPopupPanel _zoomPopupPanel;
        /// <summary>
        /// The step used by plus and minus, in zoom units where 1.0 means 100 %.
        /// </summary>
        private float _zoomStep = 0.1f;
        /// <summary>
        /// This timer and the two flags tell single clicks from double clicks on the percent
        /// button. The first press starts the timer, and a second press before it ticks marks a
        /// double click.
        /// </summary>
        private Timer doubleClickTimer;
        private bool isFirstClick = true;
        private bool isDoubleClick;

        private FlatDesigner _reportDesigner;

        private IContainer components;
        private NotSelectableButton plusBtn;
        private DropDownButton percentBtn;
        private TextBox percentTB;
        private NotSelectableButton minusBtn;
        private ToolTip toolTip;
        private NotSelectableButton actualSizeBtn;
        #endregion

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FlatDesigner ReportDesigner
        {
            get { return _reportDesigner; }
            set
            {
                _reportDesigner = value;
                if (_reportDesigner != null)
                {
                    // Each non-null assignment builds a new popup with the preset levels. Choosing
                    // a level hides the popup and shows the chosen string on the button.
                    _zoomPopupPanel = new ZoomPopupPanel(_reportDesigner);
                    _zoomPopupPanel.SetZoomButtons(new List<string>() { "50%", "75%", "100%", "125%", "150%", "200%", "400%" });
                    percentBtn.PopUpPanel = _zoomPopupPanel;
                    _zoomPopupPanel.ClickAction += (zoom) => 
                    {
                        percentBtn.HidePopUp();
                        percentBtn.Text = zoom;
                    };
                    // Keeps the shown percent in step with zoom changes that come from the
                    // designer. Dispose removes this handler.
                    _reportDesigner.ZoomChanged += this.OnZoomChanged;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = minusBtn.ForeColor = plusBtn.ForeColor = percentBtn.ForeColor = value;
            }
        }

        #endregion

        public ZoomStatusBarControl()
        {
            InitializeComponent();
            this.InitTooltips();

            percentTB.Cursor = Cursors.Default;
            percentTB.LostFocus += (_, __) => this.PercentTB_Leave();
            percentTB.Visible = false;
            doubleClickTimer = new Timer();
            percentBtn.MouseDown += PercentBtn_MouseDown;
            // Presses on the percent button are not handled as clicks. PercentBtn_MouseDown and
            // the timer decide what a press does.
            percentBtn.ClickAllow = false;
            percentTB.KeyDown += this.tb_KeyDown;
            // The timer waits the system double-click time, so a single click only takes effect
            // after that delay.
            doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
            doubleClickTimer.Tick += this.doubleClickTimer_Tick;
        }

        internal void ScaleToCurrentDpi()
        {
            actualSizeBtn.Height = ScaleToCurrentDpiY(actualSizeBtn.Height);
            actualSizeBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(actualSizeBtn.Image, actualSizeBtn.Image.Size);
            percentBtn.Height = ScaleToCurrentDpiY(percentBtn.Height);
            minusBtn.Height = ScaleToCurrentDpiY(minusBtn.Height);
            plusBtn.Height = ScaleToCurrentDpiY(plusBtn.Height);
        }

        /// <summary>
        /// More presses within the same interval change nothing further. doubleClickTimer_Tick
        /// resets the flags.
        /// </summary>
        private void PercentBtn_MouseDown(object sender, MouseEventArgs e)
        {
            if (isFirstClick)
            {
                isFirstClick = false;
                doubleClickTimer.Start();
            }
            else if (doubleClickTimer.Enabled)
            {
                isDoubleClick = true;
            }
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            // Goes through SetZoomValue, which also passes the value back to the designer as a
            // zoom action.
            this.SetZoomValue(this.ReportDesigner.Zoom);
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip(plusBtn, AdvancedResources.ZoomIn);
            toolTip.SetToolTip(minusBtn, AdvancedResources.ZoomOut);
            toolTip.SetToolTip(percentBtn, AdvancedResources.CurrentZoom);
        }

        #region Events
        private void plusBtn_Click(object sender, EventArgs e)
        {
            // An open edit is committed first, so the typed value is applied before the step is
            // added to the designer's Zoom.
            if(percentTB.Visible)
            {
                this.PercentTB_Leave();

            }
            this.SetZoomValue(this.ReportDesigner.Zoom + _zoomStep);
        }

        private void minusBtn_Click(object sender, EventArgs e)
        {
            if (percentTB.Visible)
            {
                this.PercentTB_Leave();
            }
            this.SetZoomValue(this.ReportDesigner.Zoom - _zoomStep);
        }

        /// <summary>
        /// Clamps to [0.5, 4.0] and rounds to a whole percent: 1.256 becomes "126%", 0.3 becomes
        /// "50%" and 5 becomes "400%". The button text updates even when no designer is set.
        /// </summary>
        private void SetZoomValue(float zoomValue)
        {
            zoomValue = zoomValue < 0.5f ? 0.5f : zoomValue;
            zoomValue = zoomValue > 4.0f ? 4.0f : zoomValue;
            var val = ((int) Math.Round(zoomValue * 100)) + "%";
            if(this.ReportDesigner!=null)
               this.ReportDesigner.ExecuteAction(DesignerAction.ZoomValue, val);
            percentBtn.Text = val;
            
        }

        private void actualSizeBtn_Click(object sender, EventArgs e)
        {
            if (percentTB.Visible)
            {
                this.PercentTB_Leave();
            }
            SetZoomValue(1.0f);
        }

        private void percentTB_Click(object sender, EventArgs e)
        {
            this.plusBtn_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs once per press sequence. A double click switches to the text box, and a single
        /// click toggles the preset popup. The flags are then reset for the next press.
        /// </summary>
        private void doubleClickTimer_Tick(object sender, EventArgs e)
        {
            doubleClickTimer.Stop();
            if (isDoubleClick)
            {
                this.percentTB_DoubleClick();
            }
            else
            {
                if (percentBtn.Active)
                    percentBtn.HidePopUp();
                else
                    percentBtn.OpenPopUp();
            }

            isFirstClick = true;
            isDoubleClick = false;
        }

        /// <summary>
        /// Shows the current zoom as a bare number, for example 1.25 gives "125". It hides the
        /// popup and the button and puts the text box in their place, focused and with all text
        /// selected.
        /// </summary>
        private void percentTB_DoubleClick()
        {
            percentTB.Text = (this._reportDesigner.Zoom * 100).ToString();
            if (percentBtn.Active)
                percentBtn.HidePopUp();
            percentBtn.Visible = false;
            percentTB.Visible = true;
            percentTB.SelectAll();
            percentTB.Focus();
        }

        /// <summary>
        /// Leading and trailing '%' and spaces are trimmed, so "150%" gives 1.5. Text that is not a
        /// whole number, such as "12.5", leaves the zoom unchanged, but the button still replaces
        /// the text box.
        /// </summary>
        private void PercentTB_Leave()
        {
            if (int.TryParse(percentTB.Text.Trim(new[] { '%', ' ' }), out int zoom))
                SetZoomValue(zoom / 100.0f);
            percentBtn.Visible = true;
            percentTB.Visible = false;
        }

        private void tb_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the edit, and losing focus also commits it through the LostFocus
            // handler set in the constructor.
            if (e.KeyCode == Keys.Enter)
            {
                this.PercentTB_Leave();
            }
        }
        #endregion Events

        #region Deconstructor
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detaches from the designer's ZoomChanged event, so the designer does not call into a
            // disposed control.
            if (_reportDesigner != null)
            {
                _reportDesigner.ZoomChanged -= this.OnZoomChanged;
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ZoomStatusBarControl));
            this.toolTip = new ToolTip(this.components);
            this.percentBtn = new DropDownButton(false, 3, 0);
            this.actualSizeBtn = new NotSelectableButton();
            this.percentTB = new TextBox();
            this.minusBtn = new NotSelectableButton();
            this.plusBtn = new NotSelectableButton();
            // 
            // actualSizeBtn
            // 
            resources.ApplyResources(this.actualSizeBtn, "actualSizeBtn");
            this.actualSizeBtn.FlatAppearance.BorderSize = 0;
            this.actualSizeBtn.ForeColor = Color.White;
            this.actualSizeBtn.HoverFontColor = Color.Empty;
            this.actualSizeBtn.Name = "actualSizeBtn";
            this.toolTip.SetToolTip(this.actualSizeBtn, resources.GetString("actualSizeBtn.ToolTip"));
            this.actualSizeBtn.UseVisualStyleBackColor = true;
            this.actualSizeBtn.Click += new EventHandler(this.actualSizeBtn_Click);
            // 
            // percentBtn
            // 
            this.percentBtn.Active = false;
            this.percentBtn.blockClick = true;
            this.percentBtn.ActiveColor = Color.Empty;
            this.percentBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.percentBtn, "percentBtn");
            this.percentBtn.FlatAppearance.BorderSize = 0;
            this.percentBtn.ForeColor = Color.White;
            this.percentBtn.HoverColor = Color.FromArgb(45, 54, 76);
            this.percentBtn.HoverFontColor = Color.Empty;
            this.percentBtn.IsTextShown = true;
            this.percentBtn.Name = "percentBtn";
            this.percentBtn.NonActiveColor = Color.Empty;
            this.percentBtn.NonActiveFontColor = Color.Empty;
            this.percentBtn.PopUpPanel = null;
            this.percentBtn.ShowArrow = false;
            this.percentBtn.UseVisualStyleBackColor = true;
            // 
            // percentTB
            // 
            this.percentTB.BackColor = Color.White;
            this.percentTB.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.percentTB, "percentTB");
            this.percentTB.ForeColor = Color.Black;
            this.percentTB.Name = "percentTB";
            // 
            // minusBtn
            // 
            resources.ApplyResources(this.minusBtn, "minusBtn");
            this.minusBtn.FlatAppearance.BorderSize = 0;
            this.minusBtn.ForeColor = Color.White;
            this.minusBtn.HoverFontColor = Color.Empty;
            this.minusBtn.Name = "minusBtn";
            this.minusBtn.UseVisualStyleBackColor = true;
            this.minusBtn.Click += new EventHandler(this.minusBtn_Click);
            // 
            // plusBtn
            // 
            resources.ApplyResources(this.plusBtn, "plusBtn");
            this.plusBtn.FlatAppearance.BorderSize = 0;
            this.plusBtn.ForeColor = Color.White;
            this.plusBtn.HoverFontColor = Color.Empty;
            this.plusBtn.Name = "plusBtn";
            this.plusBtn.UseVisualStyleBackColor = true;
            this.plusBtn.Click += new EventHandler(this.plusBtn_Click);
            // 
            // ZoomStatusBarControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Black;
            this.Controls.Add(this.actualSizeBtn);
            this.Controls.Add(this.minusBtn);
            this.Controls.Add(this.percentTB);
            this.Controls.Add(this.percentBtn);
            this.Controls.Add(this.plusBtn);
            this.ForeColor = Color.White;
            this.Name = "ZoomStatusBarPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
