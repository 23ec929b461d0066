/*
 * Hosts a layer list: a LayerPanel grid with checkbox-image columns for visibility and lock, plus
 * data-field visibility under a professional or trial licence, and a toolbar to add, remove, bring
 * forward and send back layers. Each image column mirrors a boolean cell of the panel. Clicking it
 * flips that boolean and redraws the image, while the row-add and formatting handlers fill in
 * images that are missing. Toolbar buttons run designer actions through the panel's designer
 * service and then re-query which actions are enabled. LayerPanel calls UpdateUI back to refresh
 * the toolbar, and the colour-theming members forward to the inner panel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.InteropServices;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Advanced.Win.Resources;

namespace GrapeCity.ActiveReports.Design
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FlatLayerList : System.Windows.Forms.UserControl, IObservableColorableControl
	{
		internal GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer => listBase.SelectedLayer;
		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;
		/// <summary>
		/// Inner grid panel that supplies the report, the designer service and the boolean layer
		/// cells read by the image handlers.
		/// </summary>
		private LayerPanel listBase;
		private TooltipPanel _toolsPanel;
		private HoverButton _btnNew;
		private HoverButton _btnRemove;
		private HoverButton _btnSendToBack;
		private HoverButton _btnBringToFront;

        /// <summary>
        /// Used by separatorPaint to draw on this control's window device context. Each context it
        /// returns is released with ReleaseDC.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Evaluated on every access. It decides whether the DataFieldVisible column is registered
        /// and shown.
        /// </summary>
        private static bool IsProLicensed => GrapeCity.ActiveReports.Design.Win.Internal.DesignExtensions.IsProfessionalOrTrial(GrapeCity.ActiveReports.Design.Win.Internal.LicenseInfo.LicenseLevel);

        /// <summary>
        /// Draws a 1-pixel light grey separator under the toolbar buttons, inset 4 pixels on each
        /// side. Example: with buttons 40 high at y 0 and a 150-wide panel, the line runs from (4,
        /// 40) to (146, 40) in this control's coordinates.
        /// </summary>
        private void separatorPaint(object sender, PaintEventArgs e)
        {
            Color borderColor = Color.FromArgb(224, 224, 224);
            var hdc = GetDCEx(Handle, IntPtr.Zero, (int)(DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.LockWindowUpdate));
            using (var g = Graphics.FromHdc(hdc))
            using (Pen border = new Pen(borderColor, 1f))
            {
                g.DrawLine(border, new Point(4, _btnNew.Bottom), new Point(_toolsPanel.Right - 4, _btnNew.Bottom));
            }
            // Released after the using block has disposed the Graphics that wraps the context.
            ReleaseDC(Handle, hdc);
        }


        public FlatLayerList()
		{
			InitializeComponent();
            // Subscribed after InitializeComponent, because that is where _toolsPanel is created.
            _toolsPanel.Paint += separatorPaint;
        }

        [ComVisible(false), Category("Designer"), LocalizedDescriptionAttribute2("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get => listBase.ReportDesigner;
            set => listBase.ReportDesigner = value;
        }

		public event Action<LayerSelectionChangedEventArgs> SelectionChanged
		{
			add => listBase.SelectionChanged += value;
            remove => listBase.SelectionChanged -= value;
		}


		internal void UpdateSizeOfDataGrid()
		{
			listBase.UpdateSizeOfDataGrid();
		}
		/// <summary>
		/// Builds the column map and the grid styling, then the toolbar. The 45-pixel toolbar is
		/// docked at the top, with four 40-pixel buttons at x 0, 40, 80 and 120. The grid starts at
		/// y 45 and is anchored on all sides, so it follows resizes. The buttons start disabled
		/// until UpdateUI runs.
		/// </summary>
		private void InitializeComponent()
		{
			var tooltip = new ToolTip();

			var columns = new Dictionary<string, ColumnSettings>
			{
				{ LayerPanel.LayerNameProperty, new ColumnSettings { HeaderText = CommonResources.LayerNameColumnHeader, Alignment = DataGridViewContentAlignment.MiddleLeft} },
				{ "Visibility", new ColumnSettings { HeaderText = CommonResources.LayerVisibilityColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter} },
				{ "Lock", new ColumnSettings { HeaderText = CommonResources.LayerLockColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter} },
			};
            if (IsProLicensed)
            {
                columns.Add("DataFieldVisible", new ColumnSettings { HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter });
            }
			listBase = new LayerPanel(columns);
            listBase.UpdateUIAction = UpdateUI;
            listBase.Dock = System.Windows.Forms.DockStyle.None;
			listBase.Location = new System.Drawing.Point(3, 45);
			listBase.Name = "listBase";
            listBase.TabIndex = 0;

            var imageColumn = new DataGridViewImageColumn();
			imageColumn.Name = "Visibility";
			imageColumn.HeaderText = CommonResources.LayerVisibilityColumnHeader;
			listBase.DataGridView.Columns.Add(imageColumn);
			var lockColumn = new DataGridViewImageColumn();
			lockColumn.Name = "Lock";
			lockColumn.HeaderText = CommonResources.LayerLockColumnHeader;
			listBase.DataGridView.Columns.Add(lockColumn);
            var dataFieldVisibleColumn = new DataGridViewImageColumn();
            dataFieldVisibleColumn.Name = "DataFieldVisible";
            dataFieldVisibleColumn.HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader;
            dataFieldVisibleColumn.Visible = IsProLicensed;
            listBase.DataGridView.Columns.Add(dataFieldVisibleColumn);

            listBase.DataGridView.BackgroundColor = Color.FromArgb(241, 241, 241);
			listBase.DataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			listBase.DataGridView.EnableHeadersVisualStyles = false;
			listBase.DataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(216, 216, 216);
			listBase.DataGridView.ColumnHeadersHeight = 50;
			listBase.DataGridView.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			listBase.DataGridView.ForeColor = Color.Black;
			listBase.DataGridView.GridColor = Color.FromArgb(224,224,224);
			listBase.DataGridView.RowsDefaultCellStyle.BackColor = Color.FromArgb(241, 241, 241);
			listBase.DataGridView.DefaultCellStyle.SelectionBackColor = Color.FromArgb(175, 175, 175);
			listBase.DataGridView.RowTemplate.Height = 28;
			listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

			listBase.DataGridView.ColumnAdded += DataGridView_ColumnAdded;
			listBase.DataGridView.CellFormatting += DataGridView_CellFormatting;
			listBase.DataGridView.RowsAdded += DataGridView_RowsAdded;
			listBase.DataGridView.CellContentClick += DataGridView_CellContentClick;

			_toolsPanel = new TooltipPanel(tooltip)
			{
				Name = "_toolsPanel",
				Location = new System.Drawing.Point(0, 0),
				Size = new Size(150, 45),
				Dock = System.Windows.Forms.DockStyle.Top,
				AccessibleName = CommonSmartPanel.ToolbarName,
				BackColor = Color.FromArgb(241, 241, 241)
			};
            

            _btnNew = new HoverButton()
            {
                Image = FlatDesignerResources.AddButtonIcon, 
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Size = new Size(40, 40),
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            };
            _btnNew.FlatAppearance.BorderSize = 0;
            _btnNew.Location = new System.Drawing.Point(0, 0);
            _btnNew.Click += AddNewLayer;
            _btnNew.AccessibleName = CommonSmartPanel.NewButtonName;
            tooltip.SetToolTip(_btnNew, CommonSmartPanel.NewButtonText);

            _btnRemove = new HoverButton()
            {
                Image = FlatDesignerResources.RemoveButtonIcon,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Size = new Size(40, 40),
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            };
            _btnRemove.Location = new System.Drawing.Point(40, 0);
            _btnRemove.FlatAppearance.BorderSize = 0;
            _btnRemove.Click += RemoveLayer;
            _btnRemove.AccessibleName = CommonSmartPanel.RemoveButtonName;
            tooltip.SetToolTip(_btnRemove, CommonSmartPanel.RemoveButtonText);

            _btnBringToFront = new HoverButton()
            {
                Image = FlatDesignerResources.BringToFront,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Size = new Size(40, 40),
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            };
            _btnBringToFront.Location = new System.Drawing.Point(80, 0);
            _btnBringToFront.FlatAppearance.BorderSize = 0;
            _btnBringToFront.Click += BringLayerToFront;
            _btnBringToFront.AccessibleName = CommonSmartPanel.BringToFrontButtonName;
            tooltip.SetToolTip(_btnBringToFront, CommonResources.cbBringToFront);

            _btnSendToBack = new HoverButton()
            {
                Image = FlatDesignerResources.SendToBack,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Size = new Size(40, 40),
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            };
            _btnSendToBack.Location = new System.Drawing.Point(120, 0);
            _btnSendToBack.FlatAppearance.BorderSize = 0;
            _btnSendToBack.Click += SendLayerToBack;
            _btnSendToBack.AccessibleName = CommonSmartPanel.SendToBackButtonName;
            tooltip.SetToolTip(_btnSendToBack, CommonResources.cbSendToBack);

            _toolsPanel.Controls.Add(_btnSendToBack);
            _toolsPanel.Controls.Add(_btnBringToFront);
            _toolsPanel.Controls.Add(_btnRemove);
            _toolsPanel.Controls.Add(_btnNew);

            EnableAllButtons(false);
			listBase.Size = new System.Drawing.Size(Width, Height - _toolsPanel.Height);
            listBase.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            BackColor = Color.FromArgb(241, 241, 241);
            this.Controls.Add(listBase);
            this.Controls.Add(_toolsPanel);
		}

		/// <summary>
		/// RowIndex &gt;= 0 skips header clicks. Example: a Lock cell whose boolean is false
		/// becomes true and shows the CheckBox image. Convert.ToBoolean reads an unset (null)
		/// boolean as false, so the first click on it sets true.
		/// </summary>
		private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{

			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" &&
				e.RowIndex >= 0)
			{
				bool currentValue = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerVisibleProperty].Value = !currentValue;
				SetVisibilityImage(e.RowIndex);
			}

			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" &&
				e.RowIndex >= 0)
			{
				bool currentValue = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerLockProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerLockProperty].Value = !currentValue;
				SetLockImage(e.RowIndex);
			}

			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" &&
				e.RowIndex >= 0)
			{
				bool currentValue = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value = !currentValue;
				SetDataFieldVisibleImage(e.RowIndex);
			}
		}

		/// <summary>
		/// An image is assigned only when the cell is still empty, so cells that already show an
		/// image are not reassigned on every paint.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" &&
				listBase.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
			{
				SetVisibilityImage(e.RowIndex);
			}

			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" &&
				listBase.DataGridView.Rows[e.RowIndex].Cells["Lock"].Value == null)
			{
				SetLockImage(e.RowIndex);
			}

			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" &&
				listBase.DataGridView.Rows[e.RowIndex].Cells["DataFieldVisible"].Value == null)
			{
				SetDataFieldVisibleImage(e.RowIndex);
			}
        }

		private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			// Covers rows RowIndex through RowIndex + RowCount - 1. Example: RowIndex 2 and
			// RowCount 3 give rows 2, 3 and 4. Each image is set only if its source boolean column
			// exists.
			for (int counter = e.RowIndex; counter < e.RowIndex + e.RowCount; counter ++ )
			{
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerVisibleProperty] != null)
					SetVisibilityImage(counter);
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerLockProperty] != null)
					SetLockImage(counter);
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerDataFieldVisibleProperty] != null)
					SetDataFieldVisibleImage(counter);
			}
		}

		/// <summary>
		/// Shows CheckBox when the boolean converts to true, and UncheckedCheckBox otherwise,
		/// including when it is null.
		/// </summary>
		private void SetVisibilityImage(int row)
		{
			listBase.DataGridView.Rows[row].Cells["Visibility"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[row].Cells[LayerPanel.LayerDesignerVisibleProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetLockImage(int row)
		{
			listBase.DataGridView.Rows[row].Cells["Lock"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[row].Cells[LayerPanel.LayerDesignerLockProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetDataFieldVisibleImage(int row)
		{
			listBase.DataGridView.Rows[row].Cells["DataFieldVisible"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[row].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		/// <summary>
		/// Keeps the layer name column first on screen whatever order the columns were added in.
		/// </summary>
		private void DataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			if (e.Column.Name == LayerPanel.LayerNameProperty)
			{
				e.Column.DisplayIndex = 0;
			}
		}

		/// <summary>
		/// Called by LayerPanel through UpdateUIAction.
		/// </summary>
		private void UpdateUI()
		{
			EnableAllButtons(listBase.Report != null);
			UpdateButtonState();
        }

		/// <summary>
		/// Button states are re-queried after the action, because the layer order or count may have
		/// changed.
		/// </summary>
		private void SendLayerToBack(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.LayerSendToBack);
			UpdateButtonState();
        }

		private void BringLayerToFront(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.LayerBringToFront);
			UpdateButtonState();
        }

		private void RemoveLayer(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.DeleteLayer);
			UpdateButtonState();
        }

		private void AddNewLayer(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.AddLayer);
			UpdateButtonState();
        }

        /// <summary>
        /// The flag set here is overwritten straight away by UpdateButtonState, so each button ends
        /// up matching its own action query.
        /// </summary>
        private void EnableAllButtons(bool isEnabled)
		{
			_btnNew.Enabled = _btnRemove.Enabled =
			_btnBringToFront.Enabled = _btnSendToBack.Enabled = isEnabled;
			UpdateButtonState();
        }

		private void UpdateButtonState()
		{
			_btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
			_btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
			_btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
			_btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
		}

		private bool QueryActionEnabled(DesignerAction action)
		{
			// Returns false when there is no designer service, and in that case the Report is not
			// read. It also returns false for content reports, which disables every toolbar button
			// for them.
			return (listBase.DesignerService?.QueryActionEnabled(action) ?? false)
				&& !listBase.Report.IsContentReport;
		}

		#region IObservableColorableControl implementation

		/// <summary>
		/// The colour-theming members below delegate to listBase, so theming applies to the inner
		/// panel.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Action ColorsChanged
		{
			get => ((IObservableColorableControl)listBase).ColorsChanged;
			set => ((IObservableColorableControl)listBase).ColorsChanged = value;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)listBase).ReApplyColors;
			set => ((IColorableControl)listBase).ReApplyColors = value;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => 
			((IColorableControl)listBase).GetChildControls();

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements() => 
			((IColorableControl)listBase).GetElements();


        #endregion
    }
}
