/*
 * Hosts the designer's bottom bar: grid-mode and grid-settings popups, a zoom panel, select and
 * pan mouse-mode toggles, and a corner grip that resizes the main form. Nothing is wired to a
 * designer until ReportDesigner is assigned, which builds both popups and subscribes to the
 * designer's events. MainForm must be assigned before the grip is dragged, because the grip
 * handlers use it without a null check. The mode buttons are refreshed from the designer's
 * checked-action state after each click and on StatusChanged.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using GridSettingsPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.GridSettingsPanel;
    using GridModeSettingsPopup = GrapeCity.ActiveReports.Advanced.Win.Controls.GridModeSettingsPopup;
    internal partial class StatusBar : UserControl
    {
        /// <summary>
        /// Win32 hit-test message, and the result that tells Windows the point belongs to a window
        /// beneath this one.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        private DesignerForm _mainForm;
        private FlatDesigner _reportDesigner;
        private GridSettingsPanel _gridSettingsPanel;
        private GridModeSettingsPopup _gridModePopup;
        /// <summary>
        /// True only between a press on the resize corner and its release; _offset holds the press
        /// point in the corner's coordinates.
        /// </summary>
        private bool _resizing = false;
        private Point _offset;

        internal DesignerForm MainForm
        {
            get => _mainForm;
            set
            {
                _mainForm = value;
                if (_mainForm != null)
                {
                    // Subscribing here makes the grip's visibility follow the form's window state.
                    _mainForm.Resize += MainForm_Resize;
                }
            }
        }

        public FlatDesigner ReportDesigner
        {
            get => _reportDesigner;
            set
            {
                _reportDesigner = value;
                if (_reportDesigner != null)
                {
                    // The popups are built for this designer before the LayoutChanged handler is
                    // attached, so UpdateSettings always finds them created.
                    _gridSettingsPanel = new GridSettingsPanel(_reportDesigner);
                    gridSettingsBtn.PopUpPanel = _gridSettingsPanel;
                    _gridModePopup = new GridModeSettingsPopup(_reportDesigner);
                    gridBtn.PopUpPanel = _gridModePopup;
                    zoomStatusBarPanel.ReportDesigner = _reportDesigner;
                    _reportDesigner.LayoutChanged += (sender, e) =>
                    {
                        // Only a report load or clear resyncs the popups; other layout changes are
                        // ignored here.
                        if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
                            UpdateSettings();
                    };
                    _reportDesigner.StatusChanged += (sender, e) =>
                        {
                            UpdateMouseModeButtonsStates();
                    };
                }
            }
        }

        public StatusBar()
        {
            InitializeComponent();
            InitTooltips();
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (MainForm.WindowState == FormWindowState.Maximized)
            {
                resizeCorner.Visible = false;
            }
            else
            {
                resizeCorner.Visible = true;
            }
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip(gridBtn, AdvancedResources.GridMode);
            toolTip.SetToolTip(gridSettingsBtn, AdvancedResources.GridSettings);
            toolTip.SetToolTip(resizeCorner, AdvancedResources.Resize);
        }

        private void UpdateSettings()
        {
            _gridSettingsPanel.UpdateGridSpacingVisibility();
            _gridModePopup.Sync();
        }

        private void UpdateMouseModeButtonsStates()
        {
            // Each button's Active flag mirrors whether the designer reports that mouse mode as
            // checked, so both buttons are corrected after any mode change.
            selectModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModeSelect);
            panModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModePan);
        }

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

        private void resizeCorner_MouseDown(object sender, MouseEventArgs e)
        {
            _resizing = true;
            _offset = new Point(e.X, e.Y);
            // Capturing the mouse keeps move and up events arriving at the corner even after the
            // cursor leaves its small area during a drag.
            resizeCorner.Capture = true;
        }

        private void resizeCorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (_resizing)
            {
                // Growth is the cursor's displacement from the original press point: pressed at
                // (4,4) and now at (10,7), the form gains 6 in width and 3 in height. Update
                // repaints at once so the form keeps up with the drag.
                MainForm.Width += e.X - _offset.X;
                MainForm.Height += e.Y - _offset.Y;
                MainForm.Update();
            }
        }

        private void resizeCorner_MouseUp(object sender, MouseEventArgs e)
        {
            _resizing = false;
            resizeCorner.Capture = false;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                // Answering HTTRANSPARENT sends mouse hit tests to the window underneath instead
                // of this control.
                m.Result = new IntPtr(HTTRANSPARENT);

                return;
            }

            base.WndProc(ref m);
        }
    }
}
