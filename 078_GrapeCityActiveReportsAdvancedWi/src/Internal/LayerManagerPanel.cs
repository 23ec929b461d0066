/*
 * A layer manager control that puts a toolbar with add, remove, bring-to-front and send-to-back
 * buttons above a LayerListBase grid of report layers. Each button runs a designer action through
 * listBase.DesignerService and then asks the same service which actions are now enabled. The grid
 * has image columns named Visibility, Lock and DataFieldVisible, and each one mirrors a boolean
 * property column as a checked or unchecked picture. Clicking an image cell flips the boolean and
 * redraws the picture. The designer, the selection event and the theming members all forward to
 * listBase.
 */
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    [ToolboxItem(false)]
    internal sealed class LayerManagerPanel : UserControl, Viewer.Win.Theming.IObservableColorableControl, Viewer.Win.Theming.IColorableControl
    {
        /// <summary>
        /// Created in InitializeComponent, which the constructor calls first, and every forwarding
        /// member below reads it.
        /// </summary>
        LayerListBase listBase;
        private TooltipPanel _toolsPanel;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnNew;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnRemove;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnSendToBack;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnBringToFront;
        /// <summary>
        /// These four names are the grid column names of the bound layer properties, and the
        /// handlers use them to read and write cells by name.
        /// </summary>
        internal static string LayerNameProperty = "Name";
        internal static string LayerDesignerVisibleProperty = "DesignerVisible";
        internal static string LayerDesignerLockProperty = "DesignerLock";
        internal static string LayerDesignerDataFieldVisibleProperty = "DesignerFieldSelectorAvailability";

        [DllImport("User32.dll", EntryPoint = "GetDCEx")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Each read constructs a new PageReport, and InitializeComponent reads this property
        /// twice.
        /// </summary>
        private static bool IsProLicensed
        {
            get
            {
                // The license level comes from a fresh PageReport. Standard and Professional count as
                // "pro", and only they get the field-selector column.
                LicenseLevel levelInfo = new PageReport().LicenseLevel;
                return levelInfo == LicenseLevel.Professional || levelInfo == LicenseLevel.Standard;
            }
        }

        /// <summary>
        /// Paints light-gray line located under controls panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        private void separatorPaint(object sender, PaintEventArgs e)
        {
            Color lightGray = Color.FromArgb(224, 224, 224);

            // The device context comes from this control's Handle rather than _toolsPanel's.
            // Because _toolsPanel is docked at the top from (0,0), the two coordinate systems
            // coincide.
            var hdc = GetDCEx(Handle, IntPtr.Zero, (int)((uint)DeviceContextValues.Cache | (uint)DeviceContextValues.Window | (uint)DeviceContextValues.ClipSiblings));
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                using (Pen pen = new Pen(lightGray, 1))
                {
                    // For example, with _btnNew at (0,0) and 40 pixels high, Bottom is 40. A panel
                    // 150 wide then gives a line from (4,40) to (146,40).
                    g.DrawLine(pen, new Point(4, _btnNew.Bottom), new Point(_toolsPanel.Right - 4, _btnNew.Bottom));
                }
            }
            // The Graphics is disposed by the using block before the device context is released.
            ReleaseDC(Handle, hdc);
        }

        public LayerManagerPanel()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent, because _toolsPanel only exists
            // once that method has run.
            _toolsPanel.Paint += separatorPaint;
        }

        [ComVisible(false), Category("Designer"), LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
        public Designer ReportDesigner
        {
            get
            {
                return listBase.ReportDesigner;
            }

            set
            {
                listBase.ReportDesigner = value;
            }
        }

        /// <summary>
        /// Handlers attach straight to listBase, so the sender they see is listBase's event, not
        /// this panel.
        /// </summary>
        public event Action<LayerSelectionChangedEventArgs> SelectionChanged
        {
            add
            {
                listBase.SelectionChanged += value;
            }
            remove
            {
                listBase.SelectionChanged -= value;
            }
        }

        /// <summary>
        /// Builds the column descriptors, adding the fourth only when pro-licensed. It then creates
        /// listBase and adds three image columns, where the field-selector column is hidden unless
        /// pro-licensed. It styles the grid, hooks the grid events, and lays out the four 40x40
        /// buttons at x = 0, 40, 80 and 120. listBase is sized from the current Width and Height
        /// minus the 45-pixel toolbar and anchored on all sides so it follows later resizes. All
        /// buttons start disabled through EnableAllButtons(false).
        /// </summary>
        private void InitializeComponent()
        {
            ToolTip toolTip = new ToolTip();
            Dictionary<string, CustomGridViewColumnDescriptor> columns = new Dictionary<string, CustomGridViewColumnDescriptor>()
            {
                {LayerNameProperty, new CustomGridViewColumnDescriptor { HeaderText = AdvancedResources.LayerNameColumnHeader, Alignment = DataGridViewContentAlignment.MiddleLeft}},
                {"Visibility", new CustomGridViewColumnDescriptor { HeaderText = AdvancedResources.LayerVisibilityColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter }},
                {"Lock", new CustomGridViewColumnDescriptor { HeaderText = AdvancedResources.LayerLockColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter }}
            };
            if (IsProLicensed)
            {
                columns.Add("DataFieldVisible", new CustomGridViewColumnDescriptor { HeaderText = AdvancedResources.LayerDataFieldVisibleColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter });
            }

            listBase = new LayerListBase(columns);
            listBase.UpdateUIAction = this.UpdateUI;
            listBase.Dock = DockStyle.None;
            listBase.Location = new Point(3, 45);
            listBase.Name = "listBase";
            listBase.TabIndex = 0;

            DataGridViewImageColumn visibilityColumn = new DataGridViewImageColumn
            {
                Name = "Visibility",
                HeaderText = AdvancedResources.LayerVisibilityColumnHeader
            };
            listBase.DataGridView.Columns.Add(visibilityColumn);
            DataGridViewImageColumn lockColumn = new DataGridViewImageColumn
            {
                Name = "Lock",
                HeaderText = AdvancedResources.LayerLockColumnHeader
            };
            listBase.DataGridView.Columns.Add(lockColumn);
            DataGridViewImageColumn fieldSelectorColumn = new DataGridViewImageColumn
            {
                Name = "DataFieldVisible",
                HeaderText = AdvancedResources.LayerDataFieldVisibleColumnHeader,
                Visible = IsProLicensed
            };
            listBase.DataGridView.Columns.Add(fieldSelectorColumn);
            listBase.DataGridView.BackgroundColor = Color.FromArgb(241, 241, 241);
            listBase.DataGridView.BorderStyle = BorderStyle.None;
            listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            listBase.DataGridView.EnableHeadersVisualStyles = false;
            listBase.DataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(216, 216, 216);
            listBase.DataGridView.ColumnHeadersHeight = 50;
            listBase.DataGridView.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            listBase.DataGridView.ForeColor = Color.Black;
            listBase.DataGridView.GridColor = Color.FromArgb(224, 224, 224);
            listBase.DataGridView.RowsDefaultCellStyle.BackColor = Color.FromArgb(241, 241, 241);
            listBase.DataGridView.DefaultCellStyle.SelectionBackColor = Color.FromArgb(175, 175, 175);
            listBase.DataGridView.RowTemplate.Height = 28;
            listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            listBase.DataGridView.ColumnAdded += DataGridView_ColumnAdded;
            listBase.DataGridView.CellFormatting += DataGridView_CellFormatting;
            listBase.DataGridView.RowsAdded += DataGridView_RowsAdded;
            listBase.DataGridView.CellContentClick += DataGridView_CellContentClick;

            _toolsPanel = new TooltipPanel(toolTip);
            _toolsPanel.Name = "_toolsPanel";
            _toolsPanel.Location = new Point(0, 0);
            _toolsPanel.Size = new Size(150, 45);
            _toolsPanel.Dock = DockStyle.Top;
            _toolsPanel.AccessibleName = AdvancedResources.ToolbarName;
            _toolsPanel.BackColor = Color.FromArgb(241, 241, 241);

            _btnNew = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton
            {
                Image = FlatDesignerResources.AddButtonIcon,
                Anchor = (AnchorStyles.Left | AnchorStyles.Top),
                Size = new Size(40, 40),
                FlatStyle = FlatStyle.Flat,
            };
            _btnNew.FlatAppearance.BorderSize = 0;
            _btnNew.Location = new Point(0, 0);
            _btnNew.Click += AddNewLayer;
            _btnNew.AccessibleName = FlatDesignerResources.NewButtonName;
            toolTip.SetToolTip(_btnNew, FlatDesignerResources.NewButtonText);

            _btnRemove = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton
            {
                Image = FlatDesignerResources.RemoveButtonIcon,
                Anchor = (AnchorStyles.Left | AnchorStyles.Top),
                Size = new Size(40, 40),
                FlatStyle = FlatStyle.Flat,
            };
            _btnRemove.Location = new Point(40, 0);
            _btnRemove.FlatAppearance.BorderSize = 0;
            _btnRemove.Click += RemoveLayer;
            _btnRemove.AccessibleName = FlatDesignerResources.RemoveButtonName;
            toolTip.SetToolTip(_btnRemove, FlatDesignerResources.RemoveButtonText);

            _btnBringToFront = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton
            {
                Image = FlatDesignerResources.BringToFront,
                Anchor = (AnchorStyles.Left | AnchorStyles.Top),
                Size = new Size(40, 40),
                FlatStyle = FlatStyle.Flat,
            };
            _btnBringToFront.Location = new Point(80, 0);
            _btnBringToFront.FlatAppearance.BorderSize = 0;
            _btnBringToFront.Click += BringLayerToFront;
            _btnBringToFront.AccessibleName = FlatDesignerResources.BringToFrontButtonName;
            toolTip.SetToolTip(_btnBringToFront, FlatDesignerResources.cbBringToFront);

            _btnSendToBack = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton
            {
                Image = FlatDesignerResources.SendToBack,
                Anchor = (AnchorStyles.Left | AnchorStyles.Top),
                Size = new Size(40, 40),
                FlatStyle = FlatStyle.Flat,
            };
            _btnSendToBack.Location = new Point(120, 0);
            _btnSendToBack.FlatAppearance.BorderSize = 0;
            _btnSendToBack.Click += SendLayerToBack;
            _btnSendToBack.AccessibleName = FlatDesignerResources.SendToBackButtonName;
            toolTip.SetToolTip(_btnSendToBack, FlatDesignerResources.cbSendToBack);

            _toolsPanel.Controls.Add(_btnSendToBack);
            _toolsPanel.Controls.Add(_btnBringToFront);
            _toolsPanel.Controls.Add(_btnRemove);
            _toolsPanel.Controls.Add(_btnNew);
            EnableAllButtons(false);

            listBase.Size = new Size(Width, Height - _toolsPanel.Height);
            listBase.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            BackColor = Color.FromArgb(241, 241, 241);

            Controls.Add(listBase);
            Controls.Add(_toolsPanel);
        }

        /// <summary>
        /// A RowIndex of -1 is a header click and is ignored. Convert.ToBoolean turns a null
        /// property value into false, so the first click on an unset cell makes it true.
        /// </summary>
        private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility")
            {
                if (e.RowIndex >= 0)
                {
                    var visible = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerVisibleProperty].Value);
                    listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerVisibleProperty].Value = !visible;
                    SetVisibilityImage(e.RowIndex);
                }
            }
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock")
            {
                if (e.RowIndex >= 0)
                {
                    var visible = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerLockProperty].Value);
                    listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerLockProperty].Value = !visible;
                    SetLockImage(e.RowIndex);
                }
            }
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible")
            {
                if (e.RowIndex >= 0)
                {
                    var visible = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerDataFieldVisibleProperty].Value);
                    listBase.DataGridView.Rows[e.RowIndex].Cells[LayerDesignerDataFieldVisibleProperty].Value = !visible;
                    SetDataFieldVisibleImage(e.RowIndex);
                }
            }
        }

        /// <summary>
        /// This only fills image cells that are still null, so rows that missed RowsAdded get their
        /// picture when first painted. Cells that already hold an image are left alone.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" && listBase.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
            {
                SetVisibilityImage(e.RowIndex);
            }
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" && listBase.DataGridView.Rows[e.RowIndex].Cells["Lock"].Value == null)
            {
                SetLockImage(e.RowIndex);
            }
            if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" && listBase.DataGridView.Rows[e.RowIndex].Cells["DataFieldVisible"].Value == null)
            {
                SetDataFieldVisibleImage(e.RowIndex);
            }
        }

        /// <summary>
        /// This covers rows RowIndex through RowIndex + RowCount - 1. For example, RowIndex 2 with
        /// RowCount 3 updates rows 2, 3 and 4. Each image is set only if its source property column
        /// exists, because Cells[name] needs that column.
        /// </summary>
        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            var rowAdded = e.RowIndex;
            while (rowAdded < e.RowIndex + e.RowCount)
            {
                if (listBase.DataGridView.Columns[LayerDesignerVisibleProperty] != null)
                {
                    SetVisibilityImage(rowAdded);
                }
                if (listBase.DataGridView.Columns[LayerDesignerLockProperty] != null)
                {
                    SetLockImage(rowAdded);
                }
                if (listBase.DataGridView.Columns[LayerDesignerDataFieldVisibleProperty] != null)
                {
                    SetDataFieldVisibleImage(rowAdded);
                }
                rowAdded++;
            }
        }

        /// <summary>
        /// The image cell is derived from the property cell, and a null or false property shows the
        /// unchecked box.
        /// </summary>
        private void SetVisibilityImage(int rowIndex)
        {
            listBase.DataGridView.Rows[rowIndex].Cells["Visibility"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerDesignerVisibleProperty].Value) ?
                FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
        }

        private void SetLockImage(int rowIndex)
        {
            listBase.DataGridView.Rows[rowIndex].Cells["Lock"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerDesignerLockProperty].Value) ?
                FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
        }

        private void SetDataFieldVisibleImage(int rowIndex)
        {
            listBase.DataGridView.Rows[rowIndex].Cells["DataFieldVisible"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerDesignerDataFieldVisibleProperty].Value) ?
                FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
        }

        /// <summary>
        /// The name column is moved to display position 0 whenever it is added, whatever order the
        /// columns arrive in.
        /// </summary>
        private void DataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            if (e.Column.Name == LayerNameProperty) { e.Column.DisplayIndex = 0; }
        }

        /// <summary>
        /// LayerListBase calls this through UpdateUIAction. The first call enables or disables all
        /// buttons from whether a report is loaded, and UpdateButtonState then sets each button
        /// individually.
        /// </summary>
        private void UpdateUI()
        {
            EnableAllButtons(listBase.Report != null);
            UpdateButtonState();
        }

        private void SendLayerToBack(object sender, EventArgs e)
        {
            // With no designer service the action is skipped, but the button states are still
            // refreshed.
            listBase.DesignerService?.ExecuteAction(DesignerAction.FormatSendToBack); UpdateButtonState();
        }

        private void BringLayerToFront(object sender, EventArgs e)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.FormatBringToFront); UpdateButtonState();
        }

        private void RemoveLayer(object sender, EventArgs e)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer); UpdateButtonState();
        }

        private void AddNewLayer(object sender, EventArgs e)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.AddLayer); UpdateButtonState();
        }

        /// <summary>
        /// The blanket value is written to all four buttons and then immediately replaced per
        /// button by UpdateButtonState. Their final state therefore follows the designer service,
        /// not only enable.
        /// </summary>
        private void EnableAllButtons(bool enable)
        {
            GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton newButton = _btnNew;
            GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton removeButton = _btnRemove;
            bool newAndRemoveButtonsEnable;
            _btnBringToFront.Enabled = _btnSendToBack.Enabled = newAndRemoveButtonsEnable = enable;
            removeButton.Enabled = newAndRemoveButtonsEnable;
            newButton.Enabled = newAndRemoveButtonsEnable;
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            _btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
            _btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
            _btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.FormatBringToFront);
            _btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.FormatSendToBack);
        }

        /// <summary>
        /// A null service yields false, and &amp;&amp; then short-circuits, so listBase.Report is
        /// only read when the service reports the action as enabled. A content report disables
        /// every button.
        /// </summary>
        private bool QueryActionEnabled(DesignerAction action) => (listBase.DesignerService?.QueryActionEnabled(action)).GetValueOrDefault() && !listBase.Report.IsContentReport;

        /// <summary>
        /// The theming members hand colour callbacks, child controls and colourable elements
        /// straight through to listBase's own theming implementation.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get => ((Viewer.Win.Theming.IObservableColorableControl)listBase).ColorsChanged; set => ((Viewer.Win.Theming.IObservableColorableControl)listBase).ColorsChanged = value; }


        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<Viewer.Win.Theming.IColorableControl> ReApplyColors { get => ((Viewer.Win.Theming.IColorableControl)listBase).ReApplyColors; set => ((Viewer.Win.Theming.IColorableControl)listBase).ReApplyColors = value; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<Viewer.Win.Theming.IColorableControl> GetChildControls() => ((Viewer.Win.Theming.IColorableControl)listBase).GetChildControls();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<Viewer.Win.Theming.ColorableElement> GetElements() => ((Viewer.Win.Theming.IColorableControl)listBase).GetElements();
    }
}
