/*
 * A layer panel for the report designer: a toolbar with four buttons (add, remove, bring to front,
 * send to back) above a layer grid, listBase. The grid holds each layer's boolean flags. This
 * control shows three of them as checkbox images in columns named "Visibility", "Lock" and
 * "DataFieldVisible", and clicking an image flips the flag behind it. Each button passes its
 * action to listBase.DesignerService and then asks the service again which actions are allowed.
 * The ReportDesigner property, the SelectionChanged event and the coloring members all pass
 * straight through to listBase, which calls back into UpdateUI through UpdateUIAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design
{
	using LayerCollectionGrid = GrapeCity.ActiveReports.Design.LayerListBase;
	using LayerDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner;

	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class FlatLayerList : UserControl, IObservableColorableControl
	{
		/// <summary>
		/// Holds the layer data, designer, selection and designer service. Almost every member of
		/// this control reads from it or forwards to it.
		/// </summary>
		private LayerCollectionGrid listBase;
		private TooltipPanel _toolsPanel;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnNew;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnRemove;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnSendToBack;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton _btnBringToFront;

		[DllImport("User32.dll", EntryPoint = "GetDCEx")]
		internal static extern IntPtr GetDCEx(IntPtr wnd, IntPtr rgntUpdate, Int32 flags);
		[DllImport("User32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseDC(IntPtr wnd, IntPtr dc);
		/// <summary>
		/// Checked on every access. It decides whether the DataFieldVisible column is added to the
		/// column settings and whether its image column is shown.
		/// </summary>
		private static bool IsProLicensed => DesignExtensions.IsProfessionalOrTrial(LicenseInfo.LicenseLevel);

		/// <summary>
		/// Draws a line under the buttons at y = _btnNew.Bottom, which is 40 because the button
		/// sits at y 0 with height 40. The line runs from x 4 to 4 pixels short of the toolbar's
		/// right edge.
		/// </summary>
		private void separatorPaint(object sender, PaintEventArgs e)
		{
			var separatorColor = Color.FromArgb(224, 224, 224);
			// Draws through a window DC from GetDCEx rather than e.Graphics, so the line is not
			// limited to the panel's clip region. The DC is released once the Graphics wrapper
			// is disposed.
			var hdc = GetDCEx(this.Handle, IntPtr.Zero,
				(int)(DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.ClipSiblings));
			try
			{
				using (var g = Graphics.FromHdc(hdc))
				using (var p = new Pen(separatorColor, 1))
				{
					g.DrawLine(p, new Point(4, _btnNew.Bottom), new Point(_toolsPanel.Right - 4, _btnNew.Bottom));
				}
			}
			finally
			{
				ReleaseDC(this.Handle, hdc);
			}
		}

		/// <summary>
		/// The paint handler is attached after InitializeComponent because _toolsPanel is created
		/// there.
		/// </summary>
		public FlatLayerList()
		{
			this.InitializeComponent();
			_toolsPanel.Paint += separatorPaint;
		}
		[System.Runtime.InteropServices.ComVisible(false)]
		[System.ComponentModel.Category("Designer")]
		[DescriptionResource("Desc_ReportExplorer_ReportDesigner")]
		public GrapeCity.ActiveReports.Design.Designer ReportDesigner {
			get => listBase.ReportDesigner;
			set => listBase.ReportDesigner = value;
		}

		/// <summary>
		/// Handlers are added to the grid's own event, so removing one must use the same delegate
		/// that was added.
		/// </summary>
		public event Action<LayerSelectionChangedEventArgs> SelectionChanged
		{
			add => listBase.SelectionChanged += value;
			remove => listBase.SelectionChanged -= value;
		}

		internal void UpdateSizeOfDataGrid() => listBase.UpdateSizeOfDataGrid();

		/// <summary>
		/// Image columns are named after the column-setting keys that the handlers below look up.
		/// DataFieldVisible is always added, but stays hidden without a Pro license. The buttons
		/// sit at x 0, 40, 80 and 120, each 40 pixels wide. The grid fills the control below the
		/// 45-pixel toolbar. After EnableAllButtons(false), the final button state comes from
		/// UpdateButtonState.
		/// </summary>
		private void InitializeComponent()
		{
			var tooltip = new ToolTip();

			//ColumnsHeaders
			var columnsInfo = new Dictionary<string, LayerColumnSettings>()
			{
				{
					LayerCollectionGrid.LayerNameProperty,
					new LayerColumnSettings()
					{
						HeaderText = CommonResources.LayerNameColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleLeft
					}
				},
				{
					"Visibility",
					new LayerColumnSettings()
					{
						HeaderText = CommonResources.LayerVisibilityColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleCenter
					}
				},
				{
					"Lock",
					new LayerColumnSettings()
					{
						HeaderText = CommonResources.LayerLockColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleCenter
					}
				}
			};
			if (IsProLicensed)
			{
				columnsInfo.Add(
					"DataFieldVisible",
					new LayerColumnSettings()
					{
						HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleCenter
					}
				);
			}
			listBase = new LayerCollectionGrid(columnsInfo);
			listBase.UpdateUIAction = UpdateUI;
			listBase.Dock = DockStyle.None;
			listBase.Location = new System.Drawing.Point(3, 45);
			listBase.Name = "listBase";
			listBase.TabIndex = 0;
			var dataGridViewImageColumn1 = new DataGridViewImageColumn();
			// dataGridViewImageColumn1
			dataGridViewImageColumn1.Name = "Visibility";
			dataGridViewImageColumn1.HeaderText = CommonResources.LayerVisibilityColumnHeader;
			this.listBase.DataGridView.Columns.Add(dataGridViewImageColumn1);

			// dataGridViewImageColumn2
			var dataGridViewImageColumn2 = new DataGridViewImageColumn();
			dataGridViewImageColumn2.Name = "Lock";
			dataGridViewImageColumn2.HeaderText = CommonResources.LayerLockColumnHeader;
			this.listBase.DataGridView.Columns.Add(dataGridViewImageColumn2);

			// dataGridViewImageColumn3
			var dataGridViewImageColumn3 = new DataGridViewImageColumn();
			dataGridViewImageColumn3.Name = "DataFieldVisible";
			dataGridViewImageColumn3.HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader;
			dataGridViewImageColumn3.Visible = IsProLicensed;
			this.listBase.DataGridView.Columns.Add(dataGridViewImageColumn3);
			this.listBase.DataGridView.BackgroundColor = Color.FromArgb(241, 241, 241);
			this.listBase.DataGridView.BorderStyle = BorderStyle.None;
			this.listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.listBase.DataGridView.EnableHeadersVisualStyles = false;
			this.listBase.DataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(216, 216, 216);
			this.listBase.DataGridView.ColumnHeadersHeight = 50;
			this.listBase.DataGridView.Font = new Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, 
				System.Drawing.GraphicsUnit.Point, 204);
			this.listBase.DataGridView.ForeColor = Color.Black;
			this.listBase.DataGridView.GridColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.listBase.DataGridView.RowsDefaultCellStyle.BackColor = Color.FromArgb(241, 241, 241);
			this.listBase.DataGridView.DefaultCellStyle.SelectionBackColor = Color.FromArgb(175, 175, 175);
			// Height of row
			this.listBase.DataGridView.RowTemplate.Height = 28;
			this.listBase.DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.listBase.DataGridView.ColumnAdded += new DataGridViewColumnEventHandler(this.DataGridView_ColumnAdded);
			this.listBase.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.listBase.DataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
			this.listBase.DataGridView.CellContentClick += new DataGridViewCellEventHandler(this.DataGridView_CellContentClick);

			_toolsPanel = new TooltipPanel(tooltip);
			_toolsPanel.Name = "_toolsPanel";
			_toolsPanel.Location = new Point(0, 0);
			_toolsPanel.Size = new Size(150, 45);
			_toolsPanel.Dock = DockStyle.Top;
			_toolsPanel.AccessibleName = CommonSmartPanel.ToolbarName;
			_toolsPanel.BackColor = Color.FromArgb(241, 241, 241);

			_btnNew = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton()
			{
				Image = FlatDesignerResources.AddButtonIcon,
				Anchor = AnchorStyles.Top | AnchorStyles.Left,
				Size = new Size(40, 40),
				FlatStyle = FlatStyle.Flat
			};
			_btnNew.FlatAppearance.BorderSize = 0;
			_btnNew.Location = new Point(0, 0);
			_btnNew.Click += AddNewLayer;
			_btnNew.AccessibleName = CommonSmartPanel.NewButtonName;
			tooltip.SetToolTip(_btnNew, CommonSmartPanel.NewButtonText);

			_btnRemove = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton()
			{
				Image = FlatDesignerResources.RemoveButtonIcon,
				Anchor = AnchorStyles.Top | AnchorStyles.Left,
				Size = new Size(40, 40),
				FlatStyle = FlatStyle.Flat
			};
			_btnRemove.Location = new Point(40, 0);
			_btnRemove.FlatAppearance.BorderSize = 0;
			_btnRemove.Click += RemoveLayer;
			_btnRemove.AccessibleName = CommonSmartPanel.RemoveButtonName;
			tooltip.SetToolTip(_btnRemove, CommonSmartPanel.RemoveButtonText);

			_btnBringToFront = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton()
			{
				Image = FlatDesignerResources.BringToFront,
				Anchor = AnchorStyles.Top | AnchorStyles.Left,
				Size = new Size(40, 40),
				FlatStyle = FlatStyle.Flat
			};
			_btnBringToFront.Location = new Point(80, 0);
			_btnBringToFront.FlatAppearance.BorderSize = 0;
			_btnBringToFront.Click += BringLayerToFront;
			_btnBringToFront.AccessibleName = CommonSmartPanel.BringToFrontButtonName;
			tooltip.SetToolTip(_btnBringToFront, CommonResources.cbBringToFront);

			_btnSendToBack = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton()
			{
				Image = FlatDesignerResources.SendToBack,
				Anchor = AnchorStyles.Top | AnchorStyles.Left,
				Size = new Size(40, 40),
				FlatStyle = FlatStyle.Flat
			};
			_btnSendToBack.Location = new Point(120, 0);
			_btnSendToBack.FlatAppearance.BorderSize = 0;
			_btnSendToBack.Click += SendLayerToBack;
			_btnSendToBack.AccessibleName = CommonSmartPanel.SendToBackButtonName;
			tooltip.SetToolTip(_btnSendToBack, CommonResources.cbSendToBack);

			_toolsPanel.Controls.Add(_btnSendToBack);
			_toolsPanel.Controls.Add(_btnBringToFront);
			_toolsPanel.Controls.Add(_btnRemove);
			_toolsPanel.Controls.Add(_btnNew);
			EnableAllButtons(false);

			this.listBase.Size = new System.Drawing.Size(this.Width, this.Height - this._toolsPanel.Height);
			this.listBase.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.BackColor = Color.FromArgb(241, 241, 241);
			this.Controls.Add(listBase);
			this.Controls.Add(_toolsPanel);
		}

		/// <summary>
		/// RowIndex &gt;= 0 skips header clicks. Each branch reads the bound flag cell and stores
		/// its negation. Convert.ToBoolean turns a null value into false, so an unset flag becomes
		/// true on the first click. The image is refreshed afterwards because it is not recomputed
		/// from the flag by itself.
		/// </summary>
		private void DataGridView_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" && e.RowIndex >= 0)
			{
				var visible = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerCollectionGrid.LayerDesignerVisibleProperty].Value = !visible;
				SetVisibilityImage(e.RowIndex);
			}
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" && e.RowIndex >= 0)
			{
				var locked = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerLockProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerCollectionGrid.LayerDesignerLockProperty].Value = !locked;
				SetLockImage(e.RowIndex);
			}
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" && e.RowIndex >= 0)
			{
				var visible = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerDataFieldVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerCollectionGrid.LayerDesignerDataFieldVisibleProperty].Value = !visible;
				SetDataFieldVisibleImage(e.RowIndex);
			}
		}

		/// <summary>
		/// Fills an image cell only while its Value is still null, for example a row painted before
		/// RowsAdded gave it an image. Once a cell holds an image, formatting leaves it alone, so
		/// flag changes show only through the Set*Image calls.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" &&
			    listBase.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
			{
				SetVisibilityImage(e.RowIndex);
			}
			else if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" &&
			         listBase.DataGridView.Rows[e.RowIndex].Cells["Lock"].Value == null)
			{
				SetLockImage(e.RowIndex);
			}
			else if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" &&
			         listBase.DataGridView.Rows[e.RowIndex].Cells["DataFieldVisible"].Value == null)
			{
				SetDataFieldVisibleImage(e.RowIndex);
			}
		}

		/// <summary>
		/// Covers rows RowIndex through RowIndex + RowCount − 1, so RowIndex 2 and RowCount 3
		/// refresh rows 2, 3 and 4. An image is set only if the grid has a column for the matching
		/// flag property; otherwise the lookup inside Set*Image would find no cell.
		/// </summary>
		private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
			{
				if (listBase.DataGridView.Columns[LayerCollectionGrid.LayerDesignerVisibleProperty] != null)
				{
					SetVisibilityImage(i);
				}
				if (listBase.DataGridView.Columns[LayerCollectionGrid.LayerDesignerLockProperty] != null)
				{
					SetLockImage(i);
				}
				if (listBase.DataGridView.Columns[LayerCollectionGrid.LayerDesignerDataFieldVisibleProperty] != null)
				{
					SetDataFieldVisibleImage(i);
				}
			}
		}

		/// <summary>
		/// Picks CheckBox for true and UncheckedCheckBox for false or null. SetLockImage and
		/// SetDataFieldVisibleImage follow the same pattern for their own columns.
		/// </summary>
		private void SetVisibilityImage(int rowIndex)
		{
			listBase.DataGridView.Rows[rowIndex].Cells["Visibility"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerVisibleProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetLockImage(int rowIndex)
		{
			listBase.DataGridView.Rows[rowIndex].Cells["Lock"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerLockProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetDataFieldVisibleImage(int rowIndex)
		{
			listBase.DataGridView.Rows[rowIndex].Cells["DataFieldVisible"].Value = Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex]
					.Cells[LayerCollectionGrid.LayerDesignerDataFieldVisibleProperty].Value) ? FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		/// <summary>
		/// Moves the layer-name column to display position 0 whenever it is added, whatever order
		/// the columns arrive in.
		/// </summary>
		private void DataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			if (e.Column.Name == LayerCollectionGrid.LayerNameProperty)
			{
				e.Column.DisplayIndex = 0;
			}
		}

		/// <summary>
		/// Enables the buttons when listBase has a report. UpdateButtonState then overwrites each
		/// button with the result of its own action query.
		/// </summary>
		private void UpdateUI()
		{
			this.EnableAllButtons(listBase.Report != null);
			UpdateButtonState();
		}

		/// <summary>
		/// ExecuteAction is skipped when there is no designer service. The button state is
		/// refreshed afterwards because the action can change which layer actions are allowed; the
		/// other three handlers work the same way.
		/// </summary>
		private void SendLayerToBack(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(DesignerAction.LayerSendToBack);
			UpdateButtonState();
		}

		private void BringLayerToFront(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(DesignerAction.LayerBringToFront);
			UpdateButtonState();
		}

		private void RemoveLayer(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer);
			UpdateButtonState();
		}

		private void AddNewLayer(object sender, EventArgs e)
		{
			listBase.DesignerService?.ExecuteAction(DesignerAction.AddLayer);
			UpdateButtonState();
		}

		private void EnableAllButtons(bool enabled)
		{
			// UpdateButtonState replaces these values right away.
			this._btnNew.Enabled = this._btnRemove.Enabled = this._btnBringToFront.Enabled = this._btnSendToBack.Enabled = enabled;
			UpdateButtonState();
		}

		private void UpdateButtonState()
		{
			this._btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
			this._btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
			this._btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
			this._btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
		}

		/// <summary>
		/// True only when a designer service exists, it reports the action enabled, and the report
		/// is not a content report. With no service, null == true is false, so the check
		/// short-circuits and Report is never read.
		/// </summary>
		private bool QueryActionEnabled(DesignerAction action)
		{
			return listBase.DesignerService?.QueryActionEnabled(action) == true && !listBase.Report.IsContentReport;
		}

		#region For Tests

		/// <summary>
		/// Exposes the grid's selected layer and selection service for tests.
		/// </summary>
		internal LayerDesigner SelectedLayer => listBase.SelectedLayer;

		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;
		#endregion

		#region IColorableControl implementation

		/// <summary>
		/// Each coloring member casts listBase to the interface and forwards to it. Callbacks,
		/// child controls and colorable elements all come from the grid alone.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			get => ((IObservableColorableControl)listBase).ColorsChanged;
			set => ((IObservableColorableControl)listBase).ColorsChanged = value;
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)listBase).ReApplyColors;
			set => ((IColorableControl)listBase).ReApplyColors = value;
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => ((IColorableControl)listBase).GetChildControls();

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements() => ((IColorableControl)listBase).GetElements();
		#endregion
	}
}
