/*
 * Edits a report group's general settings in a designer smart panel: its name, the expressions it
 * groups on and, optionally, its document map label and parent group. Every constructor ends in
 * the last one, which stores the grouping wrapper, subscribes to its expression list, builds the
 * controls and binds the grid; ResetGrouping repeats the binding for another wrapper after
 * detaching from the old list. Edits in the bound editors or the expression list raise
 * GroupingChanged, and name edits also raise GroupingNameChanged. Validation ties name and
 * expressions together: a group with expressions needs a name, and a non-detail group with a name
 * needs an expression.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Editor for the general properties of a group.
    /// </summary>
    internal sealed class GeneralGroupsEditor : DesignerActionContainer, DesignerActionContainersFactory.IGroupsEditor
    {
        private TypedValueEditor _typedValueName;
        private LabelEx _labelGroupOn;
        private DataGridView _gridGroupExpressions;
        private TypedValueEditor _typedValueDocumentMapLabel;
        private TypedValueEditor _typedValueParentGroup;

        public event EventHandler GroupingNameChanged;
        public event EventHandler GroupingChanged;
        /// <summary>
        /// Wrapper being edited; it is replaced only through ResetGrouping, which moves the
        /// ListChanged subscription along with it.
        /// </summary>
        private GroupingWrapper _grouping;
        private readonly bool _isDetail;
        /// <summary>
        /// When an exclude flag is set, the matching editor is never created and stays null, which
        /// is why later code checks those editors for null.
        /// </summary>
        private readonly bool _excludeParentGroup;
        private readonly bool _excludeMapLabel;
        private AssociatedControlGroup _groupOnControlGroup;
        /// <summary>
        /// Hidden combo box used only to measure the preferred height that grid rows should match.
        /// </summary>
        private ComboBox _comboBox;

        /// <summary>
        /// Initializes the class.
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, bool isDetail) : this(serviceProvider, null as GroupingWrapper, CommonSmartPanel.DocumentMapLabel, isDetail) { }

        /// <summary>
        /// Initilize the class
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, string documentMapLabel) : this(serviceProvider, null as GroupingWrapper, documentMapLabel, false) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail) : this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, string documentMapLabel, bool isDetail) : this(serviceProvider, grouping, documentMapLabel, isDetail, false, false) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool exclude) : this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail, exclude, exclude) { }

        /// <summary>
        /// Name put back when the user leaves the grid with expressions but an empty name; an empty
        /// value means nothing is restored.
        /// </summary>
        private string _initialGroupName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, string documentMapLabel, bool isDetail, bool excludeParentGroup, bool excludeMapLabel) : base(serviceProvider)
        {
            // A missing grouping becomes an empty wrapper, so later members can use _grouping
            // without null checks.
            if (grouping == null)
                grouping = new GroupingWrapper();

            _isDetail = isDetail;
            _grouping = grouping;
            AttachedGroupExpressionsEvents();
            _excludeParentGroup = excludeParentGroup;
            _excludeMapLabel = excludeMapLabel;

            // InitializeComponent reads the exclude flags, so they must be assigned first; the
            // grid is bound afterwards because its column is created here.
            InitializeComponent(documentMapLabel);
            BindExpressionGrid();
        }

        /// <summary>
        /// Reset current Grouping.
        /// </summary>
        /// <param name="grouping"></param>
        public void ResetGrouping(GroupingWrapper grouping)
        {
            // Detaching before the swap keeps list changes in the previous wrapper from raising
            // GroupingChanged for this editor.
            DetachGroupExpressionsEvents();
            _grouping = grouping;
            AttachedGroupExpressionsEvents();
            _initialGroupName = _grouping.Name;
            // Only editors that were created are rebound; the name editor always exists.
            if (_typedValueDocumentMapLabel != null)
                _typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
            if (_typedValueParentGroup != null)
                _typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
            _typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");
            BindExpressionGrid();
        }

        private void AttachedGroupExpressionsEvents()
        {
            if (_grouping != null)
            {
                if (_grouping.GroupExpressions != null)
                {
                    _grouping.GroupExpressions.ListChanged += OnGroupExpressionsChanged;
                }
            }
        }
        private void DetachGroupExpressionsEvents()
        {
            if (_grouping != null)
            {
                if (_grouping.GroupExpressions != null)
                {
                    _grouping.GroupExpressions.ListChanged -= OnGroupExpressionsChanged;
                }
            }
        }

        /// <summary>
        /// Sets the initial group name.
        /// </summary>
        /// <param name="value"></param>
        public void SetInitialGroupName(string value)
        {
            _initialGroupName = value;
        }

        /// <summary>
        /// Change CancelEvents if errors occur.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="cancel"></param>
        public void ValidateEditor(CancelEventArgs e, bool cancel = true)
        {
            // The message is set even when it is of kind None, so a valid state clears an earlier
            // error.
            UserMessage message = Validate();
            UserMessageProvider.SetMessage(message);

            if (message.Kind == MessageKind.None)
                return;

            // Callers pass cancel as false when they want the error shown without keeping focus in
            // the control.
            if (cancel)
                e.Cancel = true;
        }

        private void InitializeComponent(string documentMapLabel)
        {
            _typedValueName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, _grouping, "Name");
            _labelGroupOn = new LabelEx(ServiceProvider, null);
            _gridGroupExpressions = DataGridEx.SmartPanelGrid(ServiceProvider);
            ComponentsToDispose.Add(_gridGroupExpressions);

            if (!_excludeMapLabel)
            {
                _typedValueDocumentMapLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    documentMapLabel, _grouping, "Label");
            }

            if (!_excludeParentGroup)
            {
                _typedValueParentGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ParentGroup, _grouping, "Parent");
            }

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                _typedValueName.ValueChanged += NameValueChanged;
                _typedValueName.Validating += OnNameChanging;
                _typedValueName.TabIndex = 0;

                if (!_excludeMapLabel)
                {
                    _typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
                }

                if (!_excludeParentGroup)
                {
                    _typedValueParentGroup.ValueChanged += OnValueChanged;
                }

                _labelGroupOn.Text = CommonSmartPanel.GroupOn;
                _labelGroupOn.TabStop = false;
                _gridGroupExpressions.BorderStyle = BorderStyle.None;
                _gridGroupExpressions.TabIndex = 0;
                _gridGroupExpressions.Validating += OnExpressionValidating;
                _gridGroupExpressions.RowHeadersVisible = false;

                _comboBox = new ComboBox { Visible = false };
                FontChanged += (_, __) =>
                {
                    _comboBox.Font = Font;
                    _comboBox.Size = _comboBox.GetPreferredSize(new Size(int.MaxValue, int.MaxValue));
                    _gridGroupExpressions.UpdateRowsHeight(_comboBox.Height + 1);
                };
                _gridGroupExpressions.RowTemplate.Height = _comboBox.Height + 1;

                var cb = new DataGridViewComboboxColumnEx(ServiceProvider)
                {
                    DataPropertyName = "Expression",
                    HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
                    Width = _gridGroupExpressions.Width,
                    DropDownStyle = ComboBoxStyle.DropDown,
                    AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill
                };
                _gridGroupExpressions.Columns.Add(cb);
                _groupOnControlGroup = new AssociatedControlGroup(_labelGroupOn, _gridGroupExpressions, ServiceProvider);

                Controls.Add(_typedValueName);
                Controls.Add(_groupOnControlGroup);

                if (!_excludeMapLabel)
                {
                    Controls.Add(_typedValueDocumentMapLabel);
                }

                if (!_excludeParentGroup)
                {
                    Controls.Add(_typedValueParentGroup);
                }
            }
        }

        /// <summary>
        /// Moves the focus to the group expressions grid.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus given to the panel is forwarded to the expression grid.
            _gridGroupExpressions.Focus();
            base.OnGotFocus(e);
        }

        private void NameValueChanged(object sender, EventArgs e)
        {
            //recompute group name changed.
            GroupingNameChanged?.Invoke(sender, e);
            OnGroupingChanged();
        }

        /// <summary>
        /// Call OnGrouping changed on value changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueChanged(object sender, EventArgs e)
        {
            OnGroupingChanged();
        }

        /// <summary>
        /// Invoke if the group panel changed.
        /// </summary>
        private void OnGroupingChanged()
        {
            GroupingChanged?.Invoke(this, new EventArgs());
        }

        private void BindExpressionGrid()
        {
            try
            {
                // The grid edits the wrapper's expression list directly, so cell edits fire
                // ListChanged and reach OnGroupExpressionsChanged.
                _gridGroupExpressions.DataSource = _grouping.GroupExpressions;

                ((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems = ExpressionComboDropDown(ServiceProvider).Cast<object>().ToArray();
            }
            finally
            {
                // Runs in finally, so the first cell still enters edit mode if building the
                // drop-down list throws.
                SetFocus();
            }
        }

        /// <summary>
        /// Yields a localized string for each ValueExpression resource key, then the field names of
        /// the selected component's dataset; when there are no fields, only the resource strings
        /// are returned.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> ExpressionComboDropDown(IServiceProvider serviceProvider)
        {
            foreach (string strSnapExp in ValueExpression)
            {
                yield return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(strSnapExp);
            }
            StringCollection fields = ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(serviceProvider);
            if (fields == null) yield break;
            foreach (string field in fields)
                yield return field;
        }

        private void OnExpressionValidating(object sender, CancelEventArgs e)
        {
            // Example: with an initial name of Group1, if the user clears the name while a row
            // holds a non-empty expression, leaving the grid restores Group1 to both the editor
            // and the wrapper before validation runs.
            if (HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
            {
                _typedValueName.Value = _initialGroupName;
                _grouping.Name = _initialGroupName;
            }
            OnGroupingChanged();
            // Leaving the grid shows an error but is not cancelled, so the user can move to the
            // name editor to correct it.
            ValidateEditor(e, false);
        }

        /// <summary>
        /// Free resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached so the disposed editor no longer reacts to its child controls
            // or to the grouping's expression list.
            if (_gridGroupExpressions != null)
            {
                _gridGroupExpressions.Validating -= OnExpressionValidating;
            }

            if (_typedValueName != null)
            {
                _typedValueName.ValueChanged -= NameValueChanged;
                _typedValueName.Validating -= OnNameChanging;
            }

            if (_typedValueDocumentMapLabel != null)
            {
                _typedValueDocumentMapLabel.ValueChanged -= OnValueChanged;
            }

            if (_typedValueParentGroup != null)
            {
                _typedValueParentGroup.ValueChanged -= OnValueChanged;
            }

            DetachGroupExpressionsEvents();

            // Exceptions from base disposal are caught and ignored.
            try
            {
                base.Dispose(disposing);
            }
            catch
            { }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The grid tracks the panel's client width; its single column fills that width.
            _gridGroupExpressions.Width = ClientSize.Width;
        }

        private UserMessage Validate()
        {
            // A null or disabled grid skips both rules and yields a None message.
            if (_gridGroupExpressions != null)
            {
                if (_gridGroupExpressions.Enabled)
                {
                    // Example: name empty with one expression is an error; in a non-detail group,
                    // name Group1 with no non-empty expression is an error; in a detail group, the
                    // second case passes.
                    if ((HasGroupExpression && _grouping.Name.Length == 0) ||
                        (!_isDetail && _grouping.Name.Length > 0 && HasGroupExpression == false))
                    {
                        return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping,
                            _gridGroupExpressions);
                    }
                }
            }
            return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
        }

        private bool HasGroupExpression
        {
            get
            {
                // Rows whose expression is null or empty are ignored, so a grid with only blank
                // rows counts as having no expression.
                foreach (ExpressionInfoWrapper exprinfo in _grouping.GroupExpressions)
                {
                    if (!String.IsNullOrEmpty(exprinfo.Expression))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private void OnNameChanging(object sender, CancelEventArgs e)
        {
            var typedValueEditor = (TypedValueEditor)sender;
            var message = new UserMessage(MessageKind.None, string.Empty, typedValueEditor);
            try
            {
                // An empty name passes this check, and only Validate requires it when expressions
                // exist; a non-empty name must be a CLR identifier, so "Group 1" fails because of
                // the space.
                if (typedValueEditor.Enabled && (!string.IsNullOrEmpty(typedValueEditor.Value.ToString()) && !IsValidName(typedValueEditor.Value.ToString())))
                {
                    message = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName,
                        typedValueEditor);
                    e.Cancel = true;
                }
            }
            finally
            {
                // The message is set in finally, so a valid name clears an earlier name error.
                UserMessageProvider?.SetMessage(message);
            }

        }

        /// <summary>
        /// Group names follow the rules for CLR identifiers.
        /// </summary>
        private static bool IsValidName(string str)
        {
            return ReportDesignHelpers.IsValidCLRIdentifier(str);
        }

        private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
        {
            // Any change to the expression list, including added or removed rows, is reported as a
            // grouping change.
            OnGroupingChanged();
        }

        /// <summary>
        /// Sets focus to the expression editing control
        /// </summary>
        public void SetFocus()
        {
            // Each guard returns quietly; otherwise the first cell of the first row becomes
            // current and enters edit mode without selecting its text.
            if (!Visible)
                return;
            if (_gridGroupExpressions.Columns.Count == 0)
                return;
            if (!(_gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx))
                return;
            if (_gridGroupExpressions.Rows.Count == 0)
                return;
            _gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
            _gridGroupExpressions.BeginEdit(false);
        }

        public void SetGridHeight(int height)
        {
            // The grid height is set from outside; only the width follows layout.
            _gridGroupExpressions.Height = height;
        }
    }
}
