/*
 * Lists recently opened report files and opens one through the owning FilePanel. The list is
 * rebuilt from RecentFilesManager on load and whenever RecentFilesChanged fires. Each entry is
 * inserted at the front of both the list view and _recentFiles, so a row's index also finds its
 * FileInfo. Double-click or Enter opens the selected file, Escape calls EnablePanel(false) on
 * FilePane, and resizing reshares width between the name and path columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class RecentFilesControl : UserControl, IColorScheme
    {
        private IContainer components;
        private Label recentFilesTitle;
        private FlatListView recentFilesListView;
        private ColumnHeader ReportIcon;
        private ColumnHeader ReportName;
        private ColumnHeader ReportChangedDate;
        private ColumnHeader ReportPath;
        private Panel panel1;
        private ImageList imageList;
        private ToolTip toolTip;

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public FilePanel FilePane
        {
            get;
            set;
        }
        /// <summary>
        /// Kept parallel to the list view's items; OpenSelectedReport indexes it with the selected
        /// row's index.
        /// </summary>
        private List<FileInfo> _recentFiles = new List<FileInfo>();

        public RecentFilesControl()
        {
            InitializeComponent();
            RecentFilesManager.RecentFilesChanged += FillRecentFilesListView;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FillRecentFilesListView();
        }

        private void FillRecentFilesListView()
        {
            recentFilesListView.Items.Clear();
            _recentFiles.Clear();
            // Inserting at index 0 reverses the order, so entries A, B, C appear as C, B, A.
            var items = RecentFilesManager.GetRecentFilesNames();

            if (items != null)
            {
                foreach (var item in items)
                {
                    var fileInfo = new FileInfo(item.filePath);
                    // The reportType cast picks the image: 0, 1 and 2 are the section, page and
                    // RDL images keyed in InitializeComponent. The sub-items follow the column
                    // order name, path, date.
                    var lwItem = recentFilesListView.Items.Insert(0, null, (int)item.reportType);
                    lwItem.SubItems.Add(Path.GetFileNameWithoutExtension(fileInfo.Name));
                    lwItem.SubItems.Add(fileInfo.Directory.FullName);
                    // If reading LastWriteTime fails, or the file is missing, the date cell is
                    // left empty and filling goes on.
                    try
                    {
                        lwItem.SubItems.Add(fileInfo.Exists ? fileInfo.LastWriteTime.ToString() : string.Empty);
                    }
                    catch
                    {
                        lwItem.SubItems.Add(string.Empty);
                    }

                    lwItem.ToolTipText = item.filePath;
                    _recentFiles.Insert(0, fileInfo);
                }
            }
        }

        /// <summary>
        /// Selects the top row, which is the last entry the manager returned, and focuses the list;
        /// does nothing when the list is empty.
        /// </summary>
        internal void SelectFirst()
        {
            if (this.recentFilesListView.Items.Count > 0)
            {
                this.recentFilesListView.Items[0].Selected = true;
                this.recentFilesListView.Select();
            }
        }

        private void recentFilesListView_DoubleClick(object sender, EventArgs e)
        {
            OpenSelectedReport();
        }

        private void recentFilesListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                OpenSelectedReport();
            }
            if (e.KeyCode == Keys.Escape)
            {
                CloseFilePanel();
            }
        }

        private void OpenSelectedReport()
        {
            if (recentFilesListView.SelectedItems.Count > 0)
            {
                if (FilePane != null)
                {
                    FileInfo recentReport = _recentFiles[recentFilesListView.Items.IndexOf(recentFilesListView.SelectedItems[0])];
                    // The FileInfo was built when the list was filled, so Refresh re-reads whether
                    // the file exists now.
                    recentReport.Refresh();
                    if (!recentReport.Exists)
                    {
                        // When the main form has no DesignerTitle, the warning's title is the
                        // designer title format filled with this assembly's major and minor
                        // version.
                        Version version = typeof(RecentFilesControl).Assembly.GetName().Version;
                        MessageBox.Show(this, AdvancedResources.FileNotFound + "\r\n" + recentReport.FullName, FilePane.MainForm.DesignerTitle != null ? FilePane.MainForm.DesignerTitle : string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // If ConfirmSaveChanges returns false, the report is not loaded.
                    FilePane.EnablePanel(false);
                    if (!FilePane.ConfirmSaveChanges(this))
                    {
                        return;
                    }
                    FilePane.TryLoadReport(recentReport.FullName, false);
                }
            }
        }

        private void RecentFilesControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                CloseFilePanel();
            }
        }

        private void CloseFilePanel()
        {
            FilePane.EnablePanel(false);
        }

        /// <summary>
        /// Recolors only the title label.
        /// </summary>
        public void SetColor(Color color)
        {
            recentFilesTitle.ForeColor = color;
        }

        /// <summary>
        /// Subtracts the icon and date columns and 20 px for a scrollbar, then splits the rest
        /// between name and path. Below 800 each gets half, and the odd pixel goes to path (501
        /// gives 250 and 251). From 800 up, name is capped at 400 and path takes the rest (1000
        /// gives 400 and 600).
        /// </summary>
        private void recentFilesListView_SizeChanged(object sender, EventArgs e)
        {
            var maxWidth = 400;
            var scrollBarWidth = 20;
            var totalWidth = recentFilesListView.Width - recentFilesListView.Columns[0].Width - recentFilesListView.Columns[3].Width - scrollBarWidth;
            if (totalWidth < maxWidth * 2)
            {
                recentFilesListView.Columns[1].Width = totalWidth / 2;
                recentFilesListView.Columns[2].Width = totalWidth - recentFilesListView.Columns[1].Width;
            }
            else
            {
                recentFilesListView.Columns[1].Width = maxWidth;
                recentFilesListView.Columns[2].Width = totalWidth - maxWidth;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order set here (icon, name, path, date) is what the SizeChanged handler's
        /// indexes and the fill method's sub-item order rely on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(RecentFilesControl));
            recentFilesTitle = new Label();
            recentFilesListView = new FlatListView();
            ReportIcon = new ColumnHeader();
            ReportName = new ColumnHeader();
            ReportPath = new ColumnHeader();
            ReportChangedDate = new ColumnHeader();
            imageList = new ImageList(components);
            panel1 = new Panel();
            toolTip = new ToolTip(components);
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // recentFilesTitle
            // 
            resources.ApplyResources(recentFilesTitle, "recentFilesTitle");
            recentFilesTitle.ForeColor = Color.FromArgb(51, 102, 153);
            recentFilesTitle.Name = "recentFilesTitle";
            // 
            // recentFilesListView
            // 
            resources.ApplyResources(recentFilesListView, "recentFilesListView");
            recentFilesListView.BackColor = Color.FromArgb(241, 241, 241);
            recentFilesListView.BorderStyle = BorderStyle.None;
            recentFilesListView.Columns.AddRange(new ColumnHeader[] { ReportIcon, ReportName, ReportPath, ReportChangedDate });
            recentFilesListView.ForeColor = Color.FromArgb(60, 60, 60);
            recentFilesListView.FullRowSelect = true;
            recentFilesListView.HeaderStyle = ColumnHeaderStyle.None;
            recentFilesListView.LargeImageList = imageList;
            recentFilesListView.MultiSelect = false;
            recentFilesListView.Name = "recentFilesListView";
            recentFilesListView.ShowItemToolTips = true;
            recentFilesListView.SmallImageList = imageList;
            recentFilesListView.StateImageList = imageList;
            recentFilesListView.TileSize = new Size(200, 34);
            recentFilesListView.UseCompatibleStateImageBehavior = false;
            recentFilesListView.View = System.Windows.Forms.View.Details;
            recentFilesListView.SizeChanged += recentFilesListView_SizeChanged;
            recentFilesListView.DoubleClick += recentFilesListView_DoubleClick;
            recentFilesListView.KeyDown += recentFilesListView_KeyDown;
            // 
            // ReportIcon
            // 
            resources.ApplyResources(ReportIcon, "ReportIcon");
            // 
            // ReportName
            // 
            resources.ApplyResources(ReportName, "ReportName");
            // 
            // ReportPath
            // 
            resources.ApplyResources(ReportPath, "ReportPath");
            // 
            // ReportChangedDate
            // 
            resources.ApplyResources(ReportChangedDate, "ReportChangedDate");
            // 
            // imageList
            // 
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "SectionReport.png");
            imageList.Images.SetKeyName(1, "PageReport.png");
            imageList.Images.SetKeyName(2, "RdlReport.png");
            // 
            // panel1
            // 
            panel1.Controls.Add(recentFilesTitle);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // RecentFilesControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(recentFilesListView);
            Controls.Add(panel1);
            Name = "RecentFilesControl";
            KeyDown += RecentFilesControl_KeyDown;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
