/*
 * A WinForms user control that lists the report's design layers in a grid and keeps the grid's
 * selection in step with the designer's active layer. Setting ReportDesigner swaps event
 * subscriptions on the designer and rebinds to the root component's report designer, its layer
 * collection and the notification service. Report loads, layer list changes and component changes
 * all lead to UpdateUI, which rebuilds the grid rows from wrapped layers and reselects the active
 * layer. A row the user picks flows the other way: a selection change asks the designer service to
 * activate that layer, and a cell click puts the layer into the selection service.
 * _selectionChangedSupressed is set around refreshes the control makes itself, so they are not
 * sent back to the designer as user choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class LayerListControl : UserControl, IObservableColorableControl, IColorableControl
  {
    /// <summary>
    /// Each of these strings matches the name of a public LayerItem property, the objects bound to
    /// the grid's rows.
    /// </summary>
    internal static readonly string LayerNameProperty = "Name";

    internal static readonly string LayerDesignerVisibleProperty = "DesignerVisible";

    internal static readonly string LayerDesignerLockProperty = "DesignerLock";

    internal static readonly string LayerDesignerDataFieldVisibleProperty = "DesignerFieldSelectorAvailability";

    /// <summary>
    /// Handed to the LayerDataGrid constructor in InitializeComponent.
    /// </summary>
    internal Dictionary<string, ColumnInfo> _visibleColumns;

    /// <summary>
    /// Stays false until Load fires; until then DataGridOnSelectionChanged ignores all selection
    /// changes.
    /// </summary>
    internal bool _loaded;

    /// <summary>
    /// Mirrors the grid's Visible value, set in DataGridOnVisibleChanged; while false, grid
    /// selection changes are not sent to the designer.
    /// </summary>
    internal bool _visible;

    internal ReportDesigner _report;

    private LayerDataGrid _dataGrid;

    /// <summary>
    /// Raised while the control refreshes or reselects rows itself, so DataGridOnSelectionChanged
    /// does not turn those changes back into LayerSetActive actions.
    /// </summary>
    private bool _selectionChangedSupressed;

    internal Designer _designer;

    internal DesignLayersCollection _designLayers;

    internal ICoreSelectionTrackService _selectionService;

    internal CoreNotificationService _notificationService;

    internal IARDesignerService _designerService;

    /// <summary>
    /// The layer that SelectActiveLayer last matched to the report's active layer, or null when
    /// none matched; it is the payload of SelectionChanged.
    /// </summary>
    internal ReportDesigner.LayerDesigner _selectedLayer;

    /// <summary>
    /// Set by Dispose; event handlers check it so that notifications arriving after disposal do
    /// nothing.
    /// </summary>
    private bool _isDisposed;

    private Action<LayerSelectionChangedEventArgs> selectionChangedDelegate;

    internal LayerListControl(Dictionary<string, ColumnInfo> visibleColumns) : this(visibleColumns, null)
    {
    }

    internal LayerListControl(Dictionary<string, ColumnInfo> visibleColumns, IThemeManager themeManager)
    {
      this._visibleColumns = visibleColumns;
      // Creates _dataGrid, so it must run before any grid handler below is attached.
      this.InitializeComponent(themeManager);
      // A theme color change invalidates this control and its children so they repaint in the new
      // colors.
      this.ColorsChanged = (Action)Delegate.Combine(this.ColorsChanged, new Action(delegate {
        base.Invalidate(true);
      }));
      this._dataGrid.SelectionChanged += new EventHandler(this.DataGridOnSelectionChanged);
      this._dataGrid.CellClick += new DataGridViewCellEventHandler(this.DataGridOnCellClick);
      this._dataGrid.DataError += new DataGridViewDataErrorEventHandler(this.DataGridOnDataError);
      this._dataGrid.VisibleChanged += new EventHandler(this.DataGridOnVisibleChanged);
      this._dataGrid.RowsAdded += new DataGridViewRowsAddedEventHandler(this.AutoResizeAddedRows);
      base.Load += new EventHandler(this.OnLoad);
    }

    internal Designer ReportDesigner
    {
      get
      {
        return this._designer;
      }
      set
      {
        // The order matters: the old designer's layer is deselected and its binding dropped first,
        // then the new designer is bound, then the grid is rebuilt. Setting null leaves
        // _designLayers null, so UpdateUI passes null rows to the grid.
        this.Unsubsribe(this._designer);
        this._designer = value;
        this.Subscribe(this._designer);
        this.UpdateUI();
      }
    }

    internal ReportDesigner Report
    {
      get
      {
        return this._report;
      }
    }

    internal LayerDataGrid DataGridView
    {
      get
      {
        return this._dataGrid;
      }
    }

    private void Subscribe(Designer reportDesigner)
    {
      // A null designer leaves the control unbound.
      if (reportDesigner == null)
      {
        return;
      }
      reportDesigner.LayoutChanged += new LayoutChangedEventHandler(this.DesignerOnLayoutChanged);
      reportDesigner.Disposed += new EventHandler(this.DesignerOnDisposed);
      this.BindToCurrentReport();
    }

    private void Unsubsribe(Designer reportDesigner)
    {
      if (reportDesigner == null)
      {
        return;
      }
      // The layer is removed from the selection only while the designer is alive and a report is
      // bound, because SelectionService needs _report.
      if (!reportDesigner.IsDisposed && this._report != null)
      {
        this.SelectionService.SetSelectedComponents(new IComponent[] { this.SelectedLayer }, SelectionTypes.Remove);
      }
      // Handlers are removed before the binding is reset, so no event from the old designer
      // reaches this control afterward.
      reportDesigner.LayoutChanged -= new LayoutChangedEventHandler(this.DesignerOnLayoutChanged);
      reportDesigner.Disposed -= new EventHandler(this.DesignerOnDisposed);
      this.ResetReportBinding();
    }

    private void DesignerOnDisposed(object sender, EventArgs e)
    {
      // Drops the report, services and layer list. The refresh that follows then shows no rows.
      this.ResetReportBinding();
      this.UpdateUI();
    }

    private void DesignerOnLayoutChanged(object sender, LayoutChangedArgs e)
    {
      // Only a report load or clear replaces the report designer and its layer collection, so only
      // these cases rebind. Any other layout change is ignored here.
      if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
      {
        this.ResetReportBinding();
        this.BindToCurrentReport();
        this.UpdateUI();
      }
    }

    internal void UpdateSizeOfDataGrid()
    {
      // The grid is added to this control's Controls in InitializeComponent, so, unless it is
      // moved, this sets the control's outer height to its client height.
      this._dataGrid.Parent.Height = base.ClientSize.Height;
    }

    private void BindToCurrentReport()
    {
      if (this._designer == null)
      {
        return;
      }
      // Walks from the designer host's root component to its ReportDefinitionDesigner and then to
      // its ReportDesigner. If any step yields null, the method stops and leaves the control
      // without layers.
      ReportDefinitionDesigner reportDefinitionDesigner = this._designer.DesignerHost.GetDesigner(this._designer.DesignerHost.RootComponent) as ReportDefinitionDesigner;
      if (reportDefinitionDesigner == null)
      {
        return;
      }
      this._report = reportDefinitionDesigner.ReportDesigner;
      if (this._report == null)
      {
        return;
      }
      this._designLayers = this._report.DesignerProperties.Layers;
      this._designLayers.ListChanged += new ListChangedEventHandler(this.DesignLayersOnListChanged);
      // The getter caches the service in _notificationService. ResetReportBinding later
      // unsubscribes from that same instance.
      if (this.NotificationService != null)
      {
        this.NotificationService.ComponentChanged += new ComponentChangedEventHandler(this.OnComponentChanged);
      }
    }

    private void ResetReportBinding()
    {
      // Clearing the cached services makes the lazy getters look them up again from the next bound
      // report.
      this._report = null;
      this._designerService = null;
      this._selectionService = null;
      if (this._notificationService != null)
      {
        this._notificationService.ComponentChanged -= new ComponentChangedEventHandler(this.OnComponentChanged);
        this._notificationService = null;
      }
      if (this._designLayers != null)
      {
        this._designLayers.ListChanged -= new ListChangedEventHandler(this.DesignLayersOnListChanged);
        this._designLayers = null;
      }
    }

    private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
    {
      if (this._isDisposed)
      {
        return;
      }
      if (e == null || e.Member == null)
      {
        return;
      }
      // The three checks below are independent, so one notification can trigger more than one. For
      // example, an ActiveLayer change on DesignerProperties runs the UpdateUIAction callback and
      // then reselects the row.
      if ((e.Member.Name == "Layers" && e.Component == this._report.DesignerProperties.Layers) || (e.Member.Name == "ActiveLayer" && e.Component == this._report.DesignerProperties))
      {
        Action updateUIAction = this.UpdateUIAction;
        if (updateUIAction != null)
        {
          updateUIAction();
        }
      }
      // A change on any layer, such as a rename or a visibility toggle, rebuilds every row.
      // Suppression keeps the rebuilt selection from being sent back as a new active layer.
      if (e.Component is ReportDesigner.LayerDesigner)
      {
        this._selectionChangedSupressed = true;
        this.UpdateUI();
        this._selectionChangedSupressed = false;
      }
      // Selects the new active layer's row without firing LayerSetActive again for the layer the
      // designer just activated.
      if (e.Member.Name == "ActiveLayer" && e.Component == this._report.DesignerProperties)
      {
        this._selectionChangedSupressed = true;
        this.SelectActiveLayer();
        this._selectionChangedSupressed = false;
      }
    }

    private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
    {
      if (this._report == null)
      {
        return;
      }
      // Replaces the whole designer selection with the clicked row's layer. SelectedLayer yields
      // null unless exactly one row is selected.
      this.SelectionService.SetSelectedComponents(new ReportDesigner.LayerDesigner[] { this.SelectedLayer }, SelectionTypes.Replace);
    }

    private void OnLoad(object sender, EventArgs e)
    {
      this._loaded = true;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      // Disabled grids switch to system gray text on control background; enabled grids return to
      // normal text on window background.
      if (this.Enabled)
      {
        this._dataGrid.ForeColor = SystemColors.ControlText;
        this._dataGrid.DefaultCellStyle.ForeColor = SystemColors.ControlText;
        this._dataGrid.DefaultCellStyle.BackColor = SystemColors.Window;
      }
      else
      {
        this._dataGrid.ForeColor = SystemColors.GrayText;
        this._dataGrid.DefaultCellStyle.ForeColor = SystemColors.GrayText;
        this._dataGrid.DefaultCellStyle.BackColor = SystemColors.Control;
      }
      Action updateUIAction = this.UpdateUIAction;
      if (updateUIAction != null)
      {
        updateUIAction();
      }
    }

    private void DesignLayersOnListChanged(object sender, ListChangedEventArgs e)
    {
      if (this._isDisposed)
      {
        return;
      }
      // Any list change, whether an add, remove or move, rebuilds all rows instead of patching the
      // one that changed.
      this._selectionChangedSupressed = true;
      this.UpdateUI();
      this._selectionChangedSupressed = false;
    }

    internal IARDesignerService DesignerService
    {
      get
      {
        IARDesignerService designerService;
        // A lookup that returns null is not cached, so the next call tries again. The getter
        // returns null while no report is bound.
        if ((designerService = this._designerService) == null)
        {
          designerService = (this._designerService = ((this._report != null) ? (this._report.Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService) : null));
        }
        return designerService;
      }
    }

    internal ICoreSelectionTrackService SelectionService
    {
      get
      {
        ICoreSelectionTrackService selectionService;
        // This needs a bound _report. Every caller in this class checks _report before using it.
        if ((selectionService = this._selectionService) == null)
        {
          selectionService = (this._selectionService = (this._report.Component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService));
        }
        return selectionService;
      }
    }

    internal CoreNotificationService NotificationService
    {
      get
      {
        CoreNotificationService notificationService;
        if ((notificationService = this._notificationService) == null)
        {
          notificationService = (this._notificationService = ((this._report != null) ? (this._report.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService) : null));
        }
        return notificationService;
      }
    }

    internal ReportDesigner.LayerDesigner SelectedLayer
    {
      get
      {
        // Yields null when zero or several rows are selected, or when the row is not bound to a
        // LayerItem.
        if (this._dataGrid == null || this._dataGrid.SelectedRows.Count != 1)
        {
          return null;
        }
        LayerItem layerDesigner = this._dataGrid.SelectedRows[0].DataBoundItem as LayerItem;
        if (layerDesigner == null)
        {
          return null;
        }
        return layerDesigner.Designer;
      }
    }

    private void DataGridOnSelectionChanged(object sender, EventArgs e)
    {
      // Ignores changes made by the control itself, changes before Load, changes while the grid is
      // hidden, and changes without exactly one layer selected.
      if (this._selectionChangedSupressed || !this._loaded || !this._visible || this.SelectedLayer == null)
      {
        return;
      }
      IARDesignerService designerService = this.DesignerService;
      if (designerService == null)
      {
        return;
      }
      // The layer is activated by name through the designer service, not by setting the report
      // property directly.
      designerService.ExecuteAction(DesignerAction.LayerSetActive, this.SelectedLayer.Name);
    }

    private void DataGridOnDataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      // Handles exceptions raised while the grid commits a cell value, such as one thrown by a
      // LayerItem setter, by showing their message. Events without an exception are ignored.
      if (e.Exception == null)
      {
        return;
      }
      MessageBox.Show(this, e.Exception.Message);
    }

    private void DataGridOnVisibleChanged(object sender, EventArgs e)
    {
      // The flag is updated first, even when no report is bound, so the selection gate stays
      // current.
      this._visible = this._dataGrid.Visible;
      // Section reports are skipped. Otherwise, when the grid is shown or hidden, the active
      // layer's row is reselected and pushed into the designer selection, except at design time.
      if (this._report == null || this._designer == null || this._designer.ReportType == DesignerReportType.Section)
      {
        return;
      }
      this.SelectActiveLayer();
      if (!base.DesignMode)
      {
        this.SelectionService.SetSelectedComponents(new ReportDesigner.LayerDesigner[] { this.SelectedLayer }, SelectionTypes.Replace);
      }
    }

    private void AutoResizeAddedRows(object sender, DataGridViewRowsAddedEventArgs e)
    {
      // Resizes only the rows that were just added. For example, RowIndex 2 with RowCount 3
      // resizes rows 2, 3 and 4.
      int i = e.RowIndex;
      while (i < e.RowIndex + e.RowCount)
      {
        this._dataGrid.AutoResizeRow(i);
        i++;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // A second call returns at once, so unsubscribing never runs twice.
      if (this._isDisposed)
      {
        return;
      }
      try
      {
        if (disposing)
        {
          // Unsubscribing runs first, while _report is still bound, so SelectionService can still
          // deselect the layer.
          this.Unsubsribe(this.ReportDesigner);
          this._dataGrid.DataError -= new DataGridViewDataErrorEventHandler(this.DataGridOnDataError);
          this._dataGrid.CellClick -= new DataGridViewCellEventHandler(this.DataGridOnCellClick);
          this._dataGrid.SelectionChanged -= new EventHandler(this.DataGridOnSelectionChanged);
          base.Load -= new EventHandler(this.OnLoad);
        }
        this._isDisposed = true;
      }
      finally
      {
        // Runs even if unsubscribing throws.
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// The grid fills the whole control. BeginInit and EndInit batch its setup.
    /// </summary>
    private void InitializeComponent(IThemeManager themeManager = null)
    {
      this._dataGrid = new LayerDataGrid(this._visibleColumns);
      this._dataGrid.BeginInit();
      this._dataGrid.DataMember = "";
      this._dataGrid.Dock = DockStyle.Fill;
      this._dataGrid.Location = new Point(0, 0);
      this._dataGrid.Name = "_dataGrid";
      this._dataGrid.TabIndex = 0;
      base.Controls.Add(this._dataGrid);
      this._dataGrid.BringToFront();
      this._dataGrid.EndInit();
    }

    internal virtual void UpdateUI()
    {
      ReportDesigner report = this.Report;
      // Rows are read-only when the bound report is a content report; with no report they can be
      // edited.
      this._dataGrid.ReadOnly = report != null && report.IsContentReport;
      Action updateUIAction = this.UpdateUIAction;
      if (updateUIAction != null)
      {
        updateUIAction();
      }
      // New LayerItem wrappers are built on every refresh, so the grid rows follow _designLayers
      // in index order. SelectActiveLayer depends on that order.
      this._dataGrid.UpdateView(this.WrapLayerDesigners(this._designLayers));
      // Header height is fitted only when at least one column exists.
      if (this._dataGrid.Columns.Count > 0 && this._dataGrid.Columns[0] != null)
      {
        this._dataGrid.AutoResizeColumnHeadersHeight();
      }
      this.SelectActiveLayer();
    }

    private void SelectActiveLayer()
    {
      // With no layers or no rows, the method returns early: _selectedLayer keeps its previous
      // value and no event is raised.
      if (this._designLayers == null || this._dataGrid.Rows.Count == 0)
      {
        return;
      }
      this._selectedLayer = null;
      for (int index = 0; index < this._designLayers.Count; index++)
      {
        ReportDesigner.LayerDesigner layerDesigner = this._designLayers[index];
        // Names are compared case-insensitively with the invariant culture. For layers "Default"
        // and "Background" and ActiveLayer "background", index 1 is matched, and grid row 1 is
        // selected.
        if (string.Equals(layerDesigner.Name, this._report.ActiveLayer, StringComparison.InvariantCultureIgnoreCase))
        {
          this._selectedLayer = layerDesigner;
          this._dataGrid.Rows[index].Selected = true;
          // The view scrolls to the row only if the row is off-screen and the grid shows at least
          // one full row.
          if (!this._dataGrid.Rows[index].Displayed && this._dataGrid.DisplayedRowCount(true) > 0)
          {
            this._dataGrid.FirstDisplayedScrollingRowIndex = index;
          }
        }
      }
      // Raised even when nothing matched, in which case the event carries null.
      this.RaiseSelectionChanged();
    }

    public event Action<LayerSelectionChangedEventArgs> SelectionChanged
    {
      // Subscribers are added and removed without a lock: each pass combines the delegate and
      // retries if another thread swapped the field in between.
      add
      {
        Action<LayerSelectionChangedEventArgs> action = this.selectionChangedDelegate;
        Action<LayerSelectionChangedEventArgs> action2;
        do
        {
          action2 = action;
          Action<LayerSelectionChangedEventArgs> value2 = (Action<LayerSelectionChangedEventArgs>)Delegate.Combine(action2, value);
          action = Interlocked.CompareExchange<Action<LayerSelectionChangedEventArgs>>(ref this.selectionChangedDelegate, value2, action2);
        }
        while (action != action2);
      }
      remove
      {
        Action<LayerSelectionChangedEventArgs> action = this.selectionChangedDelegate;
        Action<LayerSelectionChangedEventArgs> action2;
        do
        {
          action2 = action;
          Action<LayerSelectionChangedEventArgs> value2 = (Action<LayerSelectionChangedEventArgs>)Delegate.Remove(action2, value);
          action = Interlocked.CompareExchange<Action<LayerSelectionChangedEventArgs>>(ref this.selectionChangedDelegate, value2, action2);
        }
        while (action != action2);
      }
    }

    private void RaiseSelectionChanged()
    {
      if (this.selectionChangedDelegate != null)
      {
        // Sends the layer picked by the last SelectActiveLayer run, which may be null.
        this.selectionChangedDelegate(new LayerSelectionChangedEventArgs(this._selectedLayer));
      }
    }

    private IList<LayerItem> WrapLayerDesigners(IEnumerable<ReportDesigner.LayerDesigner> layerDesigners)
    {
      if (layerDesigners == null)
      {
        // A null collection gives null rows, which UpdateUI passes straight to the grid.
        return null;
      }
      return Enumerable.ToList<LayerItem>(Enumerable.Select<ReportDesigner.LayerDesigner, LayerItem>(layerDesigners, (ReportDesigner.LayerDesigner designer) => new LayerItem(designer)));
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<ColorableElement> GetElements()
    {
      // Exposes one themable background element; applying a color to it sets this control's
      // BackColor.
      return new ColorableElement[1] { new ColorableElement() { ControlType = ControlType.Grid, ElementType = ElementType.BackgroundElement, ApplyColor = delegate(Color color) {
          this.BackColor = color;
      } } };
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<IColorableControl> GetChildControls()
    {
      // The grid is the only child that receives theme colors.
      return new IColorableControl[1] { this._dataGrid };
    }

    /// <summary>
    /// The row object the grid binds to. Each property reads or writes the layer designer's name or
    /// its property descriptors against the designer's component, so edits in the grid change the
    /// layer itself.
    /// </summary>
    private class LayerItem
    {
      private readonly ReportDesigner.LayerDesigner _layerDesigner;

      public LayerItem(ReportDesigner.LayerDesigner designer)
      {
        this._layerDesigner = designer;
      }

      internal ReportDesigner.LayerDesigner Designer
      {
        get
        {
          return this._layerDesigner;
        }
      }

      public string Name
      {
        get
        {
          return this._layerDesigner.Name;
        }
        set
        {
          this._layerDesigner.Name = value;
        }
      }

      public bool DesignerVisible
      {
        get
        {
          return (bool)this._layerDesigner.DesignerVisibleProperty.GetValue(this._layerDesigner.Component);
        }
        set
        {
          this._layerDesigner.DesignerVisibleProperty.SetValue(this._layerDesigner.Component, value);
        }
      }

      public bool DesignerLock
      {
        get
        {
          return (bool)this._layerDesigner.DesignerLockProperty.GetValue(this._layerDesigner.Component);
        }
        set
        {
          this._layerDesigner.DesignerLockProperty.SetValue(this._layerDesigner.Component, value);
        }
      }

      public bool DesignerFieldSelectorAvailability
      {
        get
        {
          // When the layer has no field-selector descriptor, the cell shows true and a set is
          // silently dropped.
          return (bool?)this._layerDesigner.DesignerDataFieldVisibleProperty?.GetValue(this._layerDesigner.Component) ?? true;
        }
        set
        {
          this._layerDesigner.DesignerDataFieldVisibleProperty?.SetValue(this._layerDesigner.Component, value);
        }
      }
    }

    /// <summary>
    /// An IServiceProvider that passes each GetService request to the lookup function given at
    /// construction.
    /// </summary>
    internal class LookupServiceProvider : IServiceProvider
    {
      private readonly Func<Type, object> _lookup;

      public LookupServiceProvider(Func<Type, object> lookup)
      {
        this._lookup = lookup;
      }

      public object GetService(Type serviceType)
      {
        return this._lookup.Invoke(serviceType);
      }
    }
  }
}
