/*
 * Provides a smart-panel page for editing the general settings of the group selected on an owner
 * groups page: name, group-on expressions, document map label and parent group. The page
 * subscribes to the owner's selection-changed event. On each change it rebinds a nested editor to
 * the selected group's wrapper, or, when nothing is selected, disables the editor and binds it to
 * an empty wrapper. The nested editor raises name-changed and changed events, which the page turns
 * into uniqueness messages, owner name updates and component notifications. Validation combines a
 * local rule with a uniqueness check that the page supplies through a validating event. The local
 * rule is that a group needs both a name and an expression, or neither.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Implements ILayoutElement so that a hosting panel can ask for the page's desired size, which
    /// is produced by the same cached layout pass used in OnLayout.
    /// </summary>
    internal sealed class BandedListGroupsGeneralPage : BandedListPageBase, ILayoutElement
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor _groupsGeneralEditor;
        private readonly IUserMessageProvider _userMessageProvider;
        /// <summary>
        /// Stays false until InitializeComponent finishes, so DoLayout does nothing during the
        /// layout passes triggered while controls are being added.
        /// </summary>
        private bool _isInitialized;
        private DesignBandedListGroup _activeGroup;
        /// <summary>
        /// Set while UpdateUI rebinds the editor, so that OnGroupNameChanged ignores any name
        /// change raised by the rebind.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// Size.Empty marks the cached size as stale; OnLayout resets it before each layout pass.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;
        private readonly BandedListGroupsPageBase _owner;

        public BandedListGroupsGeneralPage(BandedListDesigner designer, BandedListGroupsPageBase owner)
            : base(designer, "GroupGeneral_Panel")
        {
            _owner = owner;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            // Must run after _owner is assigned, because InitializeComponent subscribes to the
            // owner's selection event and reads its selected group.
            InitializeComponent();
        }

        /// <summary>
        /// Lets editor errors cancel validation, which keeps focus on the page while the grouping
        /// is invalid.
        /// </summary>
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            if (_groupsGeneralEditor != null)
            {
                _groupsGeneralEditor.ValidateEditor(e);
            }
            base.OnValidating(e);
        }

        /// <summary>
        /// Runs UpdateUI after subscribing to the owner, so a group that is already selected is
        /// bound at once; _isInitialized is set last to enable layout.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _groupsGeneralEditor = new GeneralGroupsEditor(BandedListComponent, ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;

                _groupsGeneralEditor.GroupNameChanged += OnGroupNameChanged;
                _groupsGeneralEditor.GroupChanged += OnGroupChanged;
                _groupsGeneralEditor.GroupValidating += _groupsGeneralEditor_Validating;

                Controls.Add(_headingLabel);
                Controls.Add(_groupsGeneralEditor);

                _owner.SelectedBandedListGroupChanged += OnSelectedBandedListGroupChanged;
            }

            UpdateUI();

            _isInitialized = true;
        }

        /// <summary>
        /// Checks _currentName, the name last recorded by OnGroupNameChanged or UpdateUI, rather
        /// than reading the editor value directly.
        /// </summary>
        private void _groupsGeneralEditor_Validating(object sender, ValidateGroupEventArgs e)
        {
            e.Valid = true;
            if (!_owner.IsUniqueName(_currentName))
            {
                e.Valid = false;
            }
        }

        /// <summary>
        /// Fires for edits to the name, label, parent or expression list, pushing each change into
        /// the component.
        /// </summary>
        private void OnGroupChanged(object sender, EventArgs e)
        {
            BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_groupsGeneralEditor != null)
                {
                    _groupsGeneralEditor.Dispose();
                    _groupsGeneralEditor = null;
                }
                // Unsubscribing keeps the owner's event from holding a reference to this disposed
                // page.
                _owner.SelectedBandedListGroupChanged -= OnSelectedBandedListGroupChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A new instance starts with Valid set to false, so a handler must set it to true for
        /// validation to pass.
        /// </summary>
        internal sealed class ValidateGroupEventArgs
        {
            public bool Valid { get; set; }
        }

        private delegate void ValidatingEventHandler(object sender, ValidateGroupEventArgs e);

        private sealed class GeneralGroupsEditor : DesignerActionContainer
        {
            private TypedValueEditor _typedValueName;
            private LabelEx _labelGroupOn;
            private DataGridView _gridGroupExpressions;
            private TypedValueEditor _typedValueDocumentMapLabel;
            private TypedValueEditor _typedValueParentGroup;
            /// <summary>
            /// Wrapper currently being edited; ResetGroup replaces it and moves the expression-list
            /// subscription to the new wrapper.
            /// </summary>
            private GroupWrapper _group;

            public event EventHandler GroupNameChanged;

            public event EventHandler GroupChanged;

            public event ValidatingEventHandler GroupValidating;

            /// <summary>
            /// Rows whose Expression is null or empty are ignored, so a grid that holds only blank
            /// rows counts as having no expression.
            /// </summary>
            private bool HasGroupExpression
            {
                get
                {
                    foreach (ExpressionInfoWrapper item in _group.GroupExpressions)
                    {
                        if (!string.IsNullOrEmpty(item.Expression))
                            return true;
                    }

                    return false;
                }
            }

            public GeneralGroupsEditor(BandedListComponent list, IServiceProvider serviceProvider)
                : this(list, serviceProvider, null, CommonSmartPanel.DocumentMapLabel)
            {
            }

            /// <summary>
            /// Name captured at the last ResetGroup; it stays empty until the first rebind, and
            /// OnExpressionValidating restores it when the name is cleared.
            /// </summary>
            private string _initialGroupName = string.Empty;

            private GeneralGroupsEditor(BandedListComponent list, IServiceProvider serviceProvider, GroupWrapper group, string documentMapLabel)
                : base(serviceProvider)
            {
                _group = group ?? new GroupWrapper(list);
                // Subscribes to the expression list before the grid is bound, so row edits made
                // through the grid raise GroupChanged.
                AttachedGroupExpressionsEvents();
                InitializeComponent(documentMapLabel);
                BindExpressionGrid();
            }

            /// <summary>
            /// Posts the message even when its kind is None; with cancelValidate false an error is
            /// still reported but focus is allowed to move.
            /// </summary>
            public void ValidateEditor(CancelEventArgs e, bool cancelValidate = true)
            {
                var message = Validate();
                UserMessageProvider.SetMessage(message);

                if (message.Kind == MessageKind.None)
                    return;

                if (cancelValidate)
                    e.Cancel = true;
            }

            public void ResetGroup(GroupWrapper group)
            {
                // Detaches from the old list before the swap; otherwise edits to the previous
                // group would keep raising GroupChanged.
                DetachGroupExpressionsEvents();
                _group = group;
                AttachedGroupExpressionsEvents();
                _initialGroupName = _group.Name;

                // Rebinds the three typed editors to the new wrapper's properties by name, then
                // rebinds the grid.
                _typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_group, "Label");
                _typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_group, "Parent");
                _typedValueName.ComponentProperty = ComponentProperty.Create(_group, "Name");

                BindExpressionGrid();
            }

            private void AttachedGroupExpressionsEvents()
            {
                if (_group != null)
                {
                    if (_group.GroupExpressions != null)
                    {
                        _group.GroupExpressions.ListChanged += OnGroupExpressionsChanged;
                    }
                }
            }

            private void DetachGroupExpressionsEvents()
            {
                if (_group != null)
                {
                    if (_group.GroupExpressions != null)
                    {
                        _group.GroupExpressions.ListChanged -= OnGroupExpressionsChanged;
                    }
                }
            }

            /// <summary>
            /// The typed editors are created bound to _group, so the constructor must assign _group
            /// before calling this method.
            /// </summary>
            private void InitializeComponent(string tableDocumentMapLabel)
            {
                _typedValueName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, _group, "Name");
                _labelGroupOn = new LabelEx(ServiceProvider);
                _gridGroupExpressions = DataGridEx.SmartPanelGrid(ServiceProvider);
                _typedValueDocumentMapLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, tableDocumentMapLabel, _group, "Label");
                _typedValueParentGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ParentGroup, _group, "Parent");

                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Clear();

                    _typedValueName.ValueChanged += NameValueChanged;
                    _typedValueName.Validating += OnNameChanging;
                    _typedValueName.TabIndex = 0;

                    _typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
                    _typedValueParentGroup.ValueChanged += OnValueChanged;

                    _labelGroupOn.Text = CommonSmartPanel.GroupOn;
                    _labelGroupOn.AutoSize = true;
                    _labelGroupOn.TabStop = false;

                    _gridGroupExpressions.RowHeadersWidth = 16;
                    _gridGroupExpressions.RowHeadersVisible = false;
                    _gridGroupExpressions.BorderStyle = BorderStyle.None;
                    _gridGroupExpressions.TabIndex = 0;
                    _gridGroupExpressions.Validating += OnExpressionValidating;

                    var column = new DataGridViewComboboxColumnEx(ServiceProvider)
                    {
                        DataPropertyName = "Expression",
                        HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
                        Width = _gridGroupExpressions.Width,
                        DropDownStyle = ComboBoxStyle.DropDown,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                    };
                    _gridGroupExpressions.RowTemplate.Height = new System.Windows.Forms.ComboBox().Height + 3;
                    _gridGroupExpressions.Columns.Add(column);

                    Controls.Add(_typedValueName);
                    Controls.Add(_labelGroupOn);
                    Controls.Add(_gridGroupExpressions);
                    Controls.Add(_typedValueDocumentMapLabel);
                    Controls.Add(_typedValueParentGroup);
                }
            }

            private void NameValueChanged(object sender, EventArgs e)
            {
                // Raises the name event before the general change, so the outer page records the
                // new name before the component is updated.
                GroupNameChanged?.Invoke(sender, e);
                OnGroupingChanged();
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                OnGroupingChanged();
            }

            private void OnGroupingChanged()
            {
                GroupChanged?.Invoke(this, new());
            }

            private void BindExpressionGrid()
            {
                try
                {
                    // Column 0 is the single combo column added in InitializeComponent; SetFocus
                    // runs in finally so editing starts even if building the item list throws.
                    _gridGroupExpressions.DataSource = _group.GroupExpressions;

                    var cbCol = (DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]!;
                    cbCol.DropDownItems = DropDownItems().Cast<object>().ToArray();
                }
                finally
                {
                    SetFocus();
                }
            }

            private IEnumerable<string> DropDownItems()
            {
                // Yields localized strings for each ValueExpression key first, then the field
                // names of the selected component's dataset; if no fields are available, only the
                // localized entries are produced.
                foreach (var item in ValueExpression)
                    yield return Resources.Ddr.Resources.ResourceManager.GetString(item);

                if (ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(ServiceProvider) is not { } fields)
                    yield break;

                foreach (var item in fields)
                    yield return item;
            }

            private void OnExpressionValidating(object sender, CancelEventArgs e)
            {
                // For example, if the group was reset as "Group1" and the user clears the name
                // while an expression remains, the name is put back to "Group1".
                if (HasGroupExpression && _group.Name.Length == 0 && _initialGroupName.Length > 0)
                {
                    _typedValueName.Value = _initialGroupName;
                    _group.Name = _initialGroupName;
                }

                OnGroupingChanged();
                // Validates without cancelling, so leaving the grid shows the message but never
                // traps focus.
                ValidateEditor(e, false);
            }

            protected override void Dispose(bool disposing)
            {
                if (_gridGroupExpressions != null)
                {
                    _gridGroupExpressions.Validating -= OnExpressionValidating;

                    // Cancels any in-progress cell edit and hides its control before clearing
                    // DataSource, so no pending edit is written to the list being released.
                    if (_gridGroupExpressions.IsCurrentCellInEditMode)
                    {
                        _gridGroupExpressions.CancelEdit();
                        _gridGroupExpressions.EditingControl.Hide();
                    }
                    _gridGroupExpressions.DataSource = null;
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

                base.Dispose(disposing);
            }

            private UserMessage Validate()
            {
                // The rule is checked only while the grid is enabled, which is false when no group
                // is selected because SetEnabledState disables the whole editor.
                if (_gridGroupExpressions != null && _gridGroupExpressions.Enabled)
                {
                    // A name without an expression, or an expression without a name, is an error;
                    // both present or both absent passes on to the uniqueness check.
                    if ((HasGroupExpression && _group.Name.Length == 0) ||
                        (_group.Name.Length > 0 && !HasGroupExpression))
                    {
                        return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping, _gridGroupExpressions);
                    }
                }

                // A null args object means no handler is attached, and the name then passes.
                ValidateGroupEventArgs validateGroupEventArgs = null;
                if (GroupValidating != null)
                {
                    validateGroupEventArgs = new ValidateGroupEventArgs();
                    GroupValidating(this, validateGroupEventArgs);
                }

                if (validateGroupEventArgs != null && !validateGroupEventArgs.Valid)
                    return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, _typedValueName);

                return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
            }

            /// <summary>
            /// A name that is not a CLR identifier cancels validation, while a duplicate name only
            /// posts an error; the final message is always posted in finally.
            /// </summary>
            private void OnNameChanging(object sender, CancelEventArgs e)
            {
                var typedValue = (TypedValueEditor)sender;
                var message = new UserMessage(MessageKind.None, string.Empty, typedValue);
                try
                {
                    if (typedValue.Enabled && !IsValidName(typedValue.Value.ToString()))
                    {
                        message = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, typedValue);
                        e.Cancel = true;
                    }

                    ValidateGroupEventArgs validateGroupEventArgs = null;
                    if (GroupValidating != null)
                    {
                        validateGroupEventArgs = new ValidateGroupEventArgs();
                        GroupValidating(sender, validateGroupEventArgs);
                        if (!validateGroupEventArgs.Valid)
                        {
                            message = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, typedValue);
                        }
                    }
                }
                finally
                {
                    if (UserMessageProvider != null)
                    {
                        UserMessageProvider.SetMessage(message);
                    }
                }
            }

            private static bool IsValidName(string name)
            {
                return ReportDesignHelpers.IsValidCLRIdentifier(name);
            }

            /// <summary>
            /// Does nothing when the editor is hidden or the grid has no combo column or rows;
            /// otherwise it starts editing the first expression cell.
            /// </summary>
            public void SetFocus()
            {
                if (!this.Visible)
                    return;

                if (_gridGroupExpressions.Columns.Count == 0)
                    return;

                if (_gridGroupExpressions.Columns[0] is not DataGridViewComboboxColumnEx)
                    return;

                if (_gridGroupExpressions.Rows.Count == 0)
                    return;

                _gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
                _gridGroupExpressions.BeginEdit(false);
            }

            /// <summary>
            /// Fires for added, removed or edited expression rows alike.
            /// </summary>
            private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
            {
                OnGroupingChanged();
            }

        }

        public override Guid UserContext => SmartPanelContexts.BandedListGroupsSPGeneralContext;

        private string _currentName = string.Empty;
        /// <summary>
        /// Skips the change while UpdateUI is rebinding or when the value equals the recorded name;
        /// otherwise it records the name for GroupValidating, posts a uniqueness message and asks
        /// the owner to refresh the group name.
        /// </summary>
        private void OnGroupNameChanged(object sender, EventArgs e)
        {
            var typedValue = (TypedValueEditor)sender;
            var value = typedValue.Value.ToString();

            if (_suspendEvents || _currentName == value)
                return;

            _currentName = value;

            var message = new UserMessage(MessageKind.None, string.Empty, typedValue);
            if (!_owner.IsUniqueName(_currentName))
            {
                message = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, typedValue);
            }

            _userMessageProvider?.SetMessage(message);

            _owner.UpdateGroupName();
        }

        private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
            BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// The finally block clears _suspendEvents even on the early return; when nothing is
        /// selected, _currentName keeps its previous value.
        /// </summary>
        private void UpdateUI()
        {
            _activeGroup = _owner.SelectedBandedListGroup;

            _suspendEvents = true;
            try
            {
                var groupExists = _activeGroup != null;

                SetEnabledState(groupExists);

                if (!groupExists)
                {
                    ClearControls();
                    return;
                }

                _groupsGeneralEditor.ResetGroup(_activeGroup.Group);
                _currentName = _activeGroup.Group.Name;
            }
            finally
            {
                _suspendEvents = false;
            }
        }

        private void SetEnabledState(bool enabled)
        {
            _groupsGeneralEditor.Enabled = enabled;
        }

        private void ClearControls()
        {
            _groupsGeneralEditor.ResetGroup(new GroupWrapper(BandedListComponent));
        }

        public override void ValidatePage(CancelEventArgs e)
        {
            // Uses a null-conditional call because Dispose sets the editor to null.
            _groupsGeneralEditor?.ValidateEditor(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Invalidates the cache first so that DoLayout recomputes positions for the new client
            // size.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // For example, with a client width of 300 and an indent of 12, the editor
                        // is 288 wide; with a heading bottom of 20 and a gap of 6, it starts at Y
                        // 26.
                        var xIndent = LayoutUtils.GetIndention(ControlRendering, _groupsGeneralEditor);
                        var editorWidth = ClientSize.Width - xIndent;

                        var vGap = LayoutUtils.GetGap(ControlRendering, _headingLabel, _groupsGeneralEditor);
                        var editorY = _headingLabel.Bottom + vGap;

                        // Height is not included in BoundsSpecified, so the editor keeps its own
                        // height, and its Bottom becomes the page's desired height.
                        _groupsGeneralEditor.SetBounds(xIndent, editorY, editorWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        editorY = _groupsGeneralEditor.Bottom;

                        _cachedLayoutSize = new Size(Width, editorY);
                    }
                }
            }

            return _cachedLayoutSize;
        }

        /// <summary>
        /// Ignores constrainingSize and returns the cached size, which is Size.Empty until
        /// initialization completes.
        /// </summary>
        public Size GetDesiredSize(Size constrainingSize)
        {
            return DoLayout();
        }
    }
}
