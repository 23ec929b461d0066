/*
 * Custom title bar for the designer window, with window buttons, a title, and a quick-access row
 * of undo, redo, new, open and save buttons. Window buttons act on the DesignerForm in MainForm.
 * New, open and save call its Perform methods, while undo and redo go to the UndoManager of the
 * Designer in ReportDesigner. Setting ReportDesigner hooks its report and layout events so
 * undo/redo enablement and the library tab follow the report. ReportDesigner must be set before
 * undo, redo or a report event fires, and MainForm before any window or file button is used.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    internal partial class TitleBar : UserControl, IColorScheme
    {

        #region Properties
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            // The title lives only in titleBarLabel; the UserControl's own Text storage is not
            // used.
            get { return titleBarLabel.Text; }
            set { titleBarLabel.Text = value; }
        }

        /// <summary>
        /// Provides access to report designer object and performs all needed linkages with designer's events
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public Designer ReportDesigner
        {
            get { return _reportDesigner; }
            set
            {
                _reportDesigner = value;
                // A null designer is stored but leaves the buttons and library tab untouched.
                if (_reportDesigner == null)
                    return;
                _reportDesigner.ReportChanged += (sender, e) => EnablingRibbonButtons();
                _reportDesigner.LayoutChanged += (sender, e) =>
                {
                    EnablingRibbonButtons();
                    // Library visibility is rechecked only when a report is loaded or cleared,
                    // when the report type can change; other layout changes refresh only undo and
                    // redo.
                    if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
                        ManageReportLibraryVisibility();
                };
                // Runs both updates once right away so the bar matches the current designer
                // without waiting for an event.
                EnablingRibbonButtons();
                ManageReportLibraryVisibility();
            }
        }

        void ManageReportLibraryVisibility()
        {
            // Hidden for section reports and whenever the ShowReportsLibraryKey flag is off or
            // unset (the default passed is false). Shown only for other report types with the flag
            // on. Both events are null-checked, so nothing happens without subscribers.
            if (_reportDesigner.Report is SectionReport || !DesignerOptions.GetConfigFlag(ShowReportsLibraryKey, false))
            {
                HideLibraryTab?.Invoke();
                return;
            }

            ShowLibraryTab?.Invoke();
        }

        public Button SaveButton => saveBtn;

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public Color BackgroundColor
        {
            get
            {
                return mainPanel.BackColor;
            }
            set
            {
                mainPanel.BackColor = value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public Color ForegroundColor
        {
            // Write-only: the colour reaches the title label and the three window buttons, not the
            // quick-access buttons.
            set
            {
                titleBarLabel.ForeColor = value;
                closeBtn.ForeColor = value;
                minimizeBtn.ForeColor = value;
                maximizeBtn.ForeColor = value;
            }
        }

        public NotSelectableButton CloseButton => closeBtn;

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal DesignerForm MainForm
        {
            get { return mainForm; }
            set
            {
                mainForm = value;
                if (mainForm == null)
                    return;
                // Keeps the maximize glyph and tooltip in step when the form is maximized or
                // restored by means other than this button.
                mainForm.MaximizeChanged += UpdateMaximizeIcon;
            }
        }
        #endregion

        #region Events
        private void closeBtn_Click(object sender, EventArgs e)
        {
            // Null-conditional, so close does nothing before MainForm is set.
            MainForm?.Close();
        }
        #endregion

        #region Construction
        public TitleBar()
        {
            // InitializeComponent must run first because scaling and tooltips use the buttons it
            // creates.
            InitializeComponent();
            ScaleToCurrentDpi();
            InitToolTips();
        }

        void ScaleToCurrentDpi()
        {
            // Each image is rescaled from its own current size for the monitor DPI; this expects
            // the designer-assigned images to be present.
            undoBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(undoBtn.Image, undoBtn.Image.Size);
            redoBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(redoBtn.Image, redoBtn.Image.Size);
            newBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(newBtn.Image, newBtn.Image.Size);
            openBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(openBtn.Image, openBtn.Image.Size);
            saveBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(saveBtn.Image, saveBtn.Image.Size);
        }

        void InitToolTips()
        {
            toolTip.SetToolTip(closeBtn, AdvancedResources.Exit);
            toolTip.SetToolTip(maximizeBtn, AdvancedResources.Maximize);
            toolTip.SetToolTip(minimizeBtn, AdvancedResources.Minimize);
            toolTip.SetToolTip(undoBtn, AdvancedResources.Undo);
            toolTip.SetToolTip(redoBtn, AdvancedResources.Redo);
            toolTip.SetToolTip(saveBtn, AdvancedResources.SaveToolTip);
            toolTip.SetToolTip(openBtn, AdvancedResources.Open);
            toolTip.SetToolTip(newBtn, AdvancedResources.New);
        }

        private void maximizeBtn_Click(object sender, System.EventArgs e)
        {
            // Toggles between maximized and restored; any state other than maximized leads to
            // Maximize.
            if (MainForm.WindowState == FormWindowState.Maximized)
                MainForm.Restore();
            else
                MainForm.Maximize();

            UpdateMaximizeIcon();
        }

        void UpdateMaximizeIcon()
        {
            // Glyph and tooltip both follow WindowState, offering Restore while maximized and
            // Maximize otherwise.
            maximizeBtn.Text = MainForm.WindowState == FormWindowState.Maximized ? "\uF032" : "\uF031";
            toolTip.SetToolTip(maximizeBtn, MainForm.WindowState == FormWindowState.Maximized ? AdvancedResources.Restore : AdvancedResources.Maximize);
        }

        private void minimizeBtn_Click(object sender, EventArgs e)
        {
            MainForm.WindowState = FormWindowState.Minimized;
        }

        private void titleBarLabel_Click(object sender, EventArgs e)
        {
            maximizeBtn_Click(sender, e);
        }

        private void OnSaveReport(object sender, System.EventArgs e)
        {
            MainForm.PerformSaveReport();
        }

        private void OnOpenReport(object sender, System.EventArgs e)
        {
            MainForm.PerformOpenReport();
        }

        private void OnNewReport(object sender, System.EventArgs e)
        {
            MainForm.PerformNewReport();
        }

        #endregion

        public void EnableQat(bool enable)
        {
            // Shows or hides the quick-access group as a whole; the window buttons are not
            // affected.
            undoBtn.Visible = enable;
            redoBtn.Visible = enable;
            saveBtn.Visible = enable;
            openBtn.Visible = enable;
            newBtn.Visible = enable;
        }

        void EnablingRibbonButtons()
        {
            // Enabled exactly when the matching stack is non-empty. For example, after one edit
            // UndoCount is 1, so undo turns on and redo stays off.
            undoBtn.Enabled = _reportDesigner.UndoManager.UndoCount > 0;
            redoBtn.Enabled = _reportDesigner.UndoManager.RedoCount > 0;
        }

        private void undoBtn_Click(object sender, EventArgs e)
        {
            _reportDesigner.UndoManager.Undo();
        }

        private void redoBtn_Click(object sender, EventArgs e)
        {
            _reportDesigner.UndoManager.Redo();
        }

        public void SetColor(Color color)
        {
            mainPanel.BackColor = color;
            // Colours both the inner panel and the control itself, unlike BackgroundColor, which
            // touches only the panel.
            BackColor = color;
        }

        protected override void WndProc(ref Message m)
        {
            // WM_NCHITTEST
            if (m.Msg == 0x84)
            {
                // Answering HTTRANSPARENT to every hit test passes mouse input on to the window
                // beneath in the same thread. Returning without calling base stops the default
                // result from replacing it.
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
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
