/*
 * Wraps a Viewer in a flat-styled host made of a top tool strip container and a panel that fills
 * the rest. Assigning ReportViewer hides the viewer's own tool strip and gives it a context menu
 * bound to its toolbar view model. It then docks the viewer into the panel with fixed colors and
 * font and links the container back to this control. The container's export action is routed to
 * ExportButtonClicked. CloseViewer runs BackButtonAction and then hides the control.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using DrawColor = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FlatViewer : UserControl
    {
        Viewer _viewer;

        public event EventHandler ExportButtonClicked;
        public Action BackButtonAction;

        private IContainer components;
        private Panel viewerPanel;
        private FlatToolStripContainer toolStripContainer;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Viewer ReportViewer
        {
            get { return _viewer; }
            set
            {
                // A null assignment is ignored, so the previous viewer stays in place.
                if (value == null)
                    return;
                _viewer = value;
                _viewer.ToolStripVisibility = false;

                var contextMenu = new FlatMouseModeContextMenu
                {
                    Name = "contextMenuStrip"
                };
                _viewer.ContextMenuStrip = contextMenu;
                _viewer.SetFlatDesignerStyle();
                contextMenu.BindToModel(_viewer.ViewModel.Toolbar);
                viewerPanel.Controls.Add(_viewer);
                _viewer.Dock = DockStyle.Fill;
                _viewer.BackColor = DrawColor.FromArgb(224, 224, 224);
                _viewer.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                _viewer.AutoBackgroundColor = false;
                toolStripContainer.FlatViewer = this;
            }
        }

        public FlatViewer()
        {
            InitializeComponent();
            SetExportAction();
        }

        [DefaultValue(false), Browsable(false)]
        public bool AutoBackgroundColor
        {
            // Both accessors require ReportViewer to have been assigned, because they go straight
            // to _viewer.
            get { return _viewer.AutoBackgroundColor; }
            set
            {
                _viewer.AutoBackgroundColor = value;
            }
        }

        private void SetExportAction()
        {
            // This is wired once, from the constructor. Every run of the container's action raises
            // ExportButtonClicked with this control as the sender.
            toolStripContainer.ExportAction += () =>
            {
                ExportButtonClicked?.Invoke(this, EventArgs.Empty);
            };
        }

        public bool ExportEnabled()
        {
            return toolStripContainer.ExportButtonEnabled();
        }

        public void EnableViewer(bool isEnable)
        {
            // Hiding leaves the viewer untouched. Only enabling moves focus into it, which needs
            // ReportViewer set.
            Visible = isEnable;
            if (isEnable)
                _viewer.FocusPrimaryView();
        }

        public void CallExportReport()
        {
            // Runs the same delegate a toolbar export click would, so ExportButtonClicked fires
            // the same way.
            var exportButtonEvent = toolStripContainer.ExportAction;
            exportButtonEvent?.Invoke();
        }

        public void CloseViewer()
        {
            // The wait cursor stays up while BackButtonAction runs and the control is hidden, then
            // it is reset.
            Cursor = Cursors.WaitCursor;
            BackButtonAction?.Invoke();
            EnableViewer(false);
            Cursor = Cursors.Default;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel is added before the tool strip container. Docking lays out the later-added Top
        /// container first, so the Fill panel takes the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            viewerPanel = new Panel();
            toolStripContainer = new FlatToolStripContainer();
            SuspendLayout();
            // 
            // viewerPanel
            // 
            viewerPanel.BackColor = DrawColor.FromArgb(241, 241, 241);
            viewerPanel.Dock = DockStyle.Fill;
            viewerPanel.Name = "viewerPanel";
            viewerPanel.TabIndex = 1;
            // 
            // toolStripContainer
            // 
            toolStripContainer.Dock = DockStyle.Top;
            toolStripContainer.Name = "toolStripContainer";
            toolStripContainer.FlatViewer = null;
            toolStripContainer.AutoSize = true;
            toolStripContainer.TabIndex = 0;
            // 
            // FlatViewer
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(viewerPanel);
            Controls.Add(toolStripContainer);
            Name = "FlatViewer";
            Size = new System.Drawing.Size(1019, 751);
            ResumeLayout(false);
        }
    }
}
