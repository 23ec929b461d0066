/*
 * Edits the values of the report parameter selected on the owner page: either valid values (label
 * and value pairs) or default values (values only), chosen by _validValuesMode. Edits go to a
 * working copy in _designParameterValues. Add, delete and changes in the typed editors update the
 * copy. UpdateActualCollection then writes the whole copy back into the parameter inside a
 * ComponentUpdate, and InitializeListViewControl rebuilds the list rows from the copy.
 * SetInitialValues goes the other way, reloading the copy from the parameter. SetChildEnabledState
 * binds and enables the editors according to the selected row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class NonQueriedValuesEditor : DesignerActionContainer, INonSortableCollectionWithAddEditor
    {
        /// <summary>
        /// Clears the live collection directly inside a ComponentUpdate on the ReportParameters
        /// property, then reloads the copy so the list and editors show the empty state.
        /// </summary>
        public void ClearParameterValues()
        {
            if (_ownerPage.SelectedReportParameter == null)
                return;
            var prop=_ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
            using (new ComponentUpdate(GetReport(), prop))
            {
                if (_validValuesMode)
                {
                    _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();
                }
                else
                {
                    _ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();
                }
            }
            SetInitialValues();
        }

        /// <summary>
        /// Clears _initialized during the reload so that DoLayout skips layout while controls are
        /// being refilled.
        /// </summary>
        public void SetSelectedReportParameter()
        {
            _initialized = false;
            SetInitialValues();
            _initialized = true;
        }

        /// <summary>
        /// With no selected parameter the copy is empty, so the list clears and the editors end up
        /// disabled.
        /// </summary>
        private void SetInitialValues()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                if (_ownerPage.SelectedReportParameter == null)
                {
                    _designParameterValues = new DesignParameterValues();
                }
                else
                {
                    
                    if (_validValuesMode)
                    {
                        _designParameterValues = new DesignParameterValues(_ownerPage.SelectedReportParameter.ValidValues.ParameterValues);
                    }
                    else
                    {
                        _designParameterValues =
                            new DesignParameterValues(_ownerPage.SelectedReportParameter.DefaultValue);
                    }
                }
                InitializeListViewControl();
                SetChildEnabledState();
            }
        }

        private void InitializeListViewControl()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // Remembers the first selected row so it can be reselected after the rebuild. This
                // is skipped during Delete, which chooses the selection itself.
                int selectedIndices = -1;
                if (_parameterValuesListView.SelectedIndices.Count > 0 && !_deleteInProcess)
                {
                    selectedIndices = _parameterValuesListView.SelectedIndices[0];
                }
                _parameterValuesListView.Items.Clear();
                foreach (DesignParameterValue value in _designParameterValues)
                {
                    ListViewItem viewItem;
                    // Valid-values rows have two cells in the same order as the Label and Value
                    // columns created in InitializeComponent.
                    if (_validValuesMode)
                        viewItem = new ListViewItem(new string[]
                        {
                            (string)value.Label,
                            (string)value.Value
                        });
                    else
                        viewItem = new ListViewItem(new string[] { (string)value.Value });
                    _parameterValuesListView.Items.Add(viewItem);
                }
                // The old row is restored only if it still exists; for example, row 3 is not
                // restored when the rebuilt list has 3 items.
                if (selectedIndices > -1 && selectedIndices < _parameterValuesListView.Items.Count)
                {
                    _parameterValuesListView.Items[selectedIndices].Selected = true;
                }
            }
        }

        private Report GetReport()
        {
            var report = _designerHost.RootComponent as PageReport;
            return report?.Report;
        }

        /// <summary>
        /// Does nothing without a designer host or a PageReport root. When the report designer
        /// control needs an invoke, the write is posted with BeginInvoke and runs later, after the
        /// caller has already rebuilt the list.
        /// </summary>
        private void UpdateActualCollection()
        {
            PageReport report=_designerHost.RootComponent as PageReport;
            var host=ServiceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
            if (host!=null&&report != null)
            {
                var reportDesigner = host.GetDesigner(report) as ReportDefinitionDesigner;
                if (reportDesigner != null)
                {
                    if (reportDesigner.InvokeRequired)
                    {
                        reportDesigner.BeginInvoke(new MethodInvoker(UpdateActualCollectionInternal));
                        return;
                    }
                    else
                    {
                        UpdateActualCollectionInternal();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole live collection with the copy, clearing it and then adding each
        /// entry. Default-value mode keeps only each entry's Value.
        /// </summary>
        private void UpdateActualCollectionInternal()
        {
            if (_ownerPage.SelectedReportParameter == null)
                return;
            var rpProps = _ownerPage.Properties["ReportParameters"];
            var prop = _ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
            using (new ComponentUpdate(GetReport(), prop))
            {
                if (_validValuesMode)
                {
                    _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();

                    foreach (var parameter in _designParameterValues.GetParameterValues())
                    {
                        _ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Add(parameter);
                    }
                }
                else
                {
                    _ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();

                    foreach (var parameter in _designParameterValues.GetParameterValues())
                    {
                        _ownerPage.SelectedReportParameter.DefaultValue.Values.Add(parameter.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Rows are built in copy order, so the first selected row index is also the index into the
        /// copy. Returns null with no selection or an empty copy.
        /// </summary>
        private DesignParameterValue SelectedParameterValue
        {
            get
            {
                if (_parameterValuesListView.SelectedIndices == null || _parameterValuesListView.SelectedIndices.Count == 0)
                    return null;
                var index = _parameterValuesListView.SelectedIndices[0];
                if (_designParameterValues == null || _designParameterValues.Count == 0 || index > _designParameterValues.Count)
                    return null;
                if (index == -1 && _designParameterValues.Count > 0)
                {
                    return _designParameterValues[0];
                }
                return _designParameterValues[index];
            }
        }

        /// <summary>
        /// The Label column and the label editor exist only in valid-values mode, which is why
        /// later code checks _validValuesMode before touching them. Any ValueChanged in either
        /// editor triggers UpdateUI.
        /// </summary>
        private void InitializeComponent(IServiceProvider serviceProvider)
        {
            _initialized = false;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                _toolbar = new CollectionToolbar(this, serviceProvider);
                _parameterValuesListView = new ListViewEx(ServiceProvider);
                _parameterValuesListView.Columns.Clear();
                if (_validValuesMode)
                {
                    _parameterValuesListView.Columns.Add("Label");
                }
                _parameterValuesListView.Columns.Add("Value");

                _parameterValuesListView.SelectedIndexChanged += (d, b) => { OnItemChanged(); };
                _parameterValuesListView.Height = 95;
                _parameterValuesListGroup = new AssociatedControlGroup(_toolbar, _parameterValuesListView,
                    ServiceProvider);
                var template = new DesignParameterValue();
                if (_validValuesMode)
                {
                    _labelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Label, template, "Label");
                    _labelEditor.ValueChanged += (e, b) => { UpdateUI(); };
                }
                _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, template, "Value");
                _valueEditor.ValueChanged += (f, b) => { UpdateUI(); };
                Controls.Clear();
                Controls.Add(_parameterValuesListGroup);
                if (_validValuesMode)
                {
                    Controls.Add(_labelEditor);
                }
                Controls.Add(_valueEditor);
                _initialized = true;
                OnItemChanged();
            }
        }

        /// <summary>
        /// Skipped while the owner page is disposing. Otherwise the copy is written back and the
        /// list redrawn.
        /// </summary>
        private void UpdateUI()
        {
            if (_ownerPage.Disposing)
                return;
            UpdateActualCollection();
            InitializeListViewControl();
        }

        /// <summary>
        /// After removal the same index is reselected, or the new last row if the deleted row was
        /// last. Example: with 3 rows, deleting index 2 leaves 2 rows; since 2 &gt;= 2, row 1 is
        /// selected. _deleteInProcess suppresses the selection restore in InitializeListViewControl
        /// and is reset in finally.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;
            _deleteInProcess = true;
            try
            {
                var index = _parameterValuesListView.SelectedIndices[0];
                _designParameterValues.RemoveAt(index);
                UpdateActualCollection();
                InitializeListViewControl();
                if (_parameterValuesListView.Items.Count > 0 && index >= _parameterValuesListView.Items.Count)
                {
                    SelectNewItem(_parameterValuesListView.Items.Count - 1);
                }
                else if (_parameterValuesListView.Items.Count > 0)
                {
                    SelectNewItem(index);
                }
                OnItemChanged();
            }
            finally
            {
                _deleteInProcess = false;
            }
        }

        private void SelectNewItem(int newItemIndex)
        {
            _parameterValuesListView.Focus();
            _parameterValuesListView.Items[newItemIndex].Selected = true;
        }

        public bool CanDelete
        {
            get
            {
                if (_parameterValuesListView != null && _parameterValuesListView.SelectedIndices != null)
                {
                    return _parameterValuesListView.SelectedIndices.Count > 0;
                }
                return false;
            }
        }

        public System.Collections.ICollection GetEntries()
        {
            return _designParameterValues;
        }

        public event EventHandler ItemChanged;

        /// <summary>
        /// Appends a new entry, writes it back, then selects the new last row and moves focus to
        /// the value editor.
        /// </summary>
        public void AddItem()
        {
            _designParameterValues.AddNew();
            UpdateActualCollection();
            InitializeListViewControl();
            SelectNewItem(_parameterValuesListView.Items.Count - 1);
            OnItemChanged();
            _valueEditor.Focus();
        }


        /// <summary>
        /// Rebinds the editors to the current row before raising ItemChanged.
        /// </summary>
        private void OnItemChanged()
        {
            SetChildEnabledState();
            ItemChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// With no selected row the editors are bound to a throwaway DesignParameterValue and
        /// disabled, so typing cannot change the copy.
        /// </summary>
        private void SetChildEnabledState()
        {
            var currentItemExists = SelectedParameterValue != null;
            var item = currentItemExists ? (object)SelectedParameterValue : new DesignParameterValue();
            SuspendLayout();
            if (_validValuesMode)
            {
                _labelEditor.Enabled = currentItemExists;
                _labelEditor.ComponentProperty = ComponentProperty.Create(item, "Label");
            }
            _valueEditor.Enabled = currentItemExists;
            _valueEditor.ComponentProperty = ComponentProperty.Create(item, "Value");
            ResumeLayout();
        }

        /// <summary>
        /// The desired height ends at the value editor, the lowest control.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, _valueEditor.Bottom);
        }

        /// <summary>
        /// Clearing the cached size forces DoLayout to recompute on every layout pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Skipped until initialized. Each control's width is the client width minus the indention
        /// on both sides; for example, a width of 300 with indention 10 gives 280. In valid-values
        /// mode the two columns split the list width equally.
        /// </summary>
        private void DoLayout()
        {
            if (!_initialized)
                return;
            if (_cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    var indention = LayoutUtils.GetIndention(ControlRendering, _parameterValuesListGroup);
                    _parameterValuesListGroup.SetBounds(indention, 0, ClientSize.Width - indention * 2,
                        0, BoundsSpecified.Width);
                    if (_validValuesMode)
                        _parameterValuesListView.Columns[0].Width = _parameterValuesListView.Columns[1].Width = _parameterValuesListView.Width / 2;
                    else
                        _parameterValuesListView.Columns[0].Width =_parameterValuesListView.Width;
                    var gap = _validValuesMode
                        ? LayoutUtils.GetGap(ControlRendering, _parameterValuesListGroup, _labelEditor)
                        : LayoutUtils.GetGap(ControlRendering, _parameterValuesListGroup, _valueEditor);
                    var y = _parameterValuesListGroup.Bottom + gap;
                    if (_validValuesMode)
                    {
                        _labelEditor.SetBounds(indention, y, ClientSize.Width - indention * 2,
                            0, BoundsSpecified.Width);
                        y = _labelEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _labelEditor, _valueEditor);
                    }
                    _valueEditor.SetBounds(indention, y, ClientSize.Width - indention * 2, 0,
                        BoundsSpecified.Width);
                    _cachedSize = new Size(ClientSize.Width, _valueEditor.Bottom);
                }
            }
        }

        /// <summary>
        /// Reloads only while visible.
        /// </summary>
        private void OnReportParameterChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                SetInitialValues();
            }
        }

    }
}
