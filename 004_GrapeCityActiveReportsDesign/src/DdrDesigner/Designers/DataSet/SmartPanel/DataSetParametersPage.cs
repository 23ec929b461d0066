/*
 * Shows a data set's query parameters as a two-column name/value list, with a toolbar for adding
 * and deleting and two editors bound to the selected parameter. The parameters live in
 * Designer.Parameters, and every change goes through its *WithNotify methods. After each change,
 * InitializeListViewControl rebuilds the rows from that collection in the same order. Selection
 * changes go through OnItemChanged, which rebinds the editors and raises ItemChanged. Layout is
 * computed once and cached in _cachedSize until OnLayout clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
  internal sealed partial class DataSetParametersPage : DataSetBasePageWithSchemaUpdate, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, ILayoutElement
  {
    public DataSetParametersPage(IServiceProvider serviceProvider, IDataSet dataSet) : base(serviceProvider, dataSet, "Parameters_Panel")
    {
      // An empty cached size lets the first DoLayout call run, because DoLayout returns early
      // whenever the cache holds a size.
      this._cachedSize = Size.Empty;
      // InitializeComponents must come first, since InitializeListViewControl reads the list view
      // created there.
      this.InitializeComponents();
      this.InitializeListViewControl();
    }

    /// <summary>
    /// Replaces rather than merges: the existing parameters are cleared and each query parameter is
    /// wrapped, so no duplicate-name filtering happens here.
    /// </summary>
    public void LoadQueryParameters(ICollection<QueryParameter> queryparameters)
    {
      if (this.Designer.Parameters.Count > 0)
      {
        this.Designer.Parameters.ClearWithNotify();
      }
      if (queryparameters.Count > 0)
      {
        this.Designer.Parameters.AddRangeWithNotify(queryparameters.Select<QueryParameter, DataSetDesigner.DesignParameter>((Func<QueryParameter, DataSetDesigner.DesignParameter>) (parameter => new DataSetDesigner.DesignParameter(parameter))));
      }
      // Rebuilding touches the ListView, so calls from another thread are marshalled to the UI
      // thread with BeginInvoke. That call is asynchronous, so the rows may not reflect the new
      // parameters yet when this method returns.
      if (this.InvokeRequired)
      {
        this.BeginInvoke((Delegate) new MethodInvoker(this.InitializeListViewControl));
      }
      else
      {
        this.InitializeListViewControl();
      }
    }

    /// <summary>
    /// Merges rather than replaces: each incoming parameter becomes a QueryParameter carrying only
    /// its ParameterName, and is added only if no parameter with that name exists. For example,
    /// with existing {A} and incoming {A, B}, only B is added.
    /// </summary>
    public void AddDataParameters(ICollection<IDataParameter> parameters)
    {
      if (parameters.Count > 0)
      {
        CollectionHelper.ForEach<DataSetDesigner.DesignParameter>(parameters.Select<IDataParameter, QueryParameter>((Func<IDataParameter, QueryParameter>) (param => new QueryParameter {
          Name = param.ParameterName
        })).Select<QueryParameter, DataSetDesigner.DesignParameter>((Func<QueryParameter, DataSetDesigner.DesignParameter>) (param => new DataSetDesigner.DesignParameter(param))).Where<DataSetDesigner.DesignParameter>((Func<DataSetDesigner.DesignParameter, bool>) (dp => !this.Designer.Parameters.ParameterExists(dp.Name))), (Action<DataSetDesigner.DesignParameter>) (designParam => this.Designer.Parameters.AddWithNotify(new DataSetDesigner.DesignParameterDesigner(designParam))));
      }
      if (this.InvokeRequired)
      {
        this.BeginInvoke((Delegate) new MethodInvoker(this.InitializeListViewControl));
      }
      else
      {
        this.InitializeListViewControl();
      }
    }

    private void InitializeComponents()
    {
      // Kept false while the controls are being built, so DoLayout ignores layout requests until
      // every child exists.
      this._initialized = false;
      this._toolbar = new Services.UI.DesignerActionUI.Controls.CollectionToolbar((INonSortableCollectionEditor) this, global::GrapeCity.ActiveReports.Design.Resources.DataSetSmartPanel.DataSetParameters, this.ServiceProvider);
      this._parametersListView = new ListViewEx(this.ServiceProvider);
      this._parametersListView.Columns.Clear();
      this._parametersListView.Columns.Add(Resources.DataSetSmartPanel.Name);
      this._parametersListView.Columns.Add(Resources.DataSetSmartPanel.Value);
      this._parametersListView.SelectedIndexChanged += (EventHandler) ((_param1, _param2) => this.OnItemChanged());
      this._parametersListGroup = new AssociatedControlGroup((Control) this._toolbar, (Control) this._parametersListView, this.ServiceProvider);
      this._parametersListGroup.BorderStyle = BorderStyle.FixedSingle;
      // A throwaway parameter gives both editors a target before any row is selected;
      // SetChildEnabledState rebinds them later.
      DataSetDesigner.DesignParameterDesigner o = new DataSetDesigner.DesignParameterDesigner();
      this._nameEditor = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.Name, (object) o, "Name");
      this._valueEditor = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.ValueLabel, (object) o, "Value");
      // Any edit in either editor rebuilds the list, so the row text follows the edited parameter.
      this._nameEditor.ValueChanged += (EventHandler) ((_param1, _param2) => this.UpdateUI());
      this._nameEditor.Validating += new CancelEventHandler(this.ParameterNameEditor_Validating);
      this._valueEditor.ValueChanged += (EventHandler) ((_param1, _param2) => this.UpdateUI());
      this.Controls.Clear();
      this.Controls.Add((Control) this._parametersListGroup);
      this.Controls.Add((Control) this._nameEditor);
      this.Controls.Add((Control) this._valueEditor);
      this._initialized = true;
      // Runs once with nothing selected, which disables the editors.
      this.OnItemChanged();
    }

    private void ParameterNameEditor_Validating(object sender, CancelEventArgs e)
    {
      // The name is rejected when two or more parameters match case-insensitively. For example,
      // "id" and "ID" give a count of 2, so validation is cancelled and an error is shown on the
      // name editor.
      if (((IEnumerable<DataSetDesigner.DesignParameterDesigner>) this.Designer.Parameters).Where<DataSetDesigner.DesignParameterDesigner>((Func<DataSetDesigner.DesignParameterDesigner, bool>) (param => param.Name.Equals(this._nameEditor.Value.ToString(), StringComparison.OrdinalIgnoreCase))).Count<DataSetDesigner.DesignParameterDesigner>() >= 2)
      {
        e.Cancel = true;
        this.UserMessageProvider.SetMessage(new UserMessage(MessageKind.Error, string.Format(CommonResources.NameAlreadyExists, (object) this._nameEditor.Value.ToString()), this._nameEditor.EditControl.Control));
      }
    }

    private void UpdateUI()
    {
      // Skips the rebuild while the control is being disposed.
      if (this.Disposing)
      {
        return;
      }
      this.InitializeListViewControl();
    }

    private void InitializeListViewControl()
    {
      // Remembers the first selected row so it can be reselected after the rows are recreated.
      // During a delete the old index is not kept, because Delete chooses the new selection
      // itself.
      int num = -1;
      if (this._parametersListView.SelectedIndices.Count > 0 && !this._deleteInProcess)
      {
        num = this._parametersListView.SelectedIndices[0];
      }
      this._parametersListView.Items.Clear();
      foreach (DataSetDesigner.DesignParameterDesigner parameter in (IEnumerable<DataSetDesigner.DesignParameterDesigner>) this.Designer.Parameters)
      {
        ListViewItem listViewItem = new ListViewItem(new string[2]
        {
          parameter.Name,
          (string) parameter.Value
        });
        this._parametersListView.Items.Add(listViewItem);
      }
      // The index is restored only if it still fits. For example, if row 3 was selected and only 3
      // rows remain, nothing is selected.
      if (num <= -1 || this._parametersListView.Items.Count <= num)
      {
        return;
      }
      this._parametersListView.Items[num].Selected = true;
    }

    private void OnItemChanged()
    {
      this.SetChildEnabledState();
      if (this.ItemChanged == null)
        return;
      this.ItemChanged((object) this, new EventArgs());
    }

    private DataSetDesigner.DesignParameterDesigner SelectedParameter
    {
      get
      {
        // Relies on the rows mirroring Designer.Parameters one-to-one in order, so a row index is
        // used directly as a collection index.
        if (this._parametersListView.SelectedIndices == null || this._parametersListView.SelectedIndices.Count == 0)
        {
          return (DataSetDesigner.DesignParameterDesigner) null;
        }
        int selectedIndex = this._parametersListView.SelectedIndices[0];
        if (this.Designer.Parameters.Count == 0 || selectedIndex >= this.Designer.Parameters.Count)
        {
          return (DataSetDesigner.DesignParameterDesigner) null;
        }
        // An index equal to Count is also rejected by the check above.
        return selectedIndex == -1 && this.Designer.Parameters.Count > 0 ? this.Designer.Parameters[0] : this.Designer.Parameters[selectedIndex];
      }
    }

    /// <summary>
    /// With no selection, the editors are disabled and bound to a fresh parameter, so they show
    /// empty values instead of stale ones.
    /// </summary>
    private void SetChildEnabledState()
    {
      bool flag = this.SelectedParameter != null;
      object obj = flag ? (object) this.SelectedParameter : (object) new DataSetDesigner.DesignParameterDesigner();
      // Suspending layout groups the enable change and both rebindings into a single layout pass.
      this.SuspendLayout();
      this._nameEditor.Enabled = this._valueEditor.Enabled = flag;
      this._nameEditor.ComponentProperty = ComponentProperty.Create(obj, "Name");
      this._valueEditor.ComponentProperty = ComponentProperty.Create(obj, "Value");
      this.ResumeLayout();
    }

    public override Guid UserContext => SmartPanelContexts.DatasetSPParametersContext;

    /// <summary>
    /// The page stays disabled from OnUpdateStarted until OnUpdateStopped.
    /// </summary>
    protected override void OnUpdateStarted() => this.Enabled = false;

    protected override void OnUpdateStopped() => this.Enabled = true;

    public void Delete()
    {
      // Delete reads SelectedIndices[0], so it relies on CanDelete to guarantee that a row is
      // selected.
      if (!this.CanDelete)
      {
        return;
      }
      this._deleteInProcess = true;
      try
      {
        int selectedIndex = this._parametersListView.SelectedIndices[0];
        DataSetDesigner.DesignParameterDesigner parameter = this.Designer.Parameters[selectedIndex];
        this.Designer.Parameters.RemoveWithNotify(parameter);
        this.InitializeListViewControl();
        // The selection moves to the row now at the same index, or to the last row if the deleted
        // row was last. For example, deleting index 2 of 3 leaves 2 rows and selects index 1,
        // while deleting index 0 selects the former second row.
        if (this._parametersListView.Items.Count > 0 && selectedIndex >= this._parametersListView.Items.Count)
        {
          this.SelectNewItem(this._parametersListView.Items.Count - 1);
        }
        else if (this._parametersListView.Items.Count > 0)
        {
          this.SelectNewItem(selectedIndex);
        }
        this.OnItemChanged();
      }
      finally
      {
        // Reset in finally so a failed removal does not leave later rebuilds ignoring the
        // selection.
        this._deleteInProcess = false;
      }
    }

    /// <summary>
    /// Callers pass an index that is already known to be in range.
    /// </summary>
    private void SelectNewItem(int index)
    {
      this._parametersListView.Focus();
      this._parametersListView.Items[index].Selected = true;
    }

    public bool CanDelete => this._parametersListView != null && this._parametersListView.SelectedIndices != null && this._parametersListView.SelectedIndices.Count > 0;

    /// <summary>
    /// Exposes the live designer collection rather than the list rows.
    /// </summary>
    public ICollection GetEntries() => this.Designer.Parameters;

    public event EventHandler ItemChanged;

    public void AddItem()
    {
      // Appends a default parameter, then rebuilds the rows so the new one appears last and can be
      // selected.
      this.Designer.Parameters.AddWithNotify();
      this.InitializeListViewControl();
      this.SelectNewItem(this._parametersListView.Items.Count - 1);
      this.OnItemChanged();
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout(levent);
      // Layout is recomputed only when the data set has a query with a parameter collection;
      // otherwise the previous bounds and cache stay as they are.
      if (this.DataSet == null || this.DataSet.Query == null || this.DataSet.Query.QueryParameters == null)
      {
        return;
      }
      this._cachedSize = Size.Empty;
      this.DoLayout();
    }

    /// <summary>
    /// Stacks the list group, name editor and value editor vertically, with the indention as a
    /// margin on both sides and the rendering gaps between them. Only the width is set
    /// (BoundsSpecified.Width), so each control keeps its own height.
    /// </summary>
    private void DoLayout()
    {
      if (!this._initialized || this._cachedSize != Size.Empty)
      {
        return;
      }
      using (new SuspendLayoutTransaction((Control) this, true))
      {
        int indention = LayoutUtils.GetIndention(this.ControlRendering, (Control) this._parametersListGroup);
        this._parametersListGroup.SetBounds(indention, 0, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Width);
        // The two columns split the list width evenly.
        this._parametersListView.Columns[0].Width = this._parametersListView.Columns[1].Width = this._parametersListView.Width / 2;
        int y = this._parametersListGroup.Bottom + LayoutUtils.GetGap(this.ControlRendering, (Control) this._parametersListGroup, (Control) this._nameEditor);
        this._nameEditor.SetBounds(indention, y, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Width);
        this._valueEditor.SetBounds(indention, this._nameEditor.Bottom + LayoutUtils.GetGap(this.ControlRendering, (Control) this._nameEditor, (Control) this._valueEditor), this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Width);
        // The cached size records the width and the bottom edge of the value editor, and blocks
        // further layout until OnLayout clears it.
        this._cachedSize = new Size(this.ClientSize.Width, this._valueEditor.Bottom);
      }
    }

    /// <summary>
    /// The desired height is the bottom of the value editor; the proposed width is accepted
    /// unchanged.
    /// </summary>
    public Size GetDesiredSize(Size proposedSize) => new Size(proposedSize.Width, this._valueEditor.Bottom);
  }
}
