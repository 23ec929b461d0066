/*
 * A WinForms toolbar control that drives a report viewer through its toolbar view model. Assigning
 * FlatViewer binds the buttons and the page box to commands and properties of ViewModel.Toolbar
 * and ViewModel.Model, then builds the zoom, view-mode and mouse-mode popup panels. The binding
 * disposables are kept in a list that is disposed and refilled on every rebind. The page box turns
 * keys, wheel and focus loss into page commands or writes to CurrentPageAndCount. A timer tells
 * single from double clicks on the zoom button, so a click toggles the preset popup and a double
 * click opens an inline zoom editor. Most handlers read _flatViewer, so they assume FlatViewer has
 * been assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class FlatToolStripContainer : UserControl
    {
        /// <summary>
        /// Each non-null assignment rebinds everything, creates fresh popup panels and subscribes
        /// to ZoomChanged on the new viewer's ReportViewer.
        /// </summary>
        public FlatViewer FlatViewer
        {
            get => _flatViewer;
            set
            {
                // A null assignment is ignored, so the previous viewer and its bindings stay in
                // place.
                if (value == null)
                    return;

                _flatViewer = value;
                // Runs before the panels are built, so a missing Toolbar view model throws before
                // any popup is created.
                BindToModel();

                // Init zoom popup panel
                _previewZoomPanel = new PreviewZoomPopupPanel(_flatViewer.ReportViewer);
                // Preset zoom levels in percent, offered by the zoom dropdown.
                _previewZoomPanel.SetZoomValues(new List<int> { 10, 25, 50, 75, 100, 200, 400, 800 });
                _previewZoomPanel.ClickAction += () => zoomBtn.HidePopUp();
                zoomBtn.PopUpPanel = _previewZoomPanel;

                // Init view mode popup panel
                _viewModePanel = new ViewModePopUpPanel(_flatViewer.ReportViewer);
                viewModeDDBtn.PopUpPanel = _viewModePanel;
                _viewModePanel.ClickAction += () =>
                {
                    viewModeDDBtn.HidePopUp();
                    // After a mode is chosen, focus goes back to the report view so keyboard
                    // navigation continues there.
                    _flatViewer.ReportViewer.FocusPrimaryView();
                };
                // Closes the panel's multipage editor before every opening of the view-mode popup.
                viewModeDDBtn.BeforeShowAction += () => _viewModePanel.HideMultipageEditor();

                // Init mouse mode popup panel
                _mouseModePanel = new MouseModePopUpPanel(_flatViewer.ReportViewer);
                mouseModeBtn.PopUpPanel = _mouseModePanel;
                _mouseModePanel.ClickAction += () => mouseModeBtn.HidePopUp();

                // Lets a zoom change made elsewhere commit and close the inline zoom editor if it
                // is open.
                _flatViewer.ReportViewer.ZoomChanged += ReportViewer_ZoomChanged;
            }
        }

        /// <summary>
        /// True while no zoom-button click is pending; the first MouseDown clears it and starts the
        /// double-click timer.
        /// </summary>
        private bool isFirstClick = true;

        public FlatToolStripContainer()
        {
            InitializeComponent();

            scrollbar.SetScrolledControl(scrolledPanel);
            backBtn.blockClick = true;
            refreshBtn.blockClick = true;
            cancelBtn.blockClick = true;
            printBtn.blockClick = true;
            // Both start hidden; the AllowCancel bindings later show exactly one of them.
            refreshBtn.Visible = cancelBtn.Visible = false;

            // Lambdas adapt the standard event signatures to handlers that take only the event
            // args.
            pagesTextBox.KeyDown += (_, args) => PagesTextBoxKeyDown(args);
            pagesTextBox.MouseWheel += (_, args) => PagesTextBoxMouseWheel(args);
            pagesTextBox.LostFocus += (_, args) => PagesTextBoxLostFocus(args);

            zoomTB.Cursor = System.Windows.Forms.Cursors.Default;
            zoomTB.LostFocus += (_, __) => ZoomTB_Leave();
            zoomTB.Visible = false;

            // The timer is created here, outside InitializeComponent, and drives the single/double
            // click decision for zoomBtn.
            this.doubleClickTimer = new System.Windows.Forms.Timer();
            this.zoomBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZoomBtn_MouseDown);
            this.zoomBtn.ClickAllow = false;
            this.zoomTB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_KeyDown);

            // The window matches the OS double-click time, so a second press inside it counts as a
            // double click.
            this.doubleClickTimer.Interval = System.Windows.Forms.SystemInformation.DoubleClickTime;
            this.doubleClickTimer.Tick += new System.EventHandler(this.doubleClickTimer_Tick);
        }

        /// <summary>
        /// Throws when the Toolbar view model is null. Any earlier bindings are disposed and
        /// cleared first, so a rebind leaves only the current subscriptions; null entries are
        /// skipped.
        /// </summary>
        public void BindToModel()
        {
            if (_flatViewer.ReportViewer.ViewModel.Toolbar == null)
                throw new Exception("ToolbarViewModel is null");

            if (bindings == null)
                bindings = new List<IDisposable>();
            else
            {
                foreach (var bind in bindings)
                    bind?.Dispose();
                bindings.Clear();
            }

            bindings.Add(refreshBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.RefreshReport));
            bindings.Add(cancelBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.CancelLoading));
            bindings.Add(printBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.Print));
            bindings.Add(findBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.DisplayFindDialog));
            bindings.Add(historyBackBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoHistoryBack));
            bindings.Add(historyForwardBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoHistoryNext));
            bindings.Add(copyBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.CopySelection));
            // Back-to-parent is shown only while the view model allows going back to a parent
            // report.
            bindings.Add(backToParentBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.AllowBackToParent, (HoverButton btn, bool hd) => { if (!_disposed) btn.Visible = hd; }));
            bindings.Add(backToParentBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.BackToParentReport));
            // AllowCancel makes refresh and cancel mutually exclusive: true shows cancel and hides
            // refresh, false does the reverse.
            bindings.Add(refreshBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.AllowCancel, (HoverButton btn, bool hd) => { if (!_disposed) btn.Visible = !hd; }));
            bindings.Add(cancelBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.AllowCancel, (HoverButton btn, bool hd) => { if (!_disposed) btn.Visible = hd; }));
            // The page box is enabled only when the UI is enabled and no cancellable load is
            // running; AllowCancel is read at the moment IsUIEnabled changes.
            bindings.Add(pagesTextBox.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (t, hd) => { if (!_disposed) t.Enabled = hd && !_flatViewer.ReportViewer.ViewModel.Toolbar.AllowCancel; }));
            // The page text update goes through Viewer.SafeWin32Call and is skipped once the
            // control is disposed.
            bindings.Add(pagesTextBox.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.CurrentPageAndCount, (box, s) => { if (!_disposed) Viewer.SafeWin32Call(() => box.Text = s); }));
            // Only a true value acts and moves focus to the page box; PagesTextBoxLostFocus resets
            // the flag to false.
            bindings.Add(pagesTextBox.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.PageNumberHasFocus, (box, b) => { if (b) box.Focus(); }));
            bindings.Add(firstBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoFirstPage));
            bindings.Add(prevBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoPreviousPage));
            bindings.Add(nextBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoNextPage));
            bindings.Add(lastBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.GoLastPage));
            bindings.Add(sidePanelBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd));
            // Highlights the sidebar button while the sidebar is visible.
            bindings.Add(sidePanelBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.SidebarVisible, (btn, b) => btn.Active = b));
            bindings.Add(zoomInBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.ZoomIn));
            bindings.Add(zoomOutBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar.ZoomOut));
            // The zoom button shows the view model's zoom string as its caption.
            bindings.Add(zoomBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.ZoomValue, (button, zoom) => button.Text = zoom));
            bindings.Add(zoomBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (t, b) => { if (!_disposed) t.Enabled = b; }));
            bindings.Add(viewModeDDBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (t, hd) => { if (!_disposed) t.Enabled = hd; }));
            bindings.Add(exportBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (t, hd) => { if (!_disposed) t.Enabled = hd; }));
            bindings.Add(mouseModeBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b));
            bindings.Add(mouseModeBtn.Bind(_flatViewer.ReportViewer.ViewModel.Toolbar, m => m.IsUIEnabled, (t, hd) => { if (!_disposed) t.Enabled = hd; }));
            // Dashboards hide and disable the view-mode dropdown.
            bindings.Add(viewModeDDBtn.Bind(_flatViewer.ReportViewer.ViewModel.Model, m => m.IsDashboard, (t, hd) =>
            {
                if (_disposed) return;
                t.Enabled = !hd;
                t.Visible = !hd;
            }));
            // Print is visible for non-dashboards, and enabled only when a model exists and its
            // report is not in galley mode.
            bindings.Add(printBtn.Bind(_flatViewer.ReportViewer.ViewModel.Model, m => m.IsDashboard, (t, hd) =>
            {
                if (_disposed) return;
                var model = _flatViewer.ReportViewer.ViewModel.Model;
                t.Enabled = !hd && model != null && !model.Report.GalleyMode;
                t.Visible = !hd;
            }));
        }

        private void OnBackButtonClick(object sender, EventArgs e)
        {
            _flatViewer.CloseViewer();
        }

        /// <summary>
        /// Replaces the "page/count" text with the bare current page number and selects it, so
        /// typing overwrites it.
        /// </summary>
        private void pagesTextBox_Click(object sender, EventArgs e)
        {
            pagesTextBox.Text = _flatViewer.ReportViewer.CurrentPage.ToString();
            pagesTextBox.SelectAll();
        }

        /// <summary>
        /// Escape in the page box reverts the last edit and returns focus to the report; returning
        /// true ends processing of that key. Every other key goes to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                if (pagesTextBox.Focused)
                {
                    pagesTextBox.Undo();
                    _flatViewer.ReportViewer.FocusPrimaryView();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Return commits the typed text to CurrentPageAndCount and suppresses the key press. Up
        /// and Down go to the previous or next page, each only when its command can execute.
        /// </summary>
        private void PagesTextBoxKeyDown(KeyEventArgs args)
        {
            if (_flatViewer.ReportViewer == null) return;

            switch (args.KeyCode)
            {
                case Keys.Return:
                    _flatViewer.ReportViewer.ViewModel.Toolbar.CurrentPageAndCount = pagesTextBox.Text;
                    _flatViewer.ReportViewer.FocusPrimaryView();

                    args.Handled = args.SuppressKeyPress = true;
                    break;
                case Keys.Up:
                    args.Handled = true;
                    if (_flatViewer.ReportViewer.ViewModel.Toolbar.GoPreviousPage.CanExecute(null))
                    {
                        _flatViewer.ReportViewer.ViewModel.Toolbar.GoPreviousPage.Execute(null);
                    }

                    break;
                case Keys.Down:
                    args.Handled = true;
                    if (_flatViewer.ReportViewer.ViewModel.Toolbar.GoNextPage.CanExecute(null))
                    {
                        _flatViewer.ReportViewer.ViewModel.Toolbar.GoNextPage.Execute(null);
                    }

                    break;
            }
        }

        /// <summary>
        /// A negative delta (wheel scrolled down, e.g. -120) moves to the next page; zero or
        /// positive moves to the previous page, each only if the command can execute.
        /// </summary>
        private void PagesTextBoxMouseWheel(MouseEventArgs args)
        {
            if (_flatViewer.ReportViewer == null) return;

            if (args.Delta < 0)
            {
                if (_flatViewer.ReportViewer.ViewModel.Toolbar.GoNextPage.CanExecute(null))
                {
                    _flatViewer.ReportViewer.ViewModel.Toolbar.GoNextPage.Execute(null);
                }
            }
            else
            {
                if (_flatViewer.ReportViewer.ViewModel.Toolbar.GoPreviousPage.CanExecute(null))
                {
                    _flatViewer.ReportViewer.ViewModel.Toolbar.GoPreviousPage.Execute(null);
                }
            }
        }

        /// <summary>
        /// Leaving the box clears the focus flag and commits its text, so typing 5 and clicking
        /// elsewhere asks for page 5, then focus returns to the report.
        /// </summary>
        private void PagesTextBoxLostFocus(EventArgs args)
        {
            if (_flatViewer.ReportViewer == null) return;

            _flatViewer.ReportViewer.ViewModel.Toolbar.PageNumberHasFocus = false;
            _flatViewer.ReportViewer.ViewModel.Toolbar.CurrentPageAndCount = pagesTextBox.Text;

            _flatViewer.ReportViewer.FocusPrimaryView();
        }

        /// <summary>
        /// Flips the sidebar's visibility and sets the button's Active flag to the opposite of the
        /// new visibility; the SidebarVisible binding also writes Active.
        /// </summary>
        private void sidePanelBtn_Click(object sender, EventArgs e)
        {
            _flatViewer.ReportViewer.Sidebar.Visible = !_flatViewer.ReportViewer.Sidebar.Visible;
            sidePanelBtn.Active = !_flatViewer.ReportViewer.Sidebar.Visible;
        }

        /// <summary>
        /// Export is delegated to the owner through ExportAction and does nothing if it is unset.
        /// </summary>
        private void exportBtn_Click(object sender, EventArgs e)
        {
            ExportAction?.Invoke();
        }

        /// <summary>
        /// Reflects the export button's enabled state, which follows IsUIEnabled through its
        /// binding.
        /// </summary>
        internal bool ExportButtonEnabled()
        {
            return exportBtn.Enabled;
        }

        /// <summary>
        /// Only digits and control characters such as Backspace can be typed; anything else is
        /// rejected with a beep.
        /// </summary>
        private void pagesTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
                System.Media.SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// The first press starts the timer and returns; any further press while it still runs
        /// marks a double click. With a 500 ms window, presses at 0 and 200 ms give a double click,
        /// which the tick at 500 ms handles.
        /// </summary>
        private void ZoomBtn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.isFirstClick)
            {
                this.isFirstClick = false;
                this.doubleClickTimer.Start();
                return;
            }

            if (this.doubleClickTimer.Enabled)
                this.isDoubleClick = true;
        }

        /// <summary>
        /// One-shot: the timer stops, then either opens the inline editor or toggles the preset
        /// popup. Both flags are reset so the next press begins a new cycle.
        /// </summary>
        private void doubleClickTimer_Tick(object sender, EventArgs e)
        {
            this.doubleClickTimer.Stop();
            if (isDoubleClick)
                this.percentTB_DoubleClick();
            else
            {
                if (this.zoomBtn.Active)
                    this.zoomBtn.HidePopUp();
                else
                    this.zoomBtn.OpenPopUp();
            }
            this.isFirstClick = true;
            this.isDoubleClick = false;
        }

        /// <summary>
        /// Swaps the zoom button for the text box, prefilled with the current zoom and fully
        /// selected. An open preset popup is closed first.
        /// </summary>
        private void percentTB_DoubleClick()
        {
            this.zoomTB.Text = this._flatViewer.ReportViewer.ViewModel.Toolbar.ZoomValue;
            if (this.zoomBtn.Active)
                this.zoomBtn.HidePopUp();
            this.zoomBtn.Visible = false;
            this.zoomTB.Visible = true;
            this.zoomTB.SelectAll();
            this.zoomTB.Focus();
        }

        /// <summary>
        /// Strips '%' and spaces from both ends and parses an integer; " 150 %" becomes 150 and is
        /// written back as "150%". Text that fails to parse, such as "abc", leaves the zoom
        /// unchanged. In both cases the button comes back and the text box is hidden.
        /// </summary>
        private void ZoomTB_Leave()
        {
            int val;
            if (int.TryParse(this.zoomTB.Text.Trim('%', ' '), out val))
                this._flatViewer.ReportViewer.ViewModel.Toolbar.ZoomValue = val.ToString() + "%";
            this.zoomBtn.Visible = true;
            this.zoomTB.Visible = false;
        }

        /// <summary>
        /// Enter commits the inline zoom edit; other keys get default text-box handling.
        /// </summary>
        private void tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.ZoomTB_Leave();
            }
        }

        /// <summary>
        /// A zoom change from outside while the editor is open commits its text and closes it.
        /// </summary>
        private void ReportViewer_ZoomChanged(object sender, ZoomChangedEventArgs e)
        {
            if (this.zoomTB.Visible)
            {
                this.ZoomTB_Leave();
            }
        }

        /// <summary>
        /// _disposed is set whether or not disposing is true; binding callbacks check it so that
        /// later notifications leave disposed controls alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatToolStripContainer));
            this.toolTip = new ToolTip(this.components);
            this.pagesPanel = new System.Windows.Forms.Panel();
            this.pagesTextBox = new System.Windows.Forms.TextBox();
            this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
            this.groupPanel1 = new System.Windows.Forms.Panel();
            this.separator1 = new System.Windows.Forms.PictureBox();
            this.backBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.groupPanel2 = new System.Windows.Forms.Panel();
            this.scrollbar = new HorizontalScrollbar();
            this.scrolledPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(toolTip);
            this.mouseModeBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
            this.viewModeDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
            this.separator3 = new System.Windows.Forms.PictureBox();
            this.cancelBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.refreshBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.backToParentBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.historyForwardBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.historyBackBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.lastBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.nextBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.prevBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.firstBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.separator4 = new System.Windows.Forms.PictureBox();
            this.printBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.exportBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.separator2 = new System.Windows.Forms.PictureBox();
            this.copyBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.findBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.sidePanelBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.groupPanel3 = new System.Windows.Forms.Panel();
            this.zoomOutBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.zoomBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 45);
            this.zoomTB = new System.Windows.Forms.TextBox();
            this.zoomInBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.pagesPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.groupPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.separator1)).BeginInit();
            this.groupPanel2.SuspendLayout();
            this.scrolledPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.separator3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator2)).BeginInit();
            this.groupPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // pagesPanel
            // 
            this.pagesPanel.Controls.Add(this.pagesTextBox);
            resources.ApplyResources(this.pagesPanel, "pagesPanel");
            this.pagesPanel.Name = "pagesPanel";
            // 
            // pagesTextBox
            // 
            this.pagesTextBox.AcceptsReturn = true;
            this.pagesTextBox.AcceptsTab = true;
            resources.ApplyResources(this.pagesTextBox, "pagesTextBox");
            this.pagesTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.pagesTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pagesTextBox.ForeColor = System.Drawing.Color.Black;
            this.pagesTextBox.Name = "pagesTextBox";
            this.toolTip.SetToolTip(this.pagesTextBox, resources.GetString("pagesTextBox.ToolTip"));
            this.pagesTextBox.Click += new System.EventHandler(this.pagesTextBox_Click);
            this.pagesTextBox.KeyPress += new KeyPressEventHandler(this.pagesTextBox_KeyPress);
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Controls.Add(this.groupPanel1, 0, 0);
            this.mainPanel.Controls.Add(this.groupPanel2, 1, 0);
            this.mainPanel.Controls.Add(this.groupPanel3, 3, 0);
            this.mainPanel.Name = "mainPanel";
            // 
            // groupPanel1
            // 
            this.groupPanel1.Controls.Add(this.separator1);
            this.groupPanel1.Controls.Add(this.backBtn);
            resources.ApplyResources(this.groupPanel1, "groupPanel1");
            this.groupPanel1.Name = "groupPanel1";
            // 
            // separator1
            // 
            resources.ApplyResources(this.separator1, "separator1");
            this.separator1.Name = "separator1";
            this.separator1.TabStop = false;
            // 
            // backBtn
            // 
            this.backBtn.Active = false;
            this.backBtn.ActiveColor = System.Drawing.Color.Empty;
            this.backBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.backBtn, "backBtn");
            this.backBtn.FlatAppearance.BorderSize = 0;
            this.backBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.backBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.backBtn.IsTextShown = false;
            this.backBtn.Name = "backBtn";
            this.backBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.backBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.backBtn, resources.GetString("backBtn.ToolTip"));
            this.backBtn.UseVisualStyleBackColor = false;
            this.backBtn.Click += new System.EventHandler(this.OnBackButtonClick);
            // 
            // groupPanel2
            // 
            this.groupPanel2.Controls.Add(this.scrollbar);
            this.groupPanel2.Controls.Add(this.scrolledPanel);
            resources.ApplyResources(this.groupPanel2, "groupPanel2");
            this.groupPanel2.Name = "groupPanel2";
            // 
            // scrollbar
            // 
            this.scrollbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            resources.ApplyResources(this.scrollbar, "scrollbar");
            this.scrollbar.Name = "scrollbar";
            this.scrollbar.ThumbColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.scrollbar.ThumbHeight = 5;
            // 
            // scrolledPanel
            // 
            this.scrolledPanel.Controls.Add(this.mouseModeBtn);
            this.scrolledPanel.Controls.Add(this.viewModeDDBtn);
            this.scrolledPanel.Controls.Add(this.separator3);
            this.scrolledPanel.Controls.Add(this.cancelBtn);
            this.scrolledPanel.Controls.Add(this.refreshBtn);
            this.scrolledPanel.Controls.Add(this.backToParentBtn);
            this.scrolledPanel.Controls.Add(this.historyForwardBtn);
            this.scrolledPanel.Controls.Add(this.historyBackBtn);
            this.scrolledPanel.Controls.Add(this.lastBtn);
            this.scrolledPanel.Controls.Add(this.nextBtn);
            this.scrolledPanel.Controls.Add(this.pagesPanel);
            this.scrolledPanel.Controls.Add(this.prevBtn);
            this.scrolledPanel.Controls.Add(this.firstBtn);
            this.scrolledPanel.Controls.Add(this.separator4);
            this.scrolledPanel.Controls.Add(this.printBtn);
            this.scrolledPanel.Controls.Add(this.exportBtn);
            this.scrolledPanel.Controls.Add(this.separator2);
            this.scrolledPanel.Controls.Add(this.copyBtn);
            this.scrolledPanel.Controls.Add(this.findBtn);
            this.scrolledPanel.Controls.Add(this.sidePanelBtn);
            resources.ApplyResources(this.scrolledPanel, "scrolledPanel");
            this.scrolledPanel.Name = "scrolledPanel";
            // 
            // mouseModeBtn
            // 
            this.mouseModeBtn.Active = false;
            this.mouseModeBtn.ActiveColor = System.Drawing.Color.Empty;
            this.mouseModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.mouseModeBtn, "mouseModeBtn");
            this.mouseModeBtn.FlatAppearance.BorderSize = 0;
            this.mouseModeBtn.ForeColor = System.Drawing.Color.Black;
            this.mouseModeBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.mouseModeBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.mouseModeBtn.IsTextShown = true;
            this.mouseModeBtn.Name = "mouseModeBtn";
            this.mouseModeBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.mouseModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.mouseModeBtn.PopUpPanel = null;
            this.mouseModeBtn.ShowArrow = true;
            this.toolTip.SetToolTip(this.mouseModeBtn, resources.GetString("mouseModeBtn.ToolTip"));
            this.mouseModeBtn.UseVisualStyleBackColor = false;
            // 
            // viewModeDDBtn
            // 
            this.viewModeDDBtn.Active = false;
            this.viewModeDDBtn.ActiveColor = System.Drawing.Color.Empty;
            this.viewModeDDBtn.ActiveFontColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.viewModeDDBtn, "viewModeDDBtn");
            this.viewModeDDBtn.FlatAppearance.BorderSize = 0;
            this.viewModeDDBtn.ForeColor = System.Drawing.Color.Black;
            this.viewModeDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.viewModeDDBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.viewModeDDBtn.IsTextShown = true;
            this.viewModeDDBtn.Name = "viewModeDDBtn";
            this.viewModeDDBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.viewModeDDBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.viewModeDDBtn.PopUpPanel = null;
            this.viewModeDDBtn.ShowArrow = true;
            this.toolTip.SetToolTip(this.viewModeDDBtn, resources.GetString("viewModeDDBtn.ToolTip"));
            // 
            // separator3
            // 
            resources.ApplyResources(this.separator3, "separator3");
            this.separator3.Name = "separator3";
            this.separator3.TabStop = false;
            // 
            // cancelBtn
            // 
            this.cancelBtn.Active = false;
            this.cancelBtn.ActiveColor = System.Drawing.Color.Empty;
            this.cancelBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.FlatAppearance.BorderSize = 0;
            this.cancelBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.cancelBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.cancelBtn.IsTextShown = true;
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.cancelBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.cancelBtn, resources.GetString("cancelBtn.ToolTip"));
            this.cancelBtn.UseVisualStyleBackColor = false;
            // 
            // refreshBtn
            // 
            this.refreshBtn.Active = false;
            this.refreshBtn.ActiveColor = System.Drawing.Color.Empty;
            this.refreshBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.refreshBtn, "refreshBtn");
            this.refreshBtn.FlatAppearance.BorderSize = 0;
            this.refreshBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.refreshBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.refreshBtn.IsTextShown = true;
            this.refreshBtn.Name = "refreshBtn";
            this.refreshBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.refreshBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.refreshBtn, resources.GetString("refreshBtn.ToolTip"));
            this.refreshBtn.UseVisualStyleBackColor = false;
            // 
            // backToParentBtn
            // 
            this.backToParentBtn.Active = false;
            this.backToParentBtn.ActiveColor = System.Drawing.Color.Empty;
            this.backToParentBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.backToParentBtn, "backToParentBtn");
            this.backToParentBtn.FlatAppearance.BorderSize = 0;
            this.backToParentBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.backToParentBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.backToParentBtn.IsTextShown = false;
            this.backToParentBtn.Name = "backToParentBtn";
            this.backToParentBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.backToParentBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.backToParentBtn, resources.GetString("backToParentBtn.ToolTip"));
            this.backToParentBtn.UseVisualStyleBackColor = false;
            // 
            // historyForwardBtn
            // 
            this.historyForwardBtn.Active = false;
            this.historyForwardBtn.ActiveColor = System.Drawing.Color.Empty;
            this.historyForwardBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.historyForwardBtn, "historyForwardBtn");
            this.historyForwardBtn.FlatAppearance.BorderSize = 0;
            this.historyForwardBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.historyForwardBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.historyForwardBtn.IsTextShown = false;
            this.historyForwardBtn.Name = "historyForwardBtn";
            this.historyForwardBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.historyForwardBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.historyForwardBtn, resources.GetString("historyForwardBtn.ToolTip"));
            this.historyForwardBtn.UseVisualStyleBackColor = false;
            // 
            // historyBackBtn
            // 
            this.historyBackBtn.Active = false;
            this.historyBackBtn.ActiveColor = System.Drawing.Color.Empty;
            this.historyBackBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.historyBackBtn, "historyBackBtn");
            this.historyBackBtn.FlatAppearance.BorderSize = 0;
            this.historyBackBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.historyBackBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.historyBackBtn.IsTextShown = false;
            this.historyBackBtn.Name = "historyBackBtn";
            this.historyBackBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.historyBackBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.historyBackBtn, resources.GetString("historyBackBtn.ToolTip"));
            this.historyBackBtn.UseVisualStyleBackColor = false;
            // 
            // lastBtn
            // 
            this.lastBtn.Active = false;
            this.lastBtn.ActiveColor = System.Drawing.Color.Empty;
            this.lastBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.lastBtn, "lastBtn");
            this.lastBtn.FlatAppearance.BorderSize = 0;
            this.lastBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.lastBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.lastBtn.IsTextShown = false;
            this.lastBtn.Name = "lastBtn";
            this.lastBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.lastBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.lastBtn, resources.GetString("lastBtn.ToolTip"));
            this.lastBtn.UseVisualStyleBackColor = false;
            // 
            // nextBtn
            // 
            this.nextBtn.Active = false;
            this.nextBtn.ActiveColor = System.Drawing.Color.Empty;
            this.nextBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.nextBtn, "nextBtn");
            this.nextBtn.FlatAppearance.BorderSize = 0;
            this.nextBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.nextBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.nextBtn.IsTextShown = false;
            this.nextBtn.Name = "nextBtn";
            this.nextBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.nextBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.nextBtn, resources.GetString("nextBtn.ToolTip"));
            this.nextBtn.UseVisualStyleBackColor = false;
            // 
            // prevBtn
            // 
            this.prevBtn.Active = false;
            this.prevBtn.ActiveColor = System.Drawing.Color.Empty;
            this.prevBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.prevBtn, "prevBtn");
            this.prevBtn.FlatAppearance.BorderSize = 0;
            this.prevBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.prevBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.prevBtn.IsTextShown = false;
            this.prevBtn.Name = "prevBtn";
            this.prevBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.prevBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.prevBtn, resources.GetString("prevBtn.ToolTip"));
            this.prevBtn.UseVisualStyleBackColor = false;
            // 
            // firstBtn
            // 
            this.firstBtn.Active = false;
            this.firstBtn.ActiveColor = System.Drawing.Color.Empty;
            this.firstBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.firstBtn, "firstBtn");
            this.firstBtn.FlatAppearance.BorderSize = 0;
            this.firstBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.firstBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.firstBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.firstBtn.IsTextShown = false;
            this.firstBtn.Name = "firstBtn";
            this.firstBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.firstBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.firstBtn, resources.GetString("firstBtn.ToolTip"));
            this.firstBtn.UseVisualStyleBackColor = false;
            // 
            // separator4
            // 
            resources.ApplyResources(this.separator4, "separator4");
            this.separator4.Name = "separator4";
            this.separator4.TabStop = false;
            // 
            // printBtn
            // 
            this.printBtn.Active = false;
            this.printBtn.ActiveColor = System.Drawing.Color.Empty;
            this.printBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.printBtn, "printBtn");
            this.printBtn.FlatAppearance.BorderSize = 0;
            this.printBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.printBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.printBtn.IsTextShown = false;
            this.printBtn.Name = "printBtn";
            this.printBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.printBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.printBtn, resources.GetString("printBtn.ToolTip"));
            this.printBtn.UseVisualStyleBackColor = false;
            // 
            // exportBtn
            // 
            this.exportBtn.Active = false;
            this.exportBtn.ActiveColor = System.Drawing.Color.Empty;
            this.exportBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.exportBtn, "exportBtn");
            this.exportBtn.FlatAppearance.BorderSize = 0;
            this.exportBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.exportBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.exportBtn.IsTextShown = false;
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.exportBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.exportBtn, resources.GetString("exportBtn.ToolTip"));
            this.exportBtn.UseVisualStyleBackColor = false;
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // separator2
            // 
            resources.ApplyResources(this.separator2, "separator2");
            this.separator2.Name = "separator2";
            this.separator2.TabStop = false;
            // 
            // copyBtn
            // 
            this.copyBtn.Active = false;
            this.copyBtn.ActiveColor = System.Drawing.Color.Empty;
            this.copyBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.copyBtn, "copyBtn");
            this.copyBtn.FlatAppearance.BorderSize = 0;
            this.copyBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.copyBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.copyBtn.IsTextShown = false;
            this.copyBtn.Name = "copyBtn";
            this.copyBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.copyBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.copyBtn, resources.GetString("copyBtn.ToolTip"));
            this.copyBtn.UseVisualStyleBackColor = false;
            // 
            // findBtn
            // 
            this.findBtn.Active = false;
            this.findBtn.ActiveColor = System.Drawing.Color.Empty;
            this.findBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.findBtn, "findBtn");
            this.findBtn.FlatAppearance.BorderSize = 0;
            this.findBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.findBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.findBtn.IsTextShown = false;
            this.findBtn.Name = "findBtn";
            this.findBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.findBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.findBtn, resources.GetString("findBtn.ToolTip"));
            this.findBtn.UseVisualStyleBackColor = false;
            // 
            // sidePanelBtn
            // 
            this.sidePanelBtn.Active = false;
            this.sidePanelBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.sidePanelBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.sidePanelBtn, "sidePanelBtn");
            this.sidePanelBtn.FlatAppearance.BorderSize = 0;
            this.sidePanelBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.sidePanelBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.sidePanelBtn.IsTextShown = false;
            this.sidePanelBtn.Name = "sidePanelBtn";
            this.sidePanelBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.sidePanelBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip.SetToolTip(this.sidePanelBtn, resources.GetString("sidePanelBtn.ToolTip"));
            this.sidePanelBtn.UseVisualStyleBackColor = false;
            this.sidePanelBtn.Click += new System.EventHandler(this.sidePanelBtn_Click);
            // 
            // groupPanel3
            // 
            this.groupPanel3.Controls.Add(this.zoomOutBtn);
            this.groupPanel3.Controls.Add(this.zoomBtn);
            this.groupPanel3.Controls.Add(this.zoomTB);
            this.groupPanel3.Controls.Add(this.zoomInBtn);
            resources.ApplyResources(this.groupPanel3, "groupPanel3");
            this.groupPanel3.Name = "groupPanel3";
            // 
            // zoomOutBtn
            // 
            this.zoomOutBtn.Active = false;
            this.zoomOutBtn.ActiveColor = System.Drawing.Color.Empty;
            this.zoomOutBtn.ActiveFontColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.zoomOutBtn, "zoomOutBtn");
            this.zoomOutBtn.FlatAppearance.BorderSize = 0;
            this.zoomOutBtn.ForeColor = System.Drawing.Color.Black;
            this.zoomOutBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.zoomOutBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.zoomOutBtn.IsTextShown = false;
            this.zoomOutBtn.Name = "zoomOutBtn";
            this.zoomOutBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.zoomOutBtn.NonActiveFontColor = System.Drawing.Color.Black;
            this.toolTip.SetToolTip(this.zoomOutBtn, resources.GetString("zoomOutBtn.ToolTip"));
            this.zoomOutBtn.UseVisualStyleBackColor = false;
            this.zoomOutBtn.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            // 
            // zoomBtn
            // 
            this.zoomBtn.Active = false;
            this.zoomBtn.ActiveColor = System.Drawing.Color.Empty;
            this.zoomBtn.ActiveFontColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(113)))), ((int)(((byte)(200)))));
            resources.ApplyResources(this.zoomBtn, "zoomBtn");
            this.zoomBtn.FlatAppearance.BorderSize = 0;
            this.zoomBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(113)))), ((int)(((byte)(200)))));
            this.zoomBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.zoomBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.zoomBtn.IsTextShown = true;
            this.zoomBtn.Name = "zoomBtn";
            this.zoomBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.zoomBtn.NonActiveFontColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(113)))), ((int)(((byte)(200)))));
            this.toolTip.SetToolTip(this.zoomBtn, resources.GetString("zoomBtn.ToolTip"));
            this.zoomBtn.UseVisualStyleBackColor = false;
            this.zoomBtn.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            // 
            // zoomInBtn
            // 
            this.zoomInBtn.Active = false;
            this.zoomInBtn.ActiveColor = System.Drawing.Color.Empty;
            this.zoomInBtn.ActiveFontColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.zoomInBtn, "zoomInBtn");
            this.zoomInBtn.FlatAppearance.BorderSize = 0;
            this.zoomInBtn.ForeColor = System.Drawing.Color.Black;
            this.zoomInBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.zoomInBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.zoomInBtn.IsTextShown = false;
            this.zoomInBtn.Name = "zoomInBtn";
            this.zoomInBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.zoomInBtn.NonActiveFontColor = System.Drawing.Color.Black;
            this.toolTip.SetToolTip(this.zoomInBtn, resources.GetString("zoomInBtn.ToolTip"));
            this.zoomInBtn.UseVisualStyleBackColor = false;
            this.zoomInBtn.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            // 
            // Properties for zoomBtn and the zoomTB text box
            // 
            this.zoomBtn.blockClick = true;
            this.zoomTB.BackColor = System.Drawing.Color.White;
            this.zoomTB.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.zoomTB, "zoomTB");
            this.zoomTB.ForeColor = System.Drawing.Color.Black;
            this.zoomTB.Name = "zoomTB";
            this.zoomTB.Location = new System.Drawing.Point(45, 13);
            this.zoomTB.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.zoomTB.Size = new System.Drawing.Size(45, 40);
            this.zoomTB.Text = "100%";
            this.zoomTB.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.zoomTB.Visible = false;
            // 
            // FlatToolStripContainer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.Controls.Add(this.mainPanel);
            this.Name = "FlatToolStripContainer";
            this.pagesPanel.ResumeLayout(false);
            this.pagesPanel.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.groupPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.separator1)).EndInit();
            this.groupPanel2.ResumeLayout(false);
            this.scrolledPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.separator3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator2)).EndInit();
            this.groupPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Popup panels, created anew on every FlatViewer assignment and attached to their dropdown
        /// buttons.
        /// </summary>
        private PreviewZoomPopupPanel _previewZoomPanel;
        private ViewModePopUpPanel _viewModePanel;
        private MouseModePopUpPanel _mouseModePanel;

        /// <summary>
        /// Set by the owner; invoked when the export button is clicked.
        /// </summary>
        internal Action ExportAction;

        /// <summary>
        /// Null until the first BindToModel call, which creates it.
        /// </summary>
        List<IDisposable> bindings;

        // Timer for doubleclick
        private System.Windows.Forms.Timer doubleClickTimer;
        /// <summary>
        /// Set by a second zoom-button press inside the timer window and cleared on each tick.
        /// </summary>
        private bool isDoubleClick = false;
        // FlatViewer (aka host)
        private FlatViewer _flatViewer;

        private System.ComponentModel.IContainer components;

        private bool _disposed = false;

        private HoverButton backBtn;
        private HoverButton firstBtn;
        private HoverButton prevBtn;
        private System.Windows.Forms.Panel pagesPanel;
        private System.Windows.Forms.TextBox pagesTextBox;
        private HoverButton nextBtn;
        private HoverButton lastBtn;
        private System.Windows.Forms.TableLayoutPanel mainPanel;
        private System.Windows.Forms.Panel groupPanel1;
        private System.Windows.Forms.Panel groupPanel2;
        private System.Windows.Forms.Panel groupPanel3;
        private HoverButton sidePanelBtn;
        private HoverButton zoomInBtn;
        /// <summary>
        /// zoomBtn and zoomTB share one spot in groupPanel3; the zoom methods keep only one of them
        /// visible at a time.
        /// </summary>
        private DropDownButton zoomBtn;
        private System.Windows.Forms.TextBox zoomTB;
        private HoverButton zoomOutBtn;
        private HoverButton exportBtn;
        private HoverButton backToParentBtn;
        private HoverButton refreshBtn;
        private HoverButton cancelBtn;
        private HoverButton printBtn;
        private HoverButton findBtn;
        private HoverButton historyBackBtn;
        private HoverButton historyForwardBtn;
        private DropDownButton mouseModeBtn;
        private HoverButton copyBtn;
        private DropDownButton viewModeDDBtn;
        private System.Windows.Forms.PictureBox separator1;
        private System.Windows.Forms.PictureBox separator2;
        /// <summary>
        /// Scrolls scrolledPanel, which the constructor links to it.
        /// </summary>
        private HorizontalScrollbar scrollbar;
        private System.Windows.Forms.PictureBox separator3;
        private System.Windows.Forms.PictureBox separator4;

        private System.Windows.Forms.Panel scrolledPanel;
        private ToolTip toolTip;
    }
}
