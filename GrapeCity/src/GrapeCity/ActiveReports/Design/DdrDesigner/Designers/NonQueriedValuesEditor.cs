/*
 * Edits the list of values on the report parameter that the owner page has selected. The mode
 * chosen in the constructor fixes whether these are its valid values (label and value pairs) or
 * its default values (value only). A working copy, _designParameterValues, is rebuilt from that
 * parameter when the control becomes visible, when the selection is reset, or after clearing. The
 * copy is shown in a list view, and the label and value editors are bound to its selected entry.
 * Every edit, add or delete changes the copy first, then writes the whole copy back to the
 * parameter inside a ComponentUpdate scope and refills the list view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  /// <summary>
  /// Serves as the add and delete target of the collection toolbar, which it passes itself to in
  /// InitializeComponent; ItemChanged is raised after each selection change so listeners can
  /// refresh.
  /// </summary>
  internal sealed class NonQueriedValuesEditor : DesignerActionContainer, INonSortableCollectionWithAddEditor
  {
    private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar _toolbar;
    private ListViewEx _parameterValuesListView;
    private AssociatedControlGroup _parameterValuesListGroup;
    private TypedValueEditor _labelEditor;
    private TypedValueEditor _valueEditor;
    private bool _enabled = true;
    /// <summary>
    /// Size.Empty means layout is still pending; DoLayout only does work while it is Empty, and
    /// OnLayout resets it before each pass.
    /// </summary>
    private Size _cachedSize = Size.Empty;
    /// <summary>
    /// Set only while Delete runs, so InitializeListViewControl does not restore the old selected
    /// index and Delete can pick the selection itself.
    /// </summary>
    private bool _deleteInProcess;
    /// <summary>
    /// DoLayout is skipped while this is false, for example during InitializeComponent and during
    /// SetSelectedReportParameter.
    /// </summary>
    private bool _initialized;
    private readonly DesignParameterValues _paramValuesCollection;
    private readonly IDesignerHost _designerHost;
    private readonly ReportParametersListPage _ownerPage;
    /// <summary>
    /// Working copy of the entries; it is replaced on every reload, so entries taken from an
    /// earlier copy are no longer written back.
    /// </summary>
    private DesignParameterValues _designParameterValues;
    private readonly bool _validValuesMode;
    public NonQueriedValuesEditor(
      ReportParametersListPage ralp,
      NonQueriedValuesEditorMode mode)
      : base(ralp.ServiceProvider)
    {
      _ownerPage = ralp;
      _validValuesMode = mode == NonQueriedValuesEditorMode.ValidValues;
      IServiceProvider serviceProvider = ralp.ServiceProvider;
      if (serviceProvider != null)
        _designerHost = serviceProvider.GetService(typeof (IDesignerHost)) as IDesignerHost;
      this.InitializeComponent(serviceProvider);
      // Reloads only when the control turns visible, so values changed elsewhere while it was
      // hidden are picked up.
      this.VisibleChanged += (EventHandler) ((sender, e) =>
      {
        if (!this.Visible)
          return;
        this.SetInitialValues();
      });
    }

    public void ClearParameterValues()
    {
      if (_ownerPage.SelectedReportParameter == null)
        return;
      var pd = _ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
      // The clear is made on the report inside a ComponentUpdate for its ReportParameters property
      // descriptor, the same scope used for every write in this class.
      using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(GetReport(), pd))
      {
        if (_validValuesMode)
          _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();
        else
          _ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();
      }
      // Rebuilds the working copy from the now empty collection so the list view and editors show
      // no entries.
      this.SetInitialValues();
    }

    public void SetSelectedReportParameter()
    {
      _initialized = false;
      this.SetInitialValues();
      _initialized = true;
    }

    private void SetInitialValues()
    {
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this, true))
      {
        // With no parameter selected an empty copy is used, which leaves the list empty and the
        // editors disabled.
        if (_ownerPage.SelectedReportParameter == null)
          _designParameterValues = new DesignParameterValues();
        else
          _designParameterValues = _validValuesMode
            ? new DesignParameterValues(_ownerPage.SelectedReportParameter.ValidValues.ParameterValues)
            : new DesignParameterValues(_ownerPage.SelectedReportParameter.DefaultValue);
        this.InitializeListViewControl();
        this.SetChildEnabledState();
      }
    }

    private void InitializeListViewControl()
    {
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this, true))
      {
        int selectedIndex = -1;
        // Remembers the first selected row so it can be reselected after the items are rebuilt.
        if (_parameterValuesListView.SelectedIndices.Count > 0 && !_deleteInProcess)
          selectedIndex = _parameterValuesListView.SelectedIndices[0];
        _parameterValuesListView.Items.Clear();
        foreach (DesignParameterValue parameterValue in _designParameterValues)
        {
          ListViewItem listViewItem;
          if (_validValuesMode)
            listViewItem = new ListViewItem(new string[2]
            {
              (string) parameterValue.Label,
              (string) parameterValue.Value
            });
          else
            listViewItem = new ListViewItem(new string[1]
            {
              (string) parameterValue.Value
            });
          _parameterValuesListView.Items.Add(listViewItem);
        }
        // The row is reselected only if it still exists; e.g. with index 2 selected and two items
        // after refilling, nothing is selected.
        if (selectedIndex <= -1 || selectedIndex >= _parameterValuesListView.Items.Count)
          return;
        _parameterValuesListView.Items[selectedIndex].Selected = true;
      }
    }

    private Report GetReport()
    {
      // Returns null when the designer root is not a PageReport.
      return (_designerHost.RootComponent as PageReport)?.Report;
    }

    private void UpdateActualCollection()
    {
      // Nothing is written back unless the root is a PageReport and its designer is a
      // ReportDefinitionDesigner.
      if (!(
          _designerHost.RootComponent is PageReport rootComponent) || !(
          ServiceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost service) || !(service.GetDesigner(
        (System.ComponentModel.IComponent) rootComponent) is ReportDefinitionDesigner designer))
        return;
      // When called off the designer's thread, the write is queued with BeginInvoke and runs
      // later, so the list view may be refilled before the parameter is updated.
      if (designer.InvokeRequired)
        designer.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.UpdateActualCollectionInternal));
      else
        this.UpdateActualCollectionInternal();
    }

    private void UpdateActualCollectionInternal()
    {
      if (_ownerPage.SelectedReportParameter == null)
        return;
      var parameterValue = _ownerPage.Properties["ReportParameters"];
      var pd = _ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
      using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(GetReport(), pd))
      {
        if (_validValuesMode)
        {
          // The parameter's collection is replaced wholesale, so its order always matches the
          // working copy and the list view.
          _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();
          foreach (var paramValue in _designParameterValues.GetParameterValues())
            _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Add(paramValue);
        }
        else
        {
          _ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();
          // Default values keep only each Value; any labels in the copy are dropped here.
          foreach (var paramValue in _designParameterValues.GetParameterValues())
            _ownerPage.SelectedReportParameter.DefaultValue.Values.Add(paramValue.Value);
        }
      }
    }

    private DesignParameterValue SelectedParameterValue
    {
      get
      {
        if (_parameterValuesListView.SelectedIndices == null || _parameterValuesListView.SelectedIndices.Count == 0)
          return (DesignParameterValue) null;
        int parameterValuesListView = _parameterValuesListView.SelectedIndices[0];
        // A selected index equal to Count or above is out of range and returns null here.
        if (_designParameterValues == null || _designParameterValues.Count == 0 || parameterValuesListView >= _designParameterValues.Count)
          return (DesignParameterValue) null;
        return parameterValuesListView == -1 && _designParameterValues.Count > 0
          ? _designParameterValues[0]
          : _designParameterValues[parameterValuesListView];
      }
    }

    /// <summary>
    /// Builds the child controls. Both editors start bound to a throwaway DesignParameterValue
    /// until SetChildEnabledState binds them to the selected entry. The Label column is added
    /// before Value, matching the subitem order used in InitializeListViewControl.
    /// </summary>
    private void InitializeComponent(IServiceProvider serviceProvider)
    {
      _initialized = false;
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this, true))
      {
        this.Controls.Clear();
        _toolbar = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar((INonSortableCollectionEditor)this, serviceProvider);
        _parameterValuesListView = new ListViewEx(ServiceProvider);
        _parameterValuesListView.Columns.Clear();
        if (_validValuesMode)
          _parameterValuesListView.Columns.Add("Label");
        _parameterValuesListView.Columns.Add("Value");
        _parameterValuesListView.SelectedIndexChanged += (EventHandler) ((sender, e) => this.OnItemChanged());
        _parameterValuesListView.Height = 95;
        _parameterValuesListGroup = new GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup((Control)_toolbar, (Control)_parameterValuesListView, ServiceProvider);
        DesignParameterValue componentInstance = new DesignParameterValue();
        if (_validValuesMode)
        {
          _labelEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, CommonSmartPanel.Label, (object) componentInstance, "Label");
          _labelEditor.ValueChanged += (EventHandler) ((sender, e) => this.UpdateUI());
        }
        _valueEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, (object) componentInstance, "Value");
        _valueEditor.ValueChanged += (EventHandler) ((sender, e) => this.UpdateUI());
        this.Controls.Clear();
        this.Controls.Add((Control)_parameterValuesListGroup);
        if (_validValuesMode)
          this.Controls.Add((Control)_labelEditor);
        this.Controls.Add((Control)_valueEditor);
        _initialized = true;
        this.OnItemChanged();
      }
    }

    /// <summary>
    /// Runs on every editor value change: writes the copy back to the parameter and refreshes the
    /// row text, unless the owner page is being disposed.
    /// </summary>
    private void UpdateUI()
    {
      if (_ownerPage.Disposing)
        return;
      this.UpdateActualCollection();
      this.InitializeListViewControl();
    }

    public void Delete()
    {
      if (!this.CanDelete)
        return;
      _deleteInProcess = true;
      try
      {
        // CanDelete has already ensured at least one row is selected.
        int selectedIndex = _parameterValuesListView.SelectedIndices[0];
        _designParameterValues.RemoveAt(selectedIndex);
        this.UpdateActualCollection();
        this.InitializeListViewControl();
        // Keeps a sensible selection after removal: with three items, deleting index 2 selects the
        // new last item (index 1), while deleting index 0 selects the item that moved into index
        // 0.
        if (_parameterValuesListView.Items.Count > 0 && selectedIndex >= _parameterValuesListView.Items.Count)
          this.SelectNewItem(_parameterValuesListView.Items.Count - 1);
        else if (_parameterValuesListView.Items.Count > 0)
          this.SelectNewItem(selectedIndex);
        this.OnItemChanged();
      }
      finally
      {
        _deleteInProcess = false;
      }
    }

    private void SelectNewItem(int selIndex)
    {
      // Focuses the list first, then selects the row by index, which must be within Items.
      _parameterValuesListView.Focus();
      _parameterValuesListView.Items[selIndex].Selected = true;
    }

    public bool CanDelete
    {
      get
      {
        if (_parameterValuesListView != null)
        {
          var selectedIndices = _parameterValuesListView.SelectedIndices;
          if (selectedIndices != null)
            return selectedIndices.Count > 0;
        }
        return false;
      }
    }

    public System.Collections.ICollection GetEntries()
    {
      // Returns the working copy, not the parameter's own collection.
      return (System.Collections.ICollection) _designParameterValues;
    }

    public event EventHandler ItemChanged;

    public void AddItem()
    {
      // Appends a blank entry, writes it back, then selects it as the last row and focuses the
      // value editor for typing.
      _designParameterValues.AddNew();
      this.UpdateActualCollection();
      this.InitializeListViewControl();
      this.SelectNewItem(_parameterValuesListView.Items.Count - 1);
      this.OnItemChanged();
      _valueEditor.Focus();
    }

    private void OnItemChanged()
    {
      this.SetChildEnabledState();
      this.ItemChanged?.Invoke((object) this, new EventArgs());
    }

    private void SetChildEnabledState()
    {
      // With no valid selection both editors are disabled and rebound to a new blank value, so
      // stray edits reach no entry.
      bool flag = this.SelectedParameterValue != null;
      object component = flag ? (object) this.SelectedParameterValue : (object) new DesignParameterValue();
      this.SuspendLayout();
      if (_validValuesMode)
      {
        _labelEditor.Enabled = flag;
        _labelEditor.ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(component, "Label");
      }
      _valueEditor.Enabled = flag;
      _valueEditor.ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(component, "Value");
      this.ResumeLayout();
    }

    public override Size GetDesiredSize(Size availableSize)
    {
      // The desired height ends at the bottom of the value editor, the last control stacked by
      // DoLayout.
      return new Size(availableSize.Width, _valueEditor.Bottom);
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout(levent);
      // Clearing the cache forces DoLayout to recompute bounds on this pass.
      _cachedSize = Size.Empty;
      this.DoLayout();
    }

    private void DoLayout()
    {
      if (!_initialized || !(_cachedSize == Size.Empty))
        return;
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this, true))
      {
        int indention = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetIndention(this.ControlRendering, (Control)_parameterValuesListGroup);
        // The list group spans the client width minus the indent on both sides; only its width is
        // changed.
        _parameterValuesListGroup.SetBounds(indention, 0, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Width);
        if (_validValuesMode)
          _parameterValuesListView.Columns[0].Width = _parameterValuesListView.Columns[1].Width = _parameterValuesListView.Width / 2;
        else
          _parameterValuesListView.Columns[0].Width = _parameterValuesListView.Width;
        int num = _validValuesMode ? GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap(this.ControlRendering, (Control)_parameterValuesListGroup, (Control)_labelEditor) : GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap(this.ControlRendering, (Control)_parameterValuesListGroup, (Control)_valueEditor);
        // Controls are stacked top to bottom with renderer-defined gaps: list group, then label
        // editor (valid-values mode only), then value editor.
        int y = _parameterValuesListGroup.Bottom + num;
        if (_validValuesMode)
        {
          _labelEditor.SetBounds(indention, y, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Location | BoundsSpecified.Width);
          y = _labelEditor.Bottom + GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap(this.ControlRendering, (Control)_labelEditor, (Control)_valueEditor);
        }
        _valueEditor.SetBounds(indention, y, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Location | BoundsSpecified.Width);
        // Storing a non-empty size marks the layout as done until the next OnLayout.
        _cachedSize = new Size(this.ClientSize.Width, _valueEditor.Bottom);
      }
    }
  }
}
