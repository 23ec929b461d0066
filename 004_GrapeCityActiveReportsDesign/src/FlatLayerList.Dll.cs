/*
 * Hosts a layer list and a row of layer buttons, and forwards its designer, selection and theming
 * members to the inner list control `listBase`. Clicking a Visibility, Lock or DataFieldVisible
 * image cell flips the matching bool column and redraws that image. Formatting and row-add events
 * fill in any image that is still empty. The four button handlers run a layer action through the
 * designer service and then ask the service again which actions are enabled. The tools panel is
 * painted with a separator line under the New button.
 */
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design;

[ToolboxItem(false)]
[EditorBrowsable(EditorBrowsableState.Never)]
public sealed partial class FlatLayerList : UserControl, IObservableColorableControl, IColorableControl
{
    private static bool IsProLicensed => LicenseHelper.IsProfessionalOrTrial(LicenseContext.LicenseLevel);

    /// <summary>
    /// Draws the separator through a window device context from GetDCEx rather than through
    /// e.Graphics; the finally block returns that context with ReleaseDC even if drawing throws.
    /// </summary>
    private void separatorPaint(object sender, PaintEventArgs e)
    {
        Color color = Color.FromArgb(224, 224, 224);
        // The Graphics is disposed at the end of the block; the device context from GetDCEx is
        // released afterwards.
        IntPtr hdc = GetDCEx(Handle, IntPtr.Zero, (int)(DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate));
        try
        {
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                using (Pen pen = new Pen(color, 1f))
                {
                    // The line runs along the bottom edge of the New button, inset 4 pixels from
                    // the left and from the panel's right edge.
                    graphics.DrawLine(pen, new Point(4, _btnNew.Bottom), new Point(_toolsPanel.Right - 4, _btnNew.Bottom));
                }
            }
        }
        finally
        {
            ReleaseWindowDC(Handle, hdc);
        }
    }

    /// <summary>
    /// Declares the user32 ReleaseDC entry point under a different name; it must be called once for
    /// each context GetDCEx hands out.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

    [ComVisible(false)]
    [Category("Designer")]
    [LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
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
    /// Handlers are attached straight to `listBase`'s event, so removing one here removes it from
    /// the inner control.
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

    public FlatLayerList()
    {
        InitializeComponent();
        // Hooked after InitializeComponent because `_toolsPanel` is created there.
        _toolsPanel.Paint += separatorPaint;
    }

    internal void UpdateSizeOfDataGrid()
    {
        listBase.UpdateSizeOfDataGrid();
    }

    /// <summary>
    /// Each image column shows a picture, while the real flag lives in a separate bound column; a
    /// click flips that bool and then rebuilds the picture. The RowIndex &gt;= 0 check skips clicks
    /// on the column header, which report row -1. Convert.ToBoolean turns a null cell into false,
    /// so the first click on an unset flag sets it to true.
    /// </summary>
    private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Visibility" && e.RowIndex >= 0)
        {
            bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerVisibleProperty].Value);
            listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerVisibleProperty].Value = !value;
            SetVisibilityImage(e.RowIndex);
        }
        if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "Lock" && e.RowIndex >= 0)
        {
            bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerLockProperty].Value);
            listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerLockProperty].Value = !value;
            SetLockImage(e.RowIndex);
        }
        if (listBase.DataGridView.Columns[e.ColumnIndex].Name == "DataFieldVisible" && e.RowIndex >= 0)
        {
            bool value = Convert.ToBoolean(listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerDataFieldVisibleProperty].Value);
            listBase.DataGridView.Rows[e.RowIndex].Cells[LayerListControl.LayerDesignerDataFieldVisibleProperty].Value = !value;
            SetDataFieldVisibleImage(e.RowIndex);
        }
    }

    /// <summary>
    /// Images are filled in lazily: a picture is built only when its cell is still null while being
    /// formatted, so a cell set earlier by a click or a row add is left as it is.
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
    /// Covers every row in the added block; for example, RowIndex 2 with RowCount 3 sets rows 2, 3
    /// and 4. Each bound column is looked up first, because Columns[name] gives null for an absent
    /// column, while Cells[name] inside the setters would throw.
    /// </summary>
    private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
        for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
        {
            if (listBase.DataGridView.Columns[LayerListControl.LayerDesignerVisibleProperty] != null)
            {
                SetVisibilityImage(i);
            }
            if (listBase.DataGridView.Columns[LayerListControl.LayerDesignerLockProperty] != null)
            {
                SetLockImage(i);
            }
            if (listBase.DataGridView.Columns[LayerListControl.LayerDesignerDataFieldVisibleProperty] != null)
            {
                SetDataFieldVisibleImage(i);
            }
        }
    }

    /// <summary>
    /// Shows the checked picture when the bound visible flag is true and the unchecked picture
    /// otherwise, with null counting as unchecked.
    /// </summary>
    private void SetVisibilityImage(int rowIndex)
    {
        listBase.DataGridView.Rows[rowIndex].Cells["Visibility"].Value
            = (Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerListControl.LayerDesignerVisibleProperty].Value) ?
                Resources.FlatDesignerResources.CheckBox : Resources.FlatDesignerResources.UncheckedCheckBox);
    }

    /// <summary>
    /// Works like SetVisibilityImage, but reads the bound lock flag.
    /// </summary>
    private void SetLockImage(int rowIndex)
    {
        listBase.DataGridView.Rows[rowIndex].Cells["Lock"].Value
            = (Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerListControl.LayerDesignerLockProperty].Value) ?
                Resources.FlatDesignerResources.CheckBox : Resources.FlatDesignerResources.UncheckedCheckBox);
    }

    /// <summary>
    /// Works like SetVisibilityImage, but reads the bound data-field-visible flag.
    /// </summary>
    private void SetDataFieldVisibleImage(int rowIndex)
    {
        listBase.DataGridView.Rows[rowIndex].Cells["DataFieldVisible"].Value
            = (Convert.ToBoolean(listBase.DataGridView.Rows[rowIndex].Cells[LayerListControl.LayerDesignerDataFieldVisibleProperty].Value) ?
                Resources.FlatDesignerResources.CheckBox : Resources.FlatDesignerResources.UncheckedCheckBox);
    }

    /// <summary>
    /// Puts the layer-name column first on screen whatever order the columns are added in.
    /// </summary>
    private void DataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
    {
        if (e.Column.Name == LayerListControl.LayerNameProperty)
        {
            e.Column.DisplayIndex = 0;
        }
    }

    /// <summary>
    /// The toolbar buttons are switched on only when a report is loaded; UpdateButtonState then
    /// narrows them down action by action.
    /// </summary>
    private void UpdateUI()
    {
        EnableAllButtons(listBase.Report != null);
        UpdateButtonState();
    }

    /// <summary>
    /// With no designer service the action is skipped, but the button state is still refreshed,
    /// since an action can change which layer actions apply.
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

    /// <summary>
    /// The chained assignment gives all four buttons the same value before UpdateButtonState sets
    /// each one from its own service query.
    /// </summary>
    private void EnableAllButtons(bool enable)
    {
        _btnRemove.Enabled = (_btnNew.Enabled = (_btnSendToBack.Enabled = (_btnBringToFront.Enabled = enable)));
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
    /// Gives false when there is no designer service, and the &amp;&amp; short-circuit means the
    /// report is read only when the service reports the action as enabled. A content report turns
    /// off every layer action.
    /// </summary>
    private bool QueryActionEnabled(DesignerAction action)
    {
        return (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report!.IsContentReport;
    }

    internal DdrDesigner.Designers.ReportDesigner.LayerDesigner? SelectedLayer => listBase.SelectedLayer;

    internal DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService? SelectionService => listBase.SelectionService;

    /// <summary>
    /// The theming members pass straight through to `listBase`, so the theming code sees the inner
    /// control's callbacks and elements as this control's own.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Action ColorsChanged
    {
        get
        {
            return ((IObservableColorableControl)listBase).ColorsChanged;
        }
        set
        {
            ((IObservableColorableControl)listBase).ColorsChanged = value;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Action<IColorableControl> ReApplyColors
    {
        get
        {
            return ((IColorableControl)listBase).ReApplyColors;
        }
        set
        {
            ((IColorableControl)listBase).ReApplyColors = value;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<IColorableControl> GetChildControls()
    {
        return ((IColorableControl)listBase).GetChildControls();
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<ColorableElement> GetElements()
    {
        return ((IColorableControl)listBase).GetElements();
    }
}
