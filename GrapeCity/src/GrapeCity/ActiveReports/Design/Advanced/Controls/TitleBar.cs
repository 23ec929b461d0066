/*
 * Draws the designer's custom caption bar, with the title, minimize, maximize and close buttons,
 * and a quick-access group of new, open, save, undo and redo. Window and file commands go to
 * MainForm, while undo and redo go to the designer's UndoManager. Assigning ReportDesigner hooks
 * its report and layout events, which keep undo and redo enabled correctly and let the host show
 * or hide the reports library tab through the ShowLibraryTab and HideLibraryTab callbacks. Most
 * handlers use MainForm without a null check, so it must be set before the buttons are used.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    using PassThroughPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.PassThroughPanel;
    internal partial class TitleBar : UserControl, IColorScheme
    {
        private const string ShowReportsLibraryKey = "ShowReportsLibrary";
        private const string normalIcon = "\uF031";
        private const string maximizeIcon = "\uF032";
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        private Designer _reportDesigner;
        /// <summary>
        /// Callbacks supplied by the host; when one is null, that visibility request has no effect.
        /// </summary>
        public Action HideLibraryTab;
        public Action ShowLibraryTab;

        private DesignerForm mainForm;

        /// <summary>
        /// Redirects the control's Text to the label, so setting the title bar's Text changes the
        /// caption shown.
        /// </summary>
        public override string Text
        {
            get => titleBarLabel.Text;
            set => titleBarLabel.Text = value;
        }

        /// <summary>
        /// Designer.
        /// </summary>
        public Designer ReportDesigner
        {
            get => _reportDesigner;
            set
            {
                _reportDesigner = value;
                if (_reportDesigner is null)
                    return;

                _reportDesigner.ReportChanged += (sender, e) => EnablingRibbonButtons();
                _reportDesigner.LayoutChanged += (sender, e) =>
                {
                    EnablingRibbonButtons();
                    // Every layout change refreshes undo and redo, but the library tab is only
                    // reconsidered when a report is loaded or cleared.
                    if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
                        ManageReportLibraryVisibility();
                };
                // Runs both at once so the buttons and the tab match the designer's state at the
                // moment of assignment, before any event fires.
                EnablingRibbonButtons();
                ManageReportLibraryVisibility();
            }
        }

        private void ManageReportLibraryVisibility()
        {
            // Section reports always hide the tab. Any other report shows it only when the config
            // flag is set, and the flag counts as false when it is absent.
            if (_reportDesigner.Report is SectionReport || !GridSettings2.GetConfigFlag(ShowReportsLibraryKey, false))
            {
                HideLibraryTab?.Invoke();
                return;
            }

            ShowLibraryTab?.Invoke();
        }

        public Button SaveButton => saveBtn;

        public Color BackgroundColor
        {
            get => mainPanel.BackColor;
            set => mainPanel.BackColor = value;
        }

        public Color ForegroundColor
        {
            // Only the caption and the three window buttons are recolored; the quick-access
            // buttons keep their own colors.
            set
            {
                titleBarLabel.ForeColor = value;
                closeBtn.ForeColor = value;
                minimizeBtn.ForeColor = value;
                maximizeBtn.ForeColor = value;
            }
        }

        public NotSelectableButton CloseButton => closeBtn;

        internal DesignerForm MainForm
        {
            get => mainForm;
            set
            {
                mainForm = value;
                if (mainForm is null)
                    return;
                // Keeps the maximize glyph and tooltip in step when the form's maximized state
                // changes by some path other than this button.
                mainForm.MaximizeChanged += UpdateMaximizeIcon;
            }
        }

        public TitleBar()
        {
            InitializeComponent();
            InitToolTips();
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            MainForm?.Close();
        }

        private void InitToolTips()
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

        private void maximizeBtn_Click(object sender, EventArgs e)
        {
            // The state is toggled and the icon refreshed directly, so the glyph is correct
            // without depending on MaximizeChanged.
            if (MainForm.WindowState == FormWindowState.Maximized)
            {
                MainForm.Restore();
            }
            else
            {
                MainForm.Maximize();
            }
            UpdateMaximizeIcon();
        }

        private void UpdateMaximizeIcon()
        {
            // In the maximized state the button shows one glyph with a Restore tooltip; any other
            // state, minimized included, shows the other glyph with a Maximize tooltip.
            maximizeBtn.Text = MainForm.WindowState == FormWindowState.Maximized ? maximizeIcon : normalIcon;
            toolTip.SetToolTip(maximizeBtn,
                MainForm.WindowState == FormWindowState.Maximized ? AdvancedResources.Restore : AdvancedResources.Maximize);
        }


        private void minimizeBtn_Click(object sender, EventArgs e)
        {
            MainForm.WindowState = FormWindowState.Minimized;
        }

        private void titleBarLabel_Click(object sender, EventArgs e)
        {
            maximizeBtn_Click(sender, e);
        }

        private void OnSaveReport(object sender, EventArgs e)
        {
            MainForm.PerformSaveReport();
        }

        private void OnOpenReport(object sender, EventArgs e)
        {
            MainForm.PerformOpenReport();
        }

        private void OnNewReport(object sender, EventArgs e)
        {
            MainForm.PerformNewReport();
        }

        /// <summary>
        /// Shows or hides all five quick-access buttons together; the caption and window buttons
        /// are unaffected.
        /// </summary>
        public void EnableQat(bool enable)
        {
            undoBtn.Visible = enable;
            redoBtn.Visible = enable;
            saveBtn.Visible = enable;
            openBtn.Visible = enable;
            newBtn.Visible = enable;
        }

        #region Ribbon

        private void EnablingRibbonButtons()
        {
            // Each button is enabled only while its stack is non-empty. The click handlers do not
            // refresh this state, so after an undo or redo it is updated only through the
            // designer's ReportChanged and LayoutChanged events.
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
        #endregion

        public void SetColor(Color color)
        {
            // Sets both the inner panel and the control itself, unlike BackgroundColor, which
            // changes only the panel.
            mainPanel.BackColor = color;
            BackColor = color;
        }

        protected override void WndProc(ref Message m)
        {
            // As in the status bar, the hit test is answered as transparent so mouse input over
            // the bar reaches the window beneath it.
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = new IntPtr(HTTRANSPARENT);

                return;
            }

            base.WndProc(ref m);
        }
    }
}
