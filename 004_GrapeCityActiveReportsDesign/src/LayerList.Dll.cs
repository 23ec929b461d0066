/*
 * Offers a toolbox control made of a layer grid (`LayerListControl`) and a toolbar with New,
 * Remove, Bring to Front and Send to Back buttons. InitializeComponent builds the grid columns:
 * name, visibility and lock, plus a data-field column only under a professional or trial license.
 * It then wires a service lookup that goes through the current report's site and builds the
 * toolbar. Toolbar commands become designer actions, after which every button's enabled state is
 * queried again. The designer, selection and theming members forward to the inner grid control.
 */
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design;

[LocalizedDescription("Desc_LayerList")]
[ToolboxItem(true)]
[ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.LayerList.bmp")]
public sealed partial class LayerList : UserControl, IObservableColorableControl, IColorableControl
{
    /// <summary>
    /// The cast picks the theme-manager overload, so the default control starts with no theme
    /// manager.
    /// </summary>
    public LayerList()
        : this((IThemeManager?)null)
    {
    }

    /// <summary>
    /// Font and DPI scaling are set after the child controls exist, with 96 DPI as the base that
    /// scaling works from.
    /// </summary>
    public LayerList(IThemeManager? themeManager)
    {
        InitializeComponent(themeManager);

        Font = DefaultFontFactory.ApplicationDefaultFont;
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96f, 96f);
    }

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

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void UpdateSizeOfDataGrid()
    {
        listBase.UpdateSizeOfDataGrid();
    }

    /// <summary>
    /// The lookup lambda reads `listBase` only when it runs, so it can be made before the field is
    /// set, and it always goes through whichever report is current; it gives null while there is no
    /// report. The toolbar starts disabled until UpdateUIAction sees a report. Because the toolbar
    /// is added last, it docks first at the top and the grid fills the space left over.
    /// </summary>
    private void InitializeComponent(IThemeManager? themeManager = null)
    {
        LayerListControl.LookupServiceProvider serviceProvider = new LayerListControl.LookupServiceProvider((Type t) =>
           {
               if (listBase.Report == null)
                   return null;
               return listBase.Report.Component!.Site!.GetService(t);
           }
        );

        var columnsSettings = new Dictionary<string, ColumnInfo>
        {
            {
                LayerListControl.LayerNameProperty,
                new ColumnInfo() { HeaderText = Resources.CommonResources.LayerNameColumnHeader,
                    Alignment = DataGridViewContentAlignment.MiddleLeft }
            },
            {
                LayerListControl.LayerDesignerVisibleProperty,
                new ColumnInfo() { HeaderText = Resources.CommonResources.LayerVisibilityColumnHeader,
                    Alignment = DataGridViewContentAlignment.MiddleCenter }
            },
            {
                LayerListControl.LayerDesignerLockProperty,
                new ColumnInfo() { HeaderText = Resources.CommonResources.LayerLockColumnHeader,
                    Alignment = DataGridViewContentAlignment.MiddleCenter }
            }
        };
        if (LicenseHelper.IsProfessionalOrTrial(LicenseContext.LicenseLevel))
        {
            columnsSettings.Add(LayerListControl.LayerDesignerDataFieldVisibleProperty,
                new ColumnInfo()
                {
                    HeaderText = Resources.CommonResources.LayerDataFieldVisibleColumnHeader,
                    Alignment = DataGridViewContentAlignment.MiddleCenter
                });
        }

        listBase = new LayerListControl(columnsSettings, themeManager);
        listBase.DataGridView.BorderStyle = BorderStyle.None;
        listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
        listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
        listBase.DataGridView.EnableHeadersVisualStyles = false;
        listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        listBase.UpdateUIAction = () =>
        {
            _collectionToolbar.Enabled = listBase.Report != null;
            UpdateButtonState();
        };
        listBase.Dock = DockStyle.Fill;
        listBase.Location = new Point(0, 0);
        listBase.Name = "listBase";
        listBase.TabIndex = 0;
        _collectionToolbar = new ToolbarEx(serviceProvider, themeManager)
        {
            AccessibleName = CommonSmartPanel.ToolbarName,
            Enabled = false
        };
        _btnNew = new ToolbarButton(serviceProvider)
        {
            Image = CommonSmartPanel.Add,
            Text = CommonSmartPanel.NewButtonText,
            Alignment = LeftRightAlignment.Left
        };
        _btnNew.Control.AccessibleName = CommonSmartPanel.NewButtonName;
        _btnRemove = new ToolbarButton(serviceProvider)
        {
            Image = CommonSmartPanel.Remove,
            Text = CommonSmartPanel.RemoveButtonText,
            Alignment = LeftRightAlignment.Left
        };
        _btnRemove.Control.AccessibleName = CommonSmartPanel.RemoveButtonName;
        _btnBringToFront = new ToolbarButton(serviceProvider)
        {
            Image = Resources.Images.CmdBringToFront,
            Text = Resources.CommonResources.cbBringToFront,
            Alignment = LeftRightAlignment.Left
        };
        _btnBringToFront.Control.AccessibleName = CommonSmartPanel.BringToFrontButtonName;
        _btnSendToBack = new ToolbarButton(serviceProvider)
        {
            Image = Resources.Images.CmdSendToBack,
            Text = Resources.CommonResources.cbSendToBack,
            Alignment = LeftRightAlignment.Left
        };
        _btnSendToBack.Control.AccessibleName = CommonSmartPanel.SendToBackButtonName;

        _collectionToolbar.Items.Add(_btnNew);
        _collectionToolbar.Items.Add(_btnRemove);
        _collectionToolbar.Items.Add(_btnBringToFront);
        _collectionToolbar.Items.Add(_btnSendToBack);
        _collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
        UpdateButtonState();
        _collectionToolbar.Dock = DockStyle.Top;
        Controls.Add(listBase);
        Controls.Add(_collectionToolbar);
    }

    /// <summary>
    /// The handler is removed only on an explicit dispose; the finally block makes sure the base
    /// dispose runs even if the removal throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                _collectionToolbar.ItemCommand -= CollectionToolbarItemCommand;
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    private void UpdateButtonState()
    {
        _btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
        _btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
        _btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
        _btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
    }

    /// <summary>
    /// When no designer service is present, every button ends up off. The content-report check runs
    /// only after the service has reported the action as enabled.
    /// </summary>
    private bool QueryActionEnabled(DesignerAction action)
    {
        return (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report!.IsContentReport;
    }

    /// <summary>
    /// Only one button can match, because each item is compared by reference. The refresh runs even
    /// when nothing matched or the service is missing.
    /// </summary>
    private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
    {
        if (e.Item == _btnNew)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.AddLayer);
        }
        if (e.Item == _btnRemove)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer);
        }
        if (e.Item == _btnBringToFront)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.LayerBringToFront);
        }
        if (e.Item == _btnSendToBack)
        {
            listBase.DesignerService?.ExecuteAction(DesignerAction.LayerSendToBack);
        }
        UpdateButtonState();
    }

    internal DdrDesigner.Designers.ReportDesigner.LayerDesigner? SelectedLayer => listBase.SelectedLayer;

    internal DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService? SelectionService => listBase.SelectionService;

    internal LayerDataGrid FOR_TESTS_ONLY_DataGrid => listBase.DataGridView;

    internal bool FOR_TESTS_ONLY_Visible => listBase._visible;

    /// <summary>
    /// Forwards to the grid control, so theming callbacks set here go to `listBase`.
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
