/*
 * Status-bar zoom control that drives a FlatDesigner's zoom and shows it back. Every change path
 * (plus, minus, reset, typed entry and designer events) ends in SetZoomValue. SetZoomValue clamps
 * the factor, formats it as "NNN%", sends that text to the designer through ExecuteAction and
 * writes it on the percentage button. The preset popup sends its value to the designer itself and
 * sets the button text through ClickAction. Presses on the percentage button are only counted; a
 * timer of system double-click length decides what they meant when it ticks. ReportDesigner must
 * be assigned first: that builds the popup and subscribes to ZoomChanged, and the step buttons
 * read ReportDesigner.Zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    /// <summary>
    /// Status-bar zoom control. Plus and minus step by 10 points, one button resets to 100%, a
    /// single click on the percentage toggles the presets, and a double click opens typed entry.
    /// </summary>
    internal class ZoomStatusBarPanel : UserControl
    {
        /// <summary>
        /// Built on each non-null ReportDesigner assignment and handed to percentBtn as its popup.
        /// </summary>
        private ZoomPopupPanel _zoomPopupPanel;
        private Timer doubleClickTimer;
        /// <summary>
        /// Set by a second press while the timer runs; the tick reads it and clears it.
        /// </summary>
        private bool isDoubleClick;

        private FlatDesigner _reportDesigner;
        public FlatDesigner ReportDesigner
        {
            get
            {
                return _reportDesigner;
            }
            set
            {
                _reportDesigner = value;
                if( _reportDesigner != null )
                {
                    _zoomPopupPanel = new ZoomPopupPanel( _reportDesigner );
                    // Every preset lies inside the 50%..400% range that SetZoomValue enforces.
                    _zoomPopupPanel.SetZoomButtons( new List<string> { "50%", "75%", "100%", "125%", "150%", "200%", "400%" } );
                    percentBtn.PopUpPanel = _zoomPopupPanel;
                    _zoomPopupPanel.ClickAction += ( arg ) =>
                    {
                        percentBtn.HidePopUp();
                        // Shows the chosen preset text right away, without waiting for
                        // ZoomChanged.
                        percentBtn.Text = arg;
                    };
                    // Keeps the button text in step with zoom changes made elsewhere, routed
                    // through SetZoomValue. Dispose removes this handler.
                    _reportDesigner.ZoomChanged += OnZoomChanged;
                }
            }
        }

        /// <summary>
        /// A step of 0.1 in zoom factor is 10 percentage points.
        /// </summary>
        private float _zoomStep = 0.1f;
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // The chained assignment gives the panel and the plus, percent and minus buttons
                // one colour; actualSizeBtn keeps the colour set in InitializeComponent.
                base.ForeColor = plusBtn.ForeColor = percentBtn.ForeColor = minusBtn.ForeColor = value;
            }
        }

        /// <summary>
        /// True while no press sequence is under way; the timer tick sets it back to true.
        /// </summary>
        private bool isFirstClick = true;


        public ZoomStatusBarPanel()
        {
            InitializeComponent();
            InitTooltips();
            percentTB.Cursor = Cursors.Default;
            // Losing focus commits the typed value the same way the Return key does.
            percentTB.LostFocus += new EventHandler( ( a, b ) => PercentTB_Leave() );

            // The text box and percentBtn take turns being visible; typed entry starts hidden.
            percentTB.Visible = false;

            doubleClickTimer = new Timer();

            percentBtn.MouseDown += percentBtn_MouseDown;
            // The button's own click is disabled. Single and double presses are told apart by the
            // timer below.
            percentBtn.ClickAllow = false;
            percentTB.KeyDown += tb_KeyDown;
            // A second press within the system double-click time counts as a double click.
            doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
            doubleClickTimer.Tick += doubleClickTimer_Tick;
        }

        /// <summary>
        /// For example, with a 500 ms double-click time, presses at 0 ms and 150 ms start the timer
        /// and set isDoubleClick, so the tick at 500 ms opens typed entry. Any further press in
        /// that window changes nothing.
        /// </summary>
        private void percentBtn_MouseDown( object sender, MouseEventArgs e )
        {
            if( isFirstClick )
            {
                isFirstClick = false;
                doubleClickTimer.Start();
            }
            else if( doubleClickTimer.Enabled )
            {
                isDoubleClick = true;
            }
        }

        private void OnZoomChanged( object sender, EventArgs e )
        {
            SetZoomValue( _reportDesigner.Zoom );
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip( plusBtn, AdvancedResources.ZoomIn );
            toolTip.SetToolTip( minusBtn, AdvancedResources.ZoomOut );
            toolTip.SetToolTip( percentBtn, AdvancedResources.CurrentZoom );
        }

        private void plusBtn_Click( object sender, EventArgs e )
        {
            // Commits any pending typed value before stepping from the current zoom.
            if( percentTB.Visible )
            {
                PercentTB_Leave();
            }

            // For example, 1.25 plus 0.1 gives about 1.35, shown as "135%". At 4 the clamp keeps
            // "400%".
            SetZoomValue( ReportDesigner.Zoom + _zoomStep );
        }

        private void minusBtn_Click( object sender, EventArgs e )
        {
            if( percentTB.Visible )
            {
                PercentTB_Leave();
            }

            // At 0.5 the result falls below the range and is clamped back to 0.5.
            SetZoomValue( ReportDesigner.Zoom - _zoomStep );
        }

        private void SetZoomValue( float zoom )
        {
            // Clamps to 0.5..4. For example, 1.234 becomes "123%" and 5 becomes "400%".
            zoom = zoom < 0.5f ? 0.5f : zoom;
            zoom = zoom > 4f ? 4f : zoom;

            // Math.Round rounds midpoints to even by default, so 122.5 becomes 122 and not 123.
            string sZoom = ( ( int ) Math.Round( zoom * 100 ) ) + "%";

            // Without a designer only the label text changes.
            if( ReportDesigner != null )
            {
                ReportDesigner.ExecuteAction( DesignerAction.ZoomValue, sZoom );
            }

            percentBtn.Text = sZoom;
        }

        private void actualSizeBtn_Click( object sender, EventArgs e )
        {
            if( percentTB.Visible )
            {
                PercentTB_Leave();
            }

            SetZoomValue( 1f );
        }

        private void percentTB_Click( object sender, EventArgs e )
        {
            plusBtn_Click( this, EventArgs.Empty );
        }

        private void doubleClickTimer_Tick( object sender, EventArgs e )
        {
            // Fires once per click sequence. It then resets the flags so the next press starts a
            // new sequence.
            doubleClickTimer.Stop();

            if( isDoubleClick )
            {
                percentTB_DoubleClick();
            }
            else if( percentBtn.Active )
            {
                // A single press toggles the preset popup, with percentBtn.Active read as its open
                // state.
                percentBtn.HidePopUp();
            }
            else
            {
                percentBtn.OpenPopUp();
            }

            isFirstClick = true;
            isDoubleClick = false;
        }

        /// <summary>
        /// Switches the percentage display into an editable text box; an open popup is closed
        /// first.
        /// </summary>
        private void percentTB_DoubleClick()
        {
            // Shows the factor as a bare number, so 1.25 becomes "125".
            percentTB.Text = ( ReportDesigner.Zoom * 100 ).ToString();

            if( percentBtn.Active )
            {
                percentBtn.HidePopUp();
            }

            percentBtn.Visible = false;
            percentTB.Visible = true;

            // Selecting all lets the first keystroke replace the old number.
            percentTB.SelectAll();
            percentTB.Focus();
        }

        private void PercentTB_Leave()
        {
            // Accepts "150" or "150%". Text that does not parse leaves the zoom unchanged but
            // still leaves edit mode.
            if( int.TryParse( percentTB.Text.Trim( '%', ' ' ), out int temp ) )
            {
                // For example, "150%" parses to 150 and gives 1.5. "20" gives 0.2, which is
                // clamped to "50%".
                SetZoomValue( temp / 100f );
            }

            percentBtn.Visible = true;
            percentTB.Visible = false;
        }

        private void tb_KeyDown( object sender, KeyEventArgs e )
        {
            if( e.KeyCode == Keys.Return )
            {
                // Only Return commits here; other keys go to the text box as normal input.
                PercentTB_Leave();
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }

            // Detaches from the designer whether or not the call is disposing.
            if( _reportDesigner != null )
            {
                _reportDesigner.ZoomChanged -= OnZoomChanged;
            }

            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ZoomStatusBarPanel ) );
            toolTip = new ToolTip( components );
            percentBtn = new DropDownButton( false, 3, -5 );
            actualSizeBtn = new NotSelectableButton();
            percentTB = new TextBox();
            minusBtn = new NotSelectableButton();
            plusBtn = new NotSelectableButton();
            SuspendLayout();
            // 
            // actualSizeBtn
            // 
            resources.ApplyResources( actualSizeBtn, "actualSizeBtn" );
            actualSizeBtn.FlatAppearance.BorderSize = 0;
            actualSizeBtn.ForeColor = Color.White;
            actualSizeBtn.HoverFontColor = Color.Empty;
            actualSizeBtn.Name = "actualSizeBtn";
            toolTip.SetToolTip( actualSizeBtn, resources.GetString( "actualSizeBtn.ToolTip" ) );
            actualSizeBtn.UseVisualStyleBackColor = true;
            actualSizeBtn.Click += actualSizeBtn_Click;
            // 
            // percentBtn
            // 
            percentBtn.Active = false;
            percentBtn.blockClick = true;
            percentBtn.ActiveColor = Color.Empty;
            percentBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources( percentBtn, "percentBtn" );
            percentBtn.FlatAppearance.BorderSize = 0;
            percentBtn.ForeColor = Color.White;
            percentBtn.HoverColor = Color.FromArgb( 45, 54, 76 );
            percentBtn.HoverFontColor = Color.Empty;
            percentBtn.IsTextShown = true;
            percentBtn.Name = "percentBtn";
            percentBtn.NonActiveColor = Color.Empty;
            percentBtn.NonActiveFontColor = Color.Empty;
            percentBtn.PopUpPanel = null;
            percentBtn.ShowArrow = false;
            percentBtn.UseVisualStyleBackColor = true;
            // 
            // percentTB
            // 
            percentTB.BackColor = Color.White;
            percentTB.BorderStyle = BorderStyle.None;
            resources.ApplyResources( percentTB, "percentTB" );
            percentTB.ForeColor = Color.Black;
            percentTB.Name = "percentTB";
            // 
            // minusBtn
            // 
            resources.ApplyResources( minusBtn, "minusBtn" );
            minusBtn.FlatAppearance.BorderSize = 0;
            minusBtn.ForeColor = Color.White;
            minusBtn.HoverFontColor = Color.Empty;
            minusBtn.Name = "minusBtn";
            minusBtn.UseVisualStyleBackColor = true;
            minusBtn.Click += minusBtn_Click;
            // 
            // plusBtn
            // 
            resources.ApplyResources( plusBtn, "plusBtn" );
            plusBtn.FlatAppearance.BorderSize = 0;
            plusBtn.ForeColor = Color.White;
            plusBtn.HoverFontColor = Color.Empty;
            plusBtn.Name = "plusBtn";
            plusBtn.UseVisualStyleBackColor = true;
            plusBtn.Click += plusBtn_Click;
            // 
            // ZoomStatusBarPanel
            // 
            resources.ApplyResources( this, "$this" );
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Black;
            Controls.Add( actualSizeBtn );
            Controls.Add( minusBtn );
            Controls.Add( percentTB );
            Controls.Add( percentBtn );
            Controls.Add( plusBtn );
            ForeColor = Color.White;
            Name = "ZoomStatusBarPanel";
            ResumeLayout( false );
            PerformLayout();

        }

        private NotSelectableButton plusBtn;
        /// <summary>
        /// Shows the current percentage. Its own click is turned off in the constructor, so presses
        /// are read through MouseDown and the timer.
        /// </summary>
        private DropDownButton percentBtn;
        /// <summary>
        /// Visible only during typed entry, in place of percentBtn.
        /// </summary>
        private TextBox percentTB;
        private NotSelectableButton minusBtn;
        private ToolTip toolTip;
        private NotSelectableButton actualSizeBtn;
        private IContainer components;
        #endregion

    }
}
