/*
 * Bottom strip of the report designer window, holding the select and pan mouse-mode buttons, the
 * grid mode and grid settings popups, a zoom panel and a corner that resizes the main form. Two
 * properties wire it up. Assigning ReportDesigner creates the popups for that designer and
 * subscribes to its layout and status events. Assigning MainForm lets the resize corner show or
 * hide with the form's window state. The click handlers and the status-change handler read the
 * designer field, so the designer should be assigned before the buttons are used.
 */
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class StatusBar : UserControl
	{
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal DesignerForm MainForm
        {
            get { return _mainForm; }
            set
            {
                // Subscribing to Resize lets the resize corner follow maximize and restore.
                _mainForm = value;
                if (_mainForm != null)
                {
                    _mainForm.Resize += new EventHandler(MainForm_Resize);
                }
            }
        }

        /// <summary>
        /// Reference to Report Designer
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]        
        public FlatDesigner ReportDesigner
        {
            get { return _reportDesigner; }
            set
            {
                _reportDesigner = value;
                if (_reportDesigner != null)
                {
                    // Each popup is built around the given designer, so a new designer needs new
                    // panels rather than a retargeted old one.
                    _gridSettingsPanel = new GridSettingsPanel(_reportDesigner);
                    this.gridSettingsBtn.PopUpPanel = _gridSettingsPanel;
                    _gridModePopup = new GridModeSettingsPopup(_reportDesigner);
                    this.gridBtn.PopUpPanel = _gridModePopup;
                    this.zoomStatusBarPanel.ReportDesigner = _reportDesigner;
                    _reportDesigner.LayoutChanged += (_, e) =>
                    {
                        // Only a whole report load or clear resyncs the grid popups; other layout
                        // changes leave them as they are.
                        if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
                        {
                            UpdateSettings();
                        }
                    };
                    // The buttons follow the designer's status, so a mouse mode changed anywhere,
                    // not just by these buttons, still shows here.
                    _reportDesigner.StatusChanged += (_, __) =>
                    {
                        UpdateMouseModeButtonsStates();
                    };
                }
            }
        }
        /// <summary>
        /// Contructor
        /// </summary>
        public StatusBar()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it reads the images and sizes assigned there.
            ScaleToCurrentDpi();
            InitTooltips();
        }

        #region Resize form

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // A maximized form cannot be resized by dragging, so the grip is hidden then.
            if (MainForm.WindowState == FormWindowState.Maximized)
            {
                resizeCorner.Visible = false;
            }
            else
            {
                resizeCorner.Visible = true;
            }
        }

        #endregion
        
        private void ScaleToCurrentDpi() 
        {
            // Each image is swapped for a copy scaled to the current DPI, starting from its own
            // size.
            this.panModeBtn.ActiveImage = DpiScaler.ScaleToCurrentDpi(panModeBtn.ActiveImage, panModeBtn.ActiveImage.Size);
            this.panModeBtn.InActiveImage = DpiScaler.ScaleToCurrentDpi(panModeBtn.InActiveImage, panModeBtn.InActiveImage.Size);
            this.selectModeBtn.ActiveImage = DpiScaler.ScaleToCurrentDpi(selectModeBtn.ActiveImage, selectModeBtn.ActiveImage.Size);
            this.selectModeBtn.InActiveImage = DpiScaler.ScaleToCurrentDpi(selectModeBtn.InActiveImage, selectModeBtn.InActiveImage.Size);
            this.resizeBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(resizeBtn.Image, resizeBtn.Image.Size);
            this.gridBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(gridBtn.Image, gridBtn.Image.Size);
            this.gridSettingsBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(gridSettingsBtn.Image, gridSettingsBtn.Image.Size);
            this.zoomStatusBarPanel.ScaleToCurrentDpi();
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip(gridBtn, AdvancedResources.GridMode);
            toolTip.SetToolTip(gridSettingsBtn, AdvancedResources.GridSettings);
            toolTip.SetToolTip(resizeCorner,   AdvancedResources.Resize);
        }

        private void UpdateSettings()
        {
            _gridSettingsPanel.UpdateGridSpacingVisibility();
            _gridModePopup.Sync();
        }

        private void UpdateMouseModeButtonsStates()
        {
            // Both states are read back from the designer rather than set by hand, so the button
            // highlight matches the mode the designer actually holds.
            selectModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModeSelect);
            panModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModePan);
        }

        #region Event handlers

        private void selectModeBtn_Click(object sender, EventArgs e)
        {
            _reportDesigner.ExecuteAction(DesignerAction.MouseModeSelect);
            UpdateMouseModeButtonsStates();
        }

        private void panModeBtn_Click(object sender, EventArgs e)
        {
            _reportDesigner.ExecuteAction(DesignerAction.MouseModePan);
            UpdateMouseModeButtonsStates();
        }

        #endregion

        #region Resize report designer window

        private void resizeCorner_MouseDown(object sender, MouseEventArgs e)
        {
            _resizing = true;
            // The grab point is kept in the corner's own coordinates. Capturing the mouse keeps
            // move events coming even when the pointer runs ahead of the corner.
            _offset = new Point(e.X, e.Y);
            resizeCorner.Capture = true;
        }

        private void resizeCorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (_resizing)
            {
                // The form grows by how far the pointer has moved from the grab point. For
                // example, grabbing at (4,4) and moving to (10,7) adds 6 to the width and 3 to the
                // height.
                MainForm.Width += e.X - _offset.X;
                MainForm.Height += e.Y - _offset.Y;
                // Forces an immediate repaint so the form keeps up while dragging.
                MainForm.Update();
            }
        }

        private void resizeCorner_MouseUp(object sender, MouseEventArgs e)
        {
            _resizing = false;
            resizeCorner.Capture = false;
        }

		 #endregion

        protected override void WndProc(ref Message m)
        {
            // WM_NCHITTEST
            if (m.Msg == 0x0084)
            {
                // Returning HTTRANSPARENT (-1) for hit tests on the bar's own surface passes mouse
                // hits to the window beneath. Child controls still handle their own messages.
                m.Result = new IntPtr(-1);
                return;
            }

            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Base disposal runs on both paths, after the owned components.
            base.Dispose(disposing);
        }
    }
}
