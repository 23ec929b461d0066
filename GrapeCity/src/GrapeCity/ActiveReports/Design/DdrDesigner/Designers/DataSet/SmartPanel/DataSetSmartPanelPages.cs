/*
 * Builds the dataset smart-panel pages for the report designer: a fields list with name and value
 * editors, a filters page, a general page with a name editor, and an options page with collation
 * and sensitivity editors. On the fields page, the list view is rebuilt from Designer.Fields after
 * each change, and the selected row decides which field the two editors are bound to. Name edits
 * are checked for emptiness and case-insensitive duplicates, and the list stays disabled while the
 * name is invalid. The filters page connects its base page to the designer's filters through two
 * adapters: a BindingList that passes adds and deletes on to the designer, and a provider that
 * rebuilds the designer filters from a working copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using UserMessage = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using FieldType = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetDesigner.FieldType;
    using TextBox = System.Windows.Forms.TextBox;
    /// <summary>
    /// Page for editing dataset fields; AddItem, Delete, CanDelete, GetEntries and ItemChanged
    /// implement the collection-editor interface, and the toolbar is created with this page as its
    /// owner.
    /// </summary>
    internal sealed class DatasetFieldsListPage : DataSetBasePageWithSchemaUpdate, INonSortableCollectionWithAddEditor, ILayoutElement
    {
        #region Private fields

        /// <summary>
        /// Shown in the third column of each row between name and value, and also measured to size
        /// that column.
        /// </summary>
        private const string Delimiter = "::";

        private CollectionToolbar _toolbar;
        private ListViewEx _fieldsListView;

        private AssociatedControlGroup _fieldsListGroup;

        private TypedValueEditor _nameEditor;
        private TypedValueEditor _valueEditor;

        /// <summary>
        /// Stays false while InitializeComponents builds the controls, so DoLayout does nothing
        /// until they exist.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// While set, InitializeListViewControl does not carry the old selection over, because
        /// Delete chooses the row to select itself.
        /// </summary>
        private bool _deleteInProcess;

        /// <summary>
        /// Backing delegate for the ItemChanged event; OnItemChanged invokes it.
        /// </summary>
        private EventHandler _itemChangedHandler;

        /// <summary>
        /// Size.Empty means a layout pass is due; OnLayout resets it and DoLayout fills it, so
        /// repeated DoLayout calls return early.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// Cached after the first measurement in DelimiterSize.
        /// </summary>
        private Size _delimiterSize = Size.Empty;
        #endregion

        public DatasetFieldsListPage(IServiceProvider serviceProvider, IDataSet dataSet)
            : base(serviceProvider, dataSet, "Fields_Panel")
        {
            // The components must exist first, because the list rebuild reads _fieldsListView.
            InitializeComponents();
            InitializeListViewControl();
        }

        /// <summary>
        /// Replaces the designer's fields with wrappers of the given model fields, then rebuilds
        /// the list rows.
        /// </summary>
        public void LoadFields(IEnumerable<Field> fields)
        {
            // Clear and add are skipped when there is nothing to remove or add.
            if(Designer.Fields.Count > 0)
            {
                Designer.Fields.ClearWithNotify();
            }
                

            var designFields = fields.Select(f => new DataSetDesigner.DesignField(f)).ToList();
            if(designFields.Count > 0)
            {
                Designer.Fields.AddRangeWithNotify(designFields);
            }
                
            // BeginInvoke queues the rebuild on the control's thread and returns at once, so the
            // rows may not show the new fields yet when LoadFields returns.
            if(InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(InitializeListViewControl));
            }
            else
            {
                InitializeListViewControl();
            }
        }



        #region Private Methods

        /// <summary>
        /// Adds one row per designer field in collection order, so a row index equals the field's
        /// index in Designer.Fields; SelectedField and Delete rely on that.
        /// </summary>
        private void InitializeListViewControl()
        {
            var selectedFieldIndex = -1;
            // The first selected row is remembered so it can be reselected after the rebuild,
            // except during a delete.
            if(_fieldsListView.SelectedIndices.Count > 0 && ! _deleteInProcess)
            {
                selectedFieldIndex = _fieldsListView.SelectedIndices[0];
            }

            _fieldsListView.Items.Clear();

            foreach(var designFieldDesigner in Designer.Fields)
            {
                string fieldType;
                // Type marker: a DB field gets "@", or "[*]" when nested datasets use it; a
                // calculated field gets "=="; any other type gets an empty cell.
                switch(designFieldDesigner.Component.FieldType)
                {
                    case FieldType.DBField:
                        fieldType = designFieldDesigner.UsedInNestedDataSets ? "[*]" : "@";
                        break;
                    case FieldType.CalculatedField:
                        fieldType = "==";
                        break;
                    default:
                        fieldType = "";
                        break;
                }

                // The four cells follow the column order set in InitializeComponents: type, name,
                // delimiter, value.
                var fieldListViewItem = new ListViewItem(new[]
                                                         {
                                                             fieldType,
                                                             designFieldDesigner.Name,
                                                             Delimiter,
                                                             designFieldDesigner.Value.ToString()
                                                         });

                _fieldsListView.Items.Add(fieldListViewItem);
            }
            //restore current selection
            if(selectedFieldIndex > -1)
            {
                // After items are removed, the old index may be past the end, so it is clamped to
                // the last row. An empty list leaves Count - 1 at -1, and then nothing is
                // selected.
                if(selectedFieldIndex >= _fieldsListView.Items.Count)
                {
                    selectedFieldIndex = _fieldsListView.Items.Count - 1;
                }

                if(selectedFieldIndex > -1)
                    _fieldsListView.Items[selectedFieldIndex].Selected = true;
            }
        }

        /// <summary>
        /// Maps the first selected row to its designer field, or null when no row is selected or
        /// there are no fields; for example, with three rows and row 1 selected it returns
        /// Designer.Fields[1].
        /// </summary>
        private DataSetDesigner.DesignFieldDesigner SelectedField
        {
            get
            {
                var items = _fieldsListView.SelectedIndices;
                if(items == null || items.Count == 0)
                    return null;

                int i = items[0];
                if((Designer.Fields.Count == 0) || (i > Designer.Fields.Count))
                    return null;

                // An index of -1 falls back to the first field.
                if((i == -1) && (Designer.Fields.Count > 0))
                    return Designer.Fields[0];

                return Designer.Fields[i];
            }
        }

        /// <summary>
        /// Builds the toolbar, list view, group and both editors. The editors start bound to a
        /// blank field designer until SetChildEnabledState rebinds them to a selection.
        /// </summary>
        private void InitializeComponents()
        {
            _initialized = false;

            _toolbar = new CollectionToolbar(this, Design.Resources.DataSetSmartPanel.DataSetFields, ServiceProvider);

            _fieldsListView = new ListViewEx(ServiceProvider);
            _fieldsListView.Columns.Clear();
            _fieldsListView.Columns.Add(Design.Resources.DataSetSmartPanel.Type);
            _fieldsListView.Columns.Add(Design.Resources.DataSetSmartPanel.Name);
            _fieldsListView.Columns.Add(Design.Resources.DataSetSmartPanel.Delimiter);
            _fieldsListView.Columns.Add(Design.Resources.DataSetSmartPanel.Value);
            // Each selection change rebinds the editors and raises ItemChanged through
            // OnItemChanged.
            _fieldsListView.SelectedIndexChanged += (o, e) => OnItemChanged();

            // The group pairs the toolbar with the list view inside one bordered frame.
            _fieldsListGroup = new AssociatedControlGroup(_toolbar, _fieldsListView, ServiceProvider);
            _fieldsListGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // Placeholder field, so the editors have a component before any row is selected.
            var designField = new DataSetDesigner.DesignFieldDesigner();

            _nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, designField, "Name");
            _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, designField, "Value");

            // The name is checked on every keystroke to lock the list, and again on Validating to
            // keep focus in the editor.
            _nameEditor.EditControl.Control.TextChanged += _nameEditor_TextChanged;
            _nameEditor.EditControl.Control.Validating += OnNameValidating;

            // After either editor commits a value, the rows are rebuilt so the list shows the new
            // name or value.
            _nameEditor.ValueChanged += (o, e) => UpdateUI();
            _valueEditor.ValueChanged += (o, e) => UpdateUI();

            Controls.Clear();
            Controls.Add(_fieldsListGroup);
            Controls.Add(_nameEditor);
            Controls.Add(_valueEditor);

            // Set before OnItemChanged so that later layout passes are allowed to run.
            _initialized = true;

            // With nothing selected yet, this disables both editors and binds them to a blank
            // field.
            OnItemChanged();
        }

        /// <summary>
        /// Disables the list view while the typed name is invalid, so the user can't move to
        /// another field until the name is fixed.
        /// </summary>
        private void _nameEditor_TextChanged(object sender, EventArgs e)
        {
            if(SelectedField == null)
            {
                return;
            }

            if(!(sender is TextBox txt))
            {
                return;
            }

            _fieldsListView.Enabled = ValidateFieldName(txt.Text);
        }

        /// <summary>
        /// Setting e.Cancel keeps focus in the name editor while the name is empty or duplicated.
        /// </summary>
        private void OnNameValidating(object sender, CancelEventArgs e)
        {
            if(SelectedField == null)
            {
                return;
            }

            if(!(sender is TextBox txt))
            {
                return;
            }

            e.Cancel = ! ValidateFieldName(txt.Text);
        }

        /// <summary>
        /// Rejects an empty name and any name that matches another field case-insensitively under
        /// the current culture; the selected field is excluded by reference. Example: with fields
        /// "Amount" and "Price" and "Price" selected, "amount" fails, but "price" passes because it
        /// is only compared with "Amount".
        /// </summary>
        private bool ValidateFieldName(string name)
        {
            if(string.IsNullOrEmpty(name))
            {
                ShowErrorMessage(Design.Resources.DataSetSmartPanel.DataSetFieldNameCouldNotBeEmpty);
                return false;
            }

            var isOtherComponentWithSameName = Designer.Fields.Where(field => !ReferenceEquals(field, SelectedField)).Any(field => string.Compare(field.Name, name, true, CultureInfo.CurrentCulture) == 0);

            if(isOtherComponentWithSameName)
            {
                ShowErrorMessage(Design.Resources.DataSetSmartPanel.DataSetFieldNameDuplicate);
                return false;
            }

            // A valid name clears any message attached to the name editor's control.
            UserMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, _nameEditor.EditControl.Control));
            return true;
        }

        /// <summary>
        /// Skipped during disposal, when the list view may already be torn down.
        /// </summary>
        private void UpdateUI()
        {
            if(Disposing)
            {
                return;
            }

            InitializeListViewControl();
        }


        /// <summary>
        /// Rebinds the editors before notifying subscribers, so listeners see the editors already
        /// tied to the new selection.
        /// </summary>
        private void OnItemChanged()
        {
            SetChildEnabledState();

            if(_itemChangedHandler != null)
            {
                _itemChangedHandler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Binds both editors to the selected field, or to a fresh blank field when nothing is
        /// selected. The editors are enabled only for a selected field that is not read-only.
        /// </summary>
        private void SetChildEnabledState()
        {
            var hasFields = SelectedField != null;
            var selectedField = hasFields ? SelectedField : new DataSetDesigner.DesignFieldDesigner();

            // Suspending layout groups the enable-state and binding changes into one layout pass.
            SuspendLayout();

            _nameEditor.Enabled = _valueEditor.Enabled = hasFields && ! selectedField.ReadOnly;

            _nameEditor.ComponentProperty = ComponentProperty.Create(selectedField, "Name");
            _valueEditor.ComponentProperty = ComponentProperty.Create(selectedField, "Value");

            ResumeLayout();
        }

        /// <summary>
        /// The error is shown only when the message provider is a live Control with a created
        /// handle and this page is active; otherwise it is dropped. Invoke runs it synchronously on
        /// the provider's thread.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            var errorMessage = new UserMessage(MessageKind.Error, message, _nameEditor.EditControl.Control);

            if(UserMessageProvider is Control userMessageControl &&
                userMessageControl.IsHandleCreated &&
                !userMessageControl.IsDisposed &&
                IsActive)
            {
                userMessageControl.Invoke(new MethodInvoker(() =>
                {
                    UserMessageProvider.SetMessage(errorMessage);
                }));
            }
        }

        #endregion

        #region Overrides
        public override Guid UserContext => SmartPanelContexts.DatasetSPFieldsContext;

        /// <summary>
        /// The page is disabled between the update start and stop notifications, so fields can't be
        /// edited while they are being replaced.
        /// </summary>
        protected override void OnUpdateStarted()
        {
            Enabled = false;
        }

        protected override void OnUpdateStopped()
        {
            Enabled = true;
        }
        #endregion
        #region DesignerAction logic

        /// <summary>
        /// Removes the field behind the first selected row, rebuilds the rows and selects a
        /// neighbouring row.
        /// </summary>
        public void Delete()
        {
            if(!CanDelete)
            {
                return;
            }

            // The flag stops the rebuild from restoring the deleted row's index; finally resets it
            // even if removal throws.
            _deleteInProcess = true;
            // Clears any pending name error and re-enables the list, which the name check may have
            // disabled.
            UserMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, _nameEditor.EditControl.Control));
            _fieldsListView.Enabled = true;
            try
            {
                var selectedIndex = _fieldsListView.SelectedIndices[0];
                var selectedField = Designer.Fields[selectedIndex];
                Designer.Fields.RemoveWithNotify(selectedField);
                InitializeListViewControl();

                // Example: with three rows, deleting row 2 leaves two rows, so row 1 is selected;
                // deleting row 0 selects the new row 0. An empty list selects nothing.
                if(_fieldsListView.Items.Count > 0 && selectedIndex >= _fieldsListView.Items.Count)
                {
                    SelectNewItem(_fieldsListView.Items.Count -1);
                }
                else if(_fieldsListView.Items.Count > 0)
                {
                    SelectNewItem(selectedIndex);
                }

                // Rebinds the editors to the newly selected field, or disables them when the list
                // is empty.
                OnItemChanged();
            }
            finally
            {
                _deleteInProcess = false;
            }
        }

        /// <summary>
        /// True only when at least one row is selected and the field behind every selected row
        /// passes Designer.Fields.CanRemove.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                var fieldsListViewEx = _fieldsListView;
                if(fieldsListViewEx != null)
                {
                    var selectedIndices = fieldsListViewEx.SelectedIndices;
                    if(selectedIndices != null && selectedIndices.Count > 0)
                    {
                        return _fieldsListView.SelectedIndices.OfType<int>().All(a => Designer.Fields.CanRemove(Designer.Fields[a]));
                    }
                }

                return false;
            }
        }


        /// <summary>
        /// Returns the designer's own field collection, not a copy.
        /// </summary>
        public System.Collections.ICollection GetEntries()
        {
            return Designer.Fields;
        }

        public event EventHandler ItemChanged
        {
            add { _itemChangedHandler += value; }
            remove { _itemChangedHandler -= value; }
        }

        /// <summary>
        /// Asks the designer to add a field, rebuilds the rows, then selects and focuses the last
        /// row and rebinds the editors to it.
        /// </summary>
        public void AddItem()
        {
            Designer.Fields.AddWithNotify();

            InitializeListViewControl();

            SelectNewItem(_fieldsListView.Items.Count - 1);

            OnItemChanged();
        }

        /// <summary>
        /// Focusing first makes the selection visible; setting Selected raises
        /// SelectedIndexChanged, which in turn calls OnItemChanged.
        /// </summary>
        private void SelectNewItem(int index)
        {
            _fieldsListView.Focus();
            _fieldsListView.Items[index].Selected = true;
        }

        #endregion
        #region ILayoutElement

        /// <summary>
        /// Layout is skipped when there is no dataset or field collection; otherwise the cache is
        /// cleared to force a full pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (DataSet == null || DataSet.Fields == null) return;
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// The delimiter text is measured with the list font and widened by 15%, then truncated to
        /// whole pixels; for example, a measured width of 20 gives a column width of 23.
        /// </summary>
        private Size DelimiterSize
        {
            get
            {
                if (_delimiterSize != Size.Empty)
                    return _delimiterSize;

                using (var graph = _fieldsListView.CreateGraphics())
                {
                    var size = graph.MeasureString(Delimiter, _fieldsListView.Font);
                    var result = new SizeF(size.Width * 1.15f, size.Height);
                    _delimiterSize =result.ToSize();
                }

                return _delimiterSize;
            }
        }

        /// <summary>
        /// Sizes the list group and its columns, then stacks the name and value editors below it
        /// with the rendering gaps, and caches the result.
        /// </summary>
        private void DoLayout()
        {
            if (!_initialized | _cachedSize != Size.Empty) return;
            using (new SuspendLayoutTransaction(this, true))
            {
                var indention = LayoutUtils.GetIndention(ControlRendering, _fieldsListGroup);

                // BoundsSpecified.Width changes only the width, so each control keeps its own
                // height.
                _fieldsListGroup.SetBounds(indention, 0, ClientSize.Width - (indention * 2), 0, BoundsSpecified.Width);
                // The type column is a fixed 20 logical pixels, scaled to the current DPI.
                _fieldsListView.Columns[0].Width = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiScaling.ScaleToCurrentDpiX(20);
                _fieldsListView.Columns[2].Width = DelimiterSize.Width;
                var ch = _fieldsListView.Columns[1];
                // The name and value columns split the remaining width equally. Example: client
                // width 300, type 20 and delimiter 23 give (300 - 20 - 23) / 2 = 128 each, using
                // integer division.
                _fieldsListView.Columns[3].Width = ch.Width = (_fieldsListView.ClientRectangle.Width - _fieldsListView.Columns[0].Width - _fieldsListView.Columns[2].Width) / 2;

                var gap = LayoutUtils.GetGap(ControlRendering, _fieldsListGroup, _nameEditor);
                var top = _fieldsListGroup.Bottom + gap;
                _nameEditor.SetBounds(indention, top, ClientSize.Width - (indention * 2), 0, BoundsSpecified.Width);
                top = _nameEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _nameEditor, _valueEditor);
                _valueEditor.SetBounds(indention, top, ClientSize.Width - (indention * 2), 0, BoundsSpecified.Width);

                // Records the width and the bottom of the last editor; a cache that is not empty
                // makes later DoLayout calls return early.
                _cachedSize = new Size(ClientSize.Width, _valueEditor.Bottom);
            }
        }

        /// <summary>
        /// Keeps the proposed width and reports the value editor's bottom as the needed height.
        /// </summary>
        public Size GetDesiredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, _valueEditor.Bottom);
        }

        #endregion

    }

    /// <summary>
    /// Filters page that connects the base filter UI to the dataset designer's filters.
    /// </summary>
    internal sealed class DataSetFiltersPage : FiltersPageBase
    {
        #region Inner classes

        /// <summary>
        /// Holds the components of the designer filters in the same order, so a row index here
        /// matches an index in _designer.Filters.
        /// </summary>
        private sealed class DataSetDesignFiltersCollection : BindingList<DesignFilter>
        {
            private readonly DataSetDesigner _designer;

            public DataSetDesignFiltersCollection(DataSetDesigner designer)
            {
                _designer = designer;

                AllowNew = AllowEdit = AllowRemove = true;

                foreach(DataSetDesigner.DataSetDesignFilterDesigner filterDesigner in designer.Filters)
                    Add(filterDesigner.Component);
            }

            /// <summary>
            /// The designer creates the filter first, and its component is then appended here,
            /// which keeps the two lists aligned by index.
            /// </summary>
            protected override object AddNewCore()
            {
                _designer.Filters.AddWithNotify();

                var designFilter = _designer.Filters[_designer.Filters.Count -1];

                Add(designFilter.Component);

                return designFilter.Component;
            }

            /// <summary>
            /// BindingList raises ItemDeleted after removing its own item, so e.NewIndex is the old
            /// position; the designer list still holds the matching filter there and removes it.
            /// </summary>
            protected override void OnListChanged(ListChangedEventArgs e)
            {
                if(e.ListChangedType == ListChangedType.ItemDeleted && e.NewIndex >= 0)
                {
                    var removedFilter = _designer.Filters[e.NewIndex];
                    if(removedFilter != null)
                        _designer.Filters.RemoveWithNotify(removedFilter);
                }

                // The base call runs after syncing, so list listeners see the designer already
                // updated.
                base.OnListChanged(e);
            }
        }

        /// <summary>
        /// Gives the base page the dataset as owner, the model DataSet type's Filters descriptor,
        /// and a working list of filters.
        /// </summary>
        private sealed class DataSetPropertyProvider : IFiltersPropertyProvider
        {
            private readonly IDataSet _dataSet;
            private readonly DataSetDesigner _designer;
            private readonly IList<Filter> _filters;

            public DataSetPropertyProvider(IDataSet dataSetModel, DataSetDesigner designer)
            {
                _dataSet = dataSetModel;
                _designer = designer;
                // A new list is created, so adding or removing entries leaves the dataset's own
                // Filters collection as it was; the Filter objects themselves are shared.
                _filters = new List<Filter>(_dataSet.Filters); 
            }

            public IComponent Owner => _dataSet;

            public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(typeof(PageReportModel.DataSet))["Filters"];

            public IList<Filter> Filters => _filters;

            public void Update()
            {
                //as designer filters are not bound, we have to update them manually
                if(_designer.Filters.Count > 0)
                {
                    _designer.Filters.ClearWithNotify();
                }
                    
                if(_filters.Count > 0)
                {
                    // Each model filter is wrapped together with the designer's name.
                    _designer.Filters.AddRangeWithNotify(_filters.Select(a => new DataSetDesigner.DataSetDesignFilter(a, _designer.Name)));
                }
                    
            }
        }
        #endregion

        public DataSetFiltersPage(IServiceProvider serviceProvider, IDataSet dataSet)
            : base(serviceProvider, new DataSetDesignFiltersCollection(DataSetWizard.EnsureDataSetDesigner(serviceProvider, dataSet)), 
                  new DataSetPropertyProvider(dataSet, DataSetWizard.EnsureDataSetDesigner(serviceProvider, dataSet)))
        {
        }

        /// <summary>
        /// Creates a wrapper around a new Filter with an empty name; it is not added to any
        /// collection here.
        /// </summary>
        public override DesignFilter CreateFilter() => new DataSetDesigner.DataSetDesignFilter(new Filter(), string.Empty);
    }

    /// <summary>
    /// Page with a single editor bound to the dataset's ComponentName property.
    /// </summary>
    internal sealed class DataSetGeneralPage : DataSetBasePage
    {
        public DataSetGeneralPage(IServiceProvider serviceProvider, IDataSet dataSet)
            : base(serviceProvider, dataSet, "General_Panel")
        {
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            var nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, DataSet, "ComponentName");
            Controls.Add(nameEditor);
        }
        
        #region overrides
        public override Guid UserContext => SmartPanelContexts.DatasetSPGeneralContext;
        #endregion
    }

    /// <summary>
    /// Page with five editors bound by property name to the dataset's collation and sensitivity
    /// settings.
    /// </summary>
    internal sealed class DataSetOptionsPage : DataSetBasePage
    {
        #region Private fields
        /// <summary>
        /// These names are passed to TypedValueEditor as the dataset property each editor is bound
        /// to.
        /// </summary>
        private const string CaseSensitivityPropertyName = "CaseSensitivity";
        private const string CollationPropertyName = "Collation";
        private const string KanatypeSensitivityPropertyName = "KanatypeSensitivity";
        private const string WidthSensitivityPropertyName = "WidthSensitivity";
        private const string AccentSensitivityPropertyName = "AccentSensitivity";
        #endregion

        public DataSetOptionsPage(IServiceProvider serviceProvider, IDataSet dataSet)
            : base(serviceProvider, dataSet, "Options_Panel")
        {
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            var caseSensEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                CommonResources.LabelCaseSensitivity, DataSet, CaseSensitivityPropertyName);

            var kanatypeSensEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                CommonResources.LabelKanatypeSensitivity, DataSet, KanatypeSensitivityPropertyName);

            var widthSensEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                CommonResources.LabelWidthSensitivity, DataSet, WidthSensitivityPropertyName);

            var accentSensEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                CommonResources.LabelAccentSensitivity, DataSet, AccentSensitivityPropertyName);

            var collationEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                CommonResources.LabelCollation, DataSet, CollationPropertyName);

            // Controls are added in the order case, collation, kanatype, width, accent, which
            // differs from the order they are created in.
            Controls.AddRange(new Control[] { caseSensEditor, collationEditor, kanatypeSensEditor, widthSensEditor, accentSensEditor });
        }

        public override Guid UserContext => SmartPanelContexts.DatasetSPOptionsContext;
    }
}
