/*
 * Shows a data set's query parameters as a two-column list (name, value) with a toolbar for adding
 * and deleting, plus name and value editors bound to the selected row. The parameters themselves
 * live in Designer.Parameters. Loading, merging, adding, deleting and editing all change that
 * collection through its notify methods, and InitializeListViewControl then rebuilds the list from
 * it while trying to keep the previous selection. Selection changes go through OnItemChanged,
 * which rebinds and enables or disables the editors and raises ItemChanged. Layout stacks the list
 * group and the two editors vertically and caches the resulting size until the next layout pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using QueryParameter = GrapeCity.ActiveReports.PageReportModel.QueryParameter;
using IDataSet = GrapeCity.ActiveReports.PageReportModel.IDataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal sealed class DataSetParametersPage : DataSetBasePageWithSchemaUpdate, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, ILayoutElement
    {
        private CollectionToolbar _toolbar;
        private ListViewEx _parametersListView;
        private AssociatedControlGroup _parametersListGroup;

        private TypedValueEditor _nameEditor;
        private TypedValueEditor _valueEditor;

        /// <summary>
        /// Set to true only once every control exists; DoLayout does nothing while it is false.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// While true, InitializeListViewControl does not restore the old selection index, so
        /// Delete can choose the next selection itself.
        /// </summary>
        private bool _deleteInProcess;

        /// <summary>
        /// Backing delegate for ItemChanged; the event accessors update it with compare-exchange
        /// loops.
        /// </summary>
        private EventHandler _itemChanged;
        /// <summary>
        /// Size.Empty means layout must be redone. DoLayout fills this in and skips its work while
        /// it is non-empty, and OnLayout resets it.
        /// </summary>
        private Size _cachedSize = Size.Empty;

        public DataSetParametersPage(IServiceProvider serviceProvider, IDataSet dataSet) : base(serviceProvider, dataSet, "Parameters_Panel")
        {
            InitializeComponents();
            InitializeListViewControl();
        }

        /// <summary>
        /// Replaces the whole designer collection with wrappers around the given parameters, so an
        /// empty input simply clears it; a null input throws at parameters.Count.
        /// </summary>
        public void LoadQueryParameters(ICollection<QueryParameter> parameters)
        {
            if (Designer.Parameters.Count > 0)
            {
                Designer.Parameters.ClearWithNotify();
            }
            if (parameters.Count > 0)
            {
                Designer.Parameters.AddRangeWithNotify(parameters.Select(parameter => new DataSetDesigner.DesignParameter(parameter)));
            }
            // From a non-UI thread the rebuild is posted to the UI thread, and this method returns
            // before the list shows the change.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(InitializeListViewControl));
                return;
            }
            InitializeListViewControl();
        }

        /// <summary>
        /// Merges rather than replaces: each data parameter becomes a query parameter carrying only
        /// its name, and any name for which ParameterExists returns true is skipped, leaving that
        /// entry's value untouched.
        /// </summary>
        public void AddDataParameters(ICollection<IDataParameter> parameters)
        {
            if (parameters.Count > 0)
            {
                parameters.Select(dataParameter => new QueryParameter { Name = dataParameter.ParameterName })
                    .Select((queryParameter => new DataSetDesigner.DesignParameter(queryParameter)))
                    .Where(designParameter => !Designer.Parameters.ParameterExists(designParameter.Name))
                    .ForEach(designParameter => Designer.Parameters.AddWithNotify(new DataSetDesigner.DesignParameterDesigner(designParameter)));
            }
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(InitializeListViewControl));
                return;
            }
            InitializeListViewControl();
        }

        /// <summary>
        /// Builds the controls once from the constructor. The editors start out bound to a
        /// placeholder parameter, and the closing OnItemChanged disables them because no row is
        /// selected yet.
        /// </summary>
        private void InitializeComponents()
        {
            _initialized = false;
            _toolbar = new CollectionToolbar(this, Resources.DataSetSmartPanel.DataSetParameters, ServiceProvider);

            _parametersListView = new ListViewEx(ServiceProvider);
            _parametersListView.Columns.Clear();
            _parametersListView.Columns.Add(Resources.DataSetSmartPanel.Name);
            _parametersListView.Columns.Add(Resources.DataSetSmartPanel.Value);
            // Every selection change rebinds the editors to the newly selected parameter.
            _parametersListView.SelectedIndexChanged += (a, b) => OnItemChanged();

            _parametersListGroup = new AssociatedControlGroup(_toolbar, _parametersListView, ServiceProvider);
            _parametersListGroup.BorderStyle = BorderStyle.FixedSingle;

            var editingObject = new DataSetDesigner.DesignParameterDesigner();
            _nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.Name, editingObject, "Name");
            _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.ValueLabel, editingObject, "Value");
            // Any edit rebuilds the list so the row shows the new name or value.
            _nameEditor.ValueChanged += (a, b) => UpdateUI();
            _valueEditor.ValueChanged += (a, b) => UpdateUI();

            // Children are added in the same top-to-bottom order that DoLayout stacks them in.
            Controls.Clear();
            Controls.Add(_parametersListGroup);
            Controls.Add(_nameEditor);
            Controls.Add(_valueEditor);
            _initialized = true;
            OnItemChanged();
        }

        private void UpdateUI()
        {
            if (Disposing)
                return;

            InitializeListViewControl();
        }

        /// <summary>
        /// Rebuilds every row from Designer.Parameters in collection order and reselects the first
        /// previously selected index if it still exists. For example, if row 3 was selected and
        /// only 3 rows remain (indices 0–2), nothing is reselected.
        /// </summary>
        private void InitializeListViewControl()
        {
            int selectedIndex = -1;

            if (_parametersListView.SelectedIndices.Count > 0 && !_deleteInProcess)
            {
                selectedIndex = _parametersListView.SelectedIndices[0];
            }

            _parametersListView.Items.Clear();

            foreach (DataSetDesigner.DesignParameterDesigner parameter in Designer.Parameters)
            {
                ListViewItem item = new ListViewItem(new string[]{parameter.Name, (string) parameter.Value});
                _parametersListView.Items.Add(item);
            }

            if (selectedIndex > -1 && _parametersListView.Items.Count > selectedIndex)
            {
                _parametersListView.Items[selectedIndex].Selected = true;
            }
        }

        private void OnItemChanged()
        {
            SetChildEnabledState();
            if (_itemChanged != null)
            {
                _itemChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Maps the first selected row to the same position in Designer.Parameters, which holds
        /// because rows are built in collection order. Returns null when nothing is selected or the
        /// index lies past the end of the collection.
        /// </summary>
        private DataSetDesigner.DesignParameterDesigner SelectedParameter
        {
            get
            {
                if (_parametersListView.SelectedIndices == null || _parametersListView.SelectedIndices.Count == 0)
                {
                    return null;
                }
                int index = _parametersListView.SelectedIndices[0];
                if (Designer.Parameters.Count == 0 || index >= Designer.Parameters.Count)
                {
                    return null;
                }
                if (index == -1 && Designer.Parameters.Count > 0)
                {
                    return Designer.Parameters[0];
                }
                return Designer.Parameters[index];
            }
        }

        /// <summary>
        /// Points both editors at the selected parameter and enables them, or disables them when
        /// nothing is selected.
        /// </summary>
        private void SetChildEnabledState()
        {
            bool enableChilds = (SelectedParameter != null);
            // With no selection, the editors get a throwaway blank parameter so they never edit a
            // real entry.
            object editingObject = enableChilds ? (object) SelectedParameter : new DataSetDesigner.DesignParameterDesigner();

            SuspendLayout();
            _nameEditor.Enabled = _valueEditor.Enabled = enableChilds;
            _nameEditor.ComponentProperty = ComponentProperty.Create(editingObject, "Name");
            _valueEditor.ComponentProperty = ComponentProperty.Create(editingObject, "Value");
            ResumeLayout();
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DatasetSPParametersContext; }
        }

        /// <summary>
        /// The page stays disabled while a schema update is running, and OnUpdateStopped re-enables
        /// it.
        /// </summary>
        protected override void OnUpdateStarted()
        {
            Enabled = false;
        }

        protected override void OnUpdateStopped()
        {
            Enabled = true;
        }

        #region Implement INonSortableCollectionEditor
        /// <summary>
        /// Removes the selected parameter, then selects the row now at the same position, or the
        /// new last row if the deleted row was last. Example: with 3 rows, deleting index 2 leaves
        /// 2 rows, and since 2 &gt;= 2, index 1 is selected; deleting index 0 selects the former
        /// second row. Deleting the only row leaves nothing selected.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }
            // Stops the rebuild below from reselecting a stale index before this method picks the
            // neighbour.
            _deleteInProcess = true;
            try
            {
                int index = _parametersListView.SelectedIndices[0];
                DataSetDesigner.DesignParameterDesigner parameter = Designer.Parameters[index];
                Designer.Parameters.RemoveWithNotify(parameter);
                InitializeListViewControl();
                if (_parametersListView.Items.Count > 0 && index >= _parametersListView.Items.Count)
                {
                    SelectNewItem(_parametersListView.Items.Count - 1);
                }
                else if (_parametersListView.Items.Count > 0)
                {
                    SelectNewItem(index);
                }
                OnItemChanged();
            }
            finally
            {
                // Cleared in finally so a failed removal does not leave selection restoring
                // switched off.
                _deleteInProcess = false;
            }
        }

        /// <summary>
        /// Focuses the list first so the selection is visible. Setting Selected fires
        /// SelectedIndexChanged, which runs OnItemChanged.
        /// </summary>
        private void SelectNewItem(int index)
        {
            _parametersListView.Focus();
            _parametersListView.Items[index].Selected = true;
        }

        /// <summary>
        /// Deleting is allowed only while a row is selected.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (_parametersListView != null)
                {
                    if (_parametersListView.SelectedIndices != null)
                    {
                        return _parametersListView.SelectedIndices.Count > 0;
                    }
                }
                return false;
            }
        }
        #endregion

        #region Implement ICollectionEditor

        /// <summary>
        /// Returns the designer's collection object itself, not a snapshot.
        /// </summary>
        public ICollection GetEntries()
        {
            return Designer.Parameters;
        }

        /// <summary>
        /// Lock-free add and remove: each reads the current delegate, builds the combined or
        /// reduced delegate, and swaps it in only if the field is unchanged, retrying when another
        /// thread changed it in between.
        /// </summary>
        public event EventHandler ItemChanged
        {
            add
            {
                EventHandler handler = _itemChanged;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _itemChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
            remove
            {
                EventHandler handler = _itemChanged;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _itemChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
        }

        #endregion

        #region INonSortableCollectionWithAddEditor Members

        /// <summary>
        /// See <see cref="INonSortableCollectionWithAddEditor">
        /// INonSortableCollectionWithAddEditor</see> for details.
        /// </summary>
        public void AddItem()
        {
            // Appends a default parameter, rebuilds the rows and selects the last row.
            Designer.Parameters.AddWithNotify();
            InitializeListViewControl();
            SelectNewItem(_parametersListView.Items.Count - 1);
            OnItemChanged();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Layout is skipped while the data set has no query parameter collection; otherwise the
        /// cached size is cleared so DoLayout recomputes it.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (DataSet == null || DataSet.Query == null || DataSet.Query.QueryParameters == null)
            {
                return;
            }
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Sets only widths and tops; each child keeps its own height, and the next top is the
        /// previous control's bottom plus the gap LayoutUtils gives for that pair.
        /// </summary>
        private void DoLayout()
        {

            if (!_initialized || _cachedSize != Size.Empty)
            {
                return;
            }
            using (new SuspendLayoutTransaction(this, true))
            {
                int indention = LayoutUtils.GetIndention(ControlRendering, _parametersListGroup);
                // Both sides are indented, so the width is ClientSize.Width minus twice the
                // indent; for example, 300 wide with an 8-pixel indent gives 284.
                _parametersListGroup.SetBounds(indention, 0, ClientSize.Width - (indention << 1), 0, BoundsSpecified.Width);
                // Each of the two columns gets half of the list view's width.
                _parametersListView.Columns[0].Width = _parametersListView.Columns[1].Width = _parametersListView.Width/2;
                int gap = LayoutUtils.GetGap(ControlRendering, _parametersListGroup, _nameEditor);

                int top = _parametersListGroup.Bottom + gap;
                _nameEditor.SetBounds(indention, top, ClientSize.Width - (indention << 1), 0, BoundsSpecified.Width);
                top = _nameEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _nameEditor, _valueEditor);
                _valueEditor.SetBounds(indention, top, ClientSize.Width - (indention << 1), 0, BoundsSpecified.Width);
                // The cached height ends at the bottom of the value editor, the lowest control.
                _cachedSize = new Size(ClientSize.Width, _valueEditor.Bottom);
            }
        }

        #endregion

        #region ILayoutElement Members

        /// <summary>
        /// See <see cref="ILayoutElement">ILayoutElement</see> for details.
        /// </summary>
        public Size GetDesiredSize(Size hint)
        {
            // Takes the width from the hint and the height from the value editor's current bottom,
            // so the result reflects the most recent layout pass.
            return new Size(hint.Width, _valueEditor.Bottom);
        }

        #endregion
    }
}
