/*
 * Hosts a layer grid (listBase) above a tools panel of layer buttons and keeps the grid's image
 * columns in step with hidden boolean layer properties. Each Visibility, Lock and DataFieldVisible
 * image cell shows a checked or unchecked box chosen from its paired property cell. Clicks toggle
 * the property and redraw the image, while row-add and formatting events fill images that are not
 * yet set. Button handlers run designer actions through listBase.DesignerService and then re-query
 * which actions are enabled; report, selection and theming members forward to listBase.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using LicenseContext = GrapeCity.ActiveReports.Design.Win.Internal.LicenseContext;

namespace GrapeCity.ActiveReports.Design
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed partial class FlatLayerList : UserControl, IObservableColorableControl
	{
		private static bool IsProLicensed => LicenseChecker.IsProfessionalOrTrial(LicenseContext.LicenseLevel);

		/// <summary>
		/// Draws a one-pixel light gray line (RGB 224,224,224) at y = _btnNew.Bottom, inset 4
		/// pixels at each end; with _toolsPanel.Right at 200 it runs from x 4 to x 196. The device
		/// context comes from GetDCEx on the control's own handle rather than from the paint
		/// event's Graphics. The Graphics is disposed before the context is handed back with
		/// ReleaseSeparatorDC.
		/// </summary>
		private void separatorPaint(object sender, PaintEventArgs e)
		{
			Color pinkBorderColor = Color.FromArgb(224, 224, 224);
			IntPtr hDC = this.Handle;
			IntPtr hWnd = IntPtr.Zero;
			DeviceContextValues flags = DeviceContextValues.Cache |
										DeviceContextValues.Window |
										DeviceContextValues.DisableGetDeviceContext;
			IntPtr separatorDC = GetDCEx(hDC, hWnd, (int)flags);
			using (Graphics gr = Graphics.FromHdc(separatorDC))
			{
				using (Pen pen = new Pen(pinkBorderColor, 1))
				{
					gr.DrawLine(pen, new Point(4, _btnNew.Bottom), new Point(_toolsPanel.Right - 4, _btnNew.Bottom));
				}
			}
			ReleaseSeparatorDC(hDC, separatorDC);
		}

		/// <summary>
		/// Binds to the Win32 ReleaseDC; its first argument must be the same window handle that was
		/// used to obtain the device context.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseSeparatorDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Hooking the tools panel's Paint event makes the separator line redraw whenever that
		/// panel repaints.
		/// </summary>
		public FlatLayerList()
		{
			InitializeComponent();
			_toolsPanel.Paint += new PaintEventHandler(separatorPaint);
		}

		/// <summary>
		/// Indicates the report which layers will be edited.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get { return listBase.ReportDesigner; }
			set { listBase.ReportDesigner = value; }
		}

		/// <summary>
		/// Occurs when selection in LayerList was changed
		/// </summary>
		public event Action<LayerSelectionChangedEventArgs> SelectionChanged
		{
			add { listBase.SelectionChanged += value; }
			remove { listBase.SelectionChanged -= value; }
		}

		internal void UpdateSizeOfDataGrid()
		{
			listBase.UpdateSizeOfDataGrid();
		}

		/// <summary>
		/// Toggles the boolean layer property behind a clicked image column and refreshes that
		/// column's image. RowIndex &gt;= 0 skips clicks on the column header, which reports row
		/// -1. Convert.ToBoolean treats a null cell as false, so a property that was never set
		/// becomes true on the first click. At most one branch matches, because all three compare
		/// the same column name.
		/// </summary>
		private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" && e.RowIndex >= 0)
			{
				bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerVisibleProperty].Value = !value;
				SetVisibilityImage(e.RowIndex);
			}
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" && e.RowIndex >= 0)
			{
				bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerLockProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerLockProperty].Value = !value;
				SetLockImage(e.RowIndex);
			}
			if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" && e.RowIndex >= 0)
			{
				bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value);
				listBase.DataGridView.Rows[e.RowIndex].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value = !value;
				SetDataFieldVisibleImage(e.RowIndex);
			}
		}

		/// <summary>
		/// Fills an image cell lazily during formatting, and only while its value is still null, so
		/// images already set by clicks or row additions are not reassigned on every repaint.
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
		/// Sets the images for every row in the added range; for RowIndex 3 and RowCount 2 it
		/// visits rows 3 and 4.
		/// </summary>
		private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
			{
				// existence of the corresponding Column should be checked because it may be absent
				// but RowsAdded event fired anyway
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerVisibleProperty] != null)
				{
					SetVisibilityImage(i);
				}
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerLockProperty] != null)
				{
					SetLockImage(i);
				}
				if (listBase.DataGridView.Columns[LayerPanel.LayerDesignerDataFieldVisibleProperty] != null)
				{
					SetDataFieldVisibleImage(i);
				}
			}
		}

		/// <summary>
		/// Chooses the checked box image when the visible property cell converts to true and the
		/// unchecked one otherwise, including when that cell is null. The Lock and DataFieldVisible
		/// variants below use the same mapping for their own property.
		/// </summary>
		private void SetVisibilityImage(int index)
		{
			listBase.DataGridView.Rows[index].Cells["Visibility"].Value =
				Convert.ToBoolean(listBase.DataGridView.Rows[index].Cells[LayerPanel.LayerDesignerVisibleProperty].Value) ?
				FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetLockImage(int index)
		{
			listBase.DataGridView.Rows[index].Cells["Lock"].Value =
				Convert.ToBoolean(listBase.DataGridView.Rows[index].Cells[LayerPanel.LayerDesignerLockProperty].Value) ?
				FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		private void SetDataFieldVisibleImage(int index)
		{
			listBase.DataGridView.Rows[index].Cells["DataFieldVisible"].Value =
				Convert.ToBoolean(listBase.DataGridView.Rows[index].Cells[LayerPanel.LayerDesignerDataFieldVisibleProperty].Value) ?
				FlatDesignerResources.CheckBox : FlatDesignerResources.UncheckedCheckBox;
		}

		/// <summary>
		/// Moves the layer name column to the first display position, whatever order the columns
		/// are added in.
		/// </summary>
		private void DataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			if (e.Column.Name == LayerPanel.LayerNameProperty)
			{
				e.Column.DisplayIndex = 0;
			}
		}

		/// <summary>
		/// EnableAllButtons applies the report-present flag, but each button's final state comes
		/// from the per-action query in UpdateButtonState.
		/// </summary>
		private void UpdateUI()
		{
			EnableAllButtons(listBase.Report != null);
			UpdateButtonState();
		}

		/// <summary>
		/// Each button handler runs its action only when a designer service is present and then
		/// re-queries the buttons, since the action can change which layer actions are available.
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

		private void EnableAllButtons(bool enable)
		{
			_btnNew.Enabled = _btnRemove.Enabled = _btnSendToBack.Enabled = _btnBringToFront.Enabled = enable;
			UpdateButtonState();
		}

		private void UpdateButtonState()
		{
			_btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
			_btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
			_btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
			_btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
		}

		/// <summary>
		/// Returns false when there is no designer service. IsContentReport is read only when the
		/// service reports the action enabled, and a content report disables every layer button.
		/// </summary>
		private bool QueryActionEnabled(DesignerAction action) => (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report.IsContentReport;

		internal DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer => listBase.SelectedLayer;
		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;

		/// <summary>
		/// The color-theme members forward to listBase through explicit interface casts, so theme
		/// code reaches the inner panel's handlers and elements.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			get => ((IObservableColorableControl)listBase).ColorsChanged;
			set => ((IObservableColorableControl)listBase).ColorsChanged = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)listBase).ReApplyColors;
			set => ((IColorableControl)listBase).ReApplyColors = value;
		}

		#region Color Themes

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public IEnumerable<IColorableControl> GetChildControls() => ((IColorableControl)listBase).GetChildControls();

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public IEnumerable<ColorableElement> GetElements() => ((IColorableControl)listBase).GetElements();

		#endregion
	}
}
