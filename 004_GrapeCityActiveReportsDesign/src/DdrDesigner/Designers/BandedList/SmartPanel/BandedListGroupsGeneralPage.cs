/*
 * Edits the general settings of the banded list group that the owning groups page has selected:
 * its name, its group-on expressions, its document map label, its parent group and its enabled
 * flag. When the owner's selection changes, the page rebinds the nested editor through ResetGroup.
 * Every change the editor raises is pushed to the banded list component, and name edits are also
 * checked against the owner for uniqueness before the owner refreshes. Validation has two layers:
 * the editor first requires that a name and an expression are present together, then raises
 * GroupValidating, which the page answers with the owner's uniqueness check. The layout result is
 * cached until the next OnLayout, and GetDesiredSize reuses it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ResourcesDdrD = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using ResourcesSmartPanels = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// General page for the BandedList Groupings smart panels.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel.BandedListPageBase" />
    /// <seealso cref="GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ILayoutElement" />
    internal sealed class BandedListGroupsGeneralPage : BandedListPageBase, ILayoutElement
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor _groupsGeneralEditor;
        /// <summary>
        /// Resolved once in the constructor; the 'as' cast leaves it null when no
        /// IUserMessageProvider service is registered.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;
        /// <summary>
        /// Stays false until InitializeComponent finishes, so layout passes triggered while child
        /// controls are being added compute nothing.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Snapshot of the owner's selection taken by UpdateUI; null means no group is selected and
        /// the editor is disabled.
        /// </summary>
        private DesignBandedListGroup _activeGroup;
        /// <summary>
        /// Last group name this page has seen, set by UpdateUI and OnGroupNameChanged; it
        /// suppresses repeated notifications for the same value and is the name the GroupValidating
        /// handler checks for uniqueness.
        /// </summary>
        private string _currentName = string.Empty;
        /// <summary>
        /// True only while UpdateUI rebinds the editor, so value changes caused by rebinding are
        /// not treated as user edits of the name.
        /// </summary>
        private bool _suspendEvents;
        private readonly BandedListGroupsPageBase _owner;
        /// <summary>
        /// Size.Empty marks the cache as stale; OnLayout clears it and DoLayout fills it.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BandedListGroupsGeneralPage" /> class.
        /// </summary>
        /// <param name="bandedListDesigner">The bandedListDesigner.</param>
        /// <param name="owner">The owner.</param>
        public BandedListGroupsGeneralPage(BandedListDesigner bandedListDesigner, BandedListGroupsPageBase owner)
            : base(bandedListDesigner, "GroupGeneral_Panel")
        {
            // Must be assigned before InitializeComponent, which subscribes to the owner's event
            // and reads its selection through UpdateUI.
            _owner = owner;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponent();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // The null check covers validation after Dispose has released the editor; the editor
            // may set e.Cancel to keep focus here.
            if (_groupsGeneralEditor != null)
            {
                _groupsGeneralEditor.ValidateEditor(e);
            }

            base.OnValidating(e);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                TabIndex = 0,
                Text = ResourcesSmartPanels.General
            };

            _groupsGeneralEditor = new GeneralGroupsEditor(BandedListComponent, ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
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
        /// Starts from valid and turns invalid only when the owner reports _currentName as a
        /// duplicate; it checks the last name this page recorded, not the text currently in the
        /// editor.
        /// </summary>
        private void _groupsGeneralEditor_Validating(object sender, ValidateGroupEventArgs e)
        {
            e.Valid = true;
            if (!_owner.IsUniqueName(_currentName))
            {
                e.Valid = false;
            }
        }

        private void OnGroupChanged(object sender, EventArgs e)
        {
            // Reached for any change the editor reports: the name, label, parent, enabled flag or
            // edits to the expression list.
            BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_groupsGeneralEditor != null)
                {
                    _groupsGeneralEditor.Dispose();
                    _groupsGeneralEditor = null;
                }
                // Removing the handler stops the owner from holding a reference to this disposed
                // page through its event.
                _owner.SelectedBandedListGroupChanged -= OnSelectedBandedListGroupChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the user context.
        /// </summary>
        /// <value>The user context.</value>
        public override Guid UserContext
        {
            get { return SmartPanelContexts.BandedListGroupsSPGeneralContext; }
        }

        /// <summary>
        /// Called when [group name changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnGroupNameChanged(object sender, EventArgs e)
        {
            // The editor forwards the sender of its name field's ValueChanged, so the sender here
            // is that TypedValueEditor.
            TypedValueEditor editor = (TypedValueEditor)sender;
            string newValue = editor.Value.ToString();
            // Skips changes made while UpdateUI rebinds the editor, and repeats of the same name,
            // so the owner is updated only for real edits.
            if (_suspendEvents || _currentName == newValue)
            {
                return;
            }
            _currentName = newValue;
            // A message of kind None clears any earlier error on the editor; it is replaced with
            // an error only when the name is a duplicate.
            UserMessage userMessage = new UserMessage(MessageKind.None, string.Empty, editor);
            if (!_owner.IsUniqueName(_currentName))
            {
                userMessage = new UserMessage(MessageKind.Error, string.Format(ResourcesSmartPanels.InvalidGeneralGroupName, _currentName), editor);
            }

            _userMessageProvider.SetMessage(userMessage);

            // The owner is told to refresh even when the name is not unique; the error message
            // stays visible next to the editor.
            _owner.UpdateGroupName();
        }

        /// <summary>
        /// Called when [selected banded list group changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
            // Pushes the component update after rebinding, so the report item reflects the newly
            // selected group.
            BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        private void UpdateUI()
        {
            _activeGroup = _owner.SelectedBandedListGroup;
            _suspendEvents = true;
            try
            {
                bool isEnabled = _activeGroup != null;
                SetEnabledState(isEnabled);
                // With no selection, the editor is disabled and bound to a blank group so it shows
                // no stale values; _currentName keeps its previous value.
                if (!isEnabled)
                {
                    ClearControls();
                    return;
                }
                _groupsGeneralEditor.ResetGroup(_activeGroup.Group);
                // Recorded after ResetGroup so that later name edits are compared against the
                // bound group's name.
                _currentName = _activeGroup.Group.Name;
            }
            finally
            {
                // Resetting the flag in finally also covers the early return and any exception
                // thrown by ResetGroup.
                _suspendEvents = false;
            }
        }

        private void SetEnabledState(bool enabled)
        {
            _groupsGeneralEditor.Enabled = enabled;
        }

        /// <summary>
        /// Clears the controls.
        /// </summary>
        private void ClearControls()
        {
            // A fresh GroupWrapper for the same component serves as an empty placeholder binding.
            _groupsGeneralEditor.ResetGroup(new GroupWrapper(BandedListComponent));
        }

        /// <summary>
        /// Validates the page.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        public override void ValidatePage(CancelEventArgs e)
        {
            // The null-conditional call skips validation once the editor has been released.
            _groupsGeneralEditor?.ValidateEditor(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Clearing the cache first forces DoLayout to recompute for the new client size
            // instead of returning the old result.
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
                        int indention = LayoutUtils.GetIndention(ControlRendering, _groupsGeneralEditor);
                        // For example, a client width of 300 with an indention of 12 gives the
                        // editor a width of 288.
                        int width = ClientSize.Width - indention;

                        int gapBeforeControl = LayoutUtils.GetGap(ControlRendering, _headingLabel, _groupsGeneralEditor);
                        int top = _headingLabel.Bottom + gapBeforeControl;
                        // Height is passed as 0 but is not in BoundsSpecified, so the editor keeps
                        // its own height and only its position and width change.
                        _groupsGeneralEditor.SetBounds(indention, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        top = _groupsGeneralEditor.Bottom;
                        // The cached size uses the page's full Width and the editor's bottom edge
                        // as its height.
                        _cachedLayoutSize = new Size(Width, top);
                    }
                }
            }
            // Before initialization this returns Size.Empty, the initial value of the cache.
            return _cachedLayoutSize;
        }

        /// <summary>
        /// Gets the desired size of the form.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns></returns>
        public Size GetDesiredSize(Size availableSize)
        {
            // availableSize is ignored; the result depends on the current ClientSize through
            // DoLayout.
            return DoLayout();
        }
        private delegate void ValidatingEventHandler(object sender, ValidateGroupEventArgs e);

        /// <summary>
        /// Valid defaults to false, so a handler must set it; the page's handler sets it to true
        /// before checking uniqueness.
        /// </summary>
        internal sealed class ValidateGroupEventArgs
        {
            public bool Valid { get; set; }
        }

        private sealed class GeneralGroupsEditor : DesignerActionContainer
        {
            private TypedValueEditor _enabledEditor;
            private TypedValueEditor _typedValueName;
            /// <summary>
            /// Name of the group at the last ResetGroup; OnExpressionValidating uses it to restore
            /// a name the user cleared.
            /// </summary>
            private string _initialGroupName = string.Empty;
            private LabelEx _labelGroupOn;
            private DataGridView _gridGroupExpressions;
            private TypedValueEditor _typedValueDocumentMapLabel;
            private TypedValueEditor _typedValueParentGroup;
            private GroupWrapper _group;
            public event EventHandler GroupNameChanged;
            public event EventHandler GroupChanged;
            public event ValidatingEventHandler GroupValidating;

            private bool HasGroupExpression
            {
                get
                {
                    // An empty list or one holding only blank expressions yields false.
                    foreach (ExpressionInfoWrapper valueExpression in _group.GroupExpressions)
                    {
                        if (!string.IsNullOrEmpty((string)valueExpression.Expression))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// Passes a null group so the private constructor creates a blank GroupWrapper, and
            /// uses the document map caption for the label editor.
            /// </summary>
            public GeneralGroupsEditor(BandedListComponent bandedListComponent, IServiceProvider serviceProvider) : this(bandedListComponent, serviceProvider, null, ResourcesSmartPanels.DocumentMapLabel)
            {

            }

            private GeneralGroupsEditor(BandedListComponent bandedListComponent, IServiceProvider serviceProvider,
                GroupWrapper group, string labelCaption)
                : base(serviceProvider)
            {
                // The group must exist before InitializeComponent, because the editors created
                // there bind to _group.
                _group = group ?? new GroupWrapper(bandedListComponent);
                AttachedGroupExpressionsEvents();
                InitializeComponent(labelCaption);
                BindExpressionGrid();
            }

            public void ValidateEditor(CancelEventArgs e, bool canCancel = true)
            {
                UserMessage userMessage = Validate();
                UserMessageProvider.SetMessage(userMessage);
                if (userMessage.Kind == MessageKind.None)
                {
                    return;
                }
                // Callers pass false from grid validation so the error is shown without cancelling
                // and keeping focus in the grid.
                if (canCancel)
                {
                    e.Cancel = true;
                }
            }

            public void ResetGroup(GroupWrapper group)
            {
                // Detaching first stops the previous group's expression list from raising
                // GroupChanged after it has been replaced.
                DetachGroupExpressionsEvents();
                _group = group;
                AttachedGroupExpressionsEvents();
                _initialGroupName = _group.Name;
                // Each editor is rebound to the matching property of the new group, so editors
                // created in InitializeComponent follow the new selection.
                _typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_group, "Label");
                _typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_group, "Parent");
                _typedValueName.ComponentProperty = ComponentProperty.Create(_group, "Name");
                _enabledEditor.ComponentProperty = ComponentProperty.Create(_group, "Enabled");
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
            /// Creates the name, group-on, expression grid, label, parent and enabled controls
            /// bound to _group, wires their change and validation events, and sets up one combo box
            /// column over the expression's Expression property.
            /// </summary>
            private void InitializeComponent(string labelCaption)
            {
                _typedValueName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ResourcesSmartPanels.Name, _group, "Name");

                _labelGroupOn = new LabelEx(ServiceProvider, null);

                // _gridGroupExpressions
                _gridGroupExpressions = DataGridEx.SmartPanelGrid(ServiceProvider);

                _typedValueDocumentMapLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, labelCaption, _group, "Label");

                _typedValueParentGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ResourcesSmartPanels.ParentGroup, _group, "Parent");

                _enabledEditor = Editor(_group, "Enabled", ResourcesSmartPanels.GroupEnabled);
                _enabledEditor.ValueChanged += OnValueChanged;

                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Clear();
                    _typedValueName.ValueChanged += NameValueChanged;
                    _typedValueName.Validating += OnNameChanging;
                    _typedValueName.TabIndex = 0;
                    _typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
                    _typedValueParentGroup.ValueChanged += OnValueChanged;

                    // _labelGroupOn
                    _labelGroupOn.Text = ResourcesSmartPanels.GroupOn;
                    _labelGroupOn.AutoSize = true;
                    _labelGroupOn.TabStop = false;

                    // _gridGroupExpressions
                    _gridGroupExpressions.RowHeadersWidth = 16;
                    _gridGroupExpressions.RowHeadersVisible = false;
                    _gridGroupExpressions.BorderStyle = BorderStyle.None;
                    _gridGroupExpressions.TabIndex = 0;
                    _gridGroupExpressions.Validating += OnExpressionValidating;
                    var dataGridViewComboboxColumn = new DataGridViewComboboxColumnEx(ServiceProvider)
                    {
                        DataPropertyName = nameof(ExpressionInfoWrapper.Expression),
                        HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
                        Width = _gridGroupExpressions.Width,
                        DropDownStyle = ComboBoxStyle.DropDown,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                    };
                    _gridGroupExpressions.RowTemplate.Height = new ComboBox().Height + 3;
                    _gridGroupExpressions.Columns.Add(dataGridViewComboboxColumn);
                    Controls.Add(_typedValueName);
                    Controls.Add(_labelGroupOn);
                    Controls.Add(_gridGroupExpressions);
                    Controls.Add(_typedValueDocumentMapLabel);
                    Controls.Add(_typedValueParentGroup);
                    Controls.Add(_enabledEditor);
                }
            }

            private void NameValueChanged(object sender, EventArgs e)
            {
                // The name field raises both the name-specific event and the general change event.
                GroupNameChanged?.Invoke(sender, e);
                OnGroupingChanged();
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                OnGroupingChanged();
            }

            private void OnGroupingChanged()
            {
                GroupChanged?.Invoke(this, new EventArgs());
            }

            private void BindExpressionGrid()
            {
                try
                {
                    // Binding the grid to the group's expression list lets edits in the grid go
                    // straight into the group.
                    _gridGroupExpressions.DataSource = _group.GroupExpressions;
                    ((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems =
                        DropDownItems().Cast<object>().ToArray();
                }
                finally
                {
                    // Runs in finally so the first expression cell gets focus even when building
                    // the drop-down items throws.
                    SetFocus();
                }
            }

            /// <summary>
            /// Evaluated lazily: the value-expression entry comes first, followed by the field
            /// names of the selected component's data set when that lookup returns a
            /// StringCollection.
            /// </summary>
            private IEnumerable<string> DropDownItems()
            {
                yield return ResourcesDdrD.ValueExpression;
                if (DesignerUtilities.GetFieldsForSelectedComponentsDataSet(ServiceProvider) is StringCollection strColFields)
                {
                    foreach (var strField in strColFields)
                    {
                        yield return strField;
                    }
                }
            }

            private void OnExpressionValidating(object sender, CancelEventArgs e)
            {
                // Restores a cleared name while expressions remain: with an initial name of
                // Group1, an emptied name field and one non-empty expression, the name is set back
                // to Group1 in both the editor and the group.
                if (HasGroupExpression && _group.Name.Length == 0 && _initialGroupName.Length > 0)
                {
                    _typedValueName.Value = _initialGroupName;
                    _group.Name = _initialGroupName;
                }
                OnGroupingChanged();
                // Validates without cancelling, so the grid never traps focus but any error is
                // still shown.
                ValidateEditor(e, false);
            }

            protected override void Dispose(bool disposing)
            {
                if (_gridGroupExpressions != null)
                {
                    _gridGroupExpressions.Validating -= OnExpressionValidating;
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
                // The pairing check runs only while the grid exists and is enabled.
                if (_gridGroupExpressions != null && _gridGroupExpressions.Enabled)
                {
                    // Invalid when exactly one of name and expression is present; for example, the
                    // name Group1 with no expressions fails, and so does an expression with an
                    // empty name. Both empty, or both present, pass.
                    if ((HasGroupExpression && _group.Name.Length == 0) ||
                        (_group.Name.Length > 0 && !HasGroupExpression))
                    {
                        return new UserMessage(MessageKind.Error, ResourcesSmartPanels.InvalidGrouping, _gridGroupExpressions);
                    }
                }

                ValidateGroupEventArgs eventArgs = null;
                // Without subscribers eventArgs stays null and the name check is skipped.
                if (GroupValidating != null)
                {
                    eventArgs = new ValidateGroupEventArgs();
                    GroupValidating(this, eventArgs);
                }

                if (eventArgs != null && !eventArgs.Valid)
                {
                    return new UserMessage(MessageKind.Error, ResourcesSmartPanels.InvalidTableGroupName, _typedValueName);
                }

                // A None message tied to the grid clears a previous error when both checks pass.
                return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
            }

            private void OnNameChanging(object sender, CancelEventArgs e)
            {
                TypedValueEditor editor = (TypedValueEditor)sender;
                UserMessage userMessage = new UserMessage(MessageKind.None, string.Empty, editor);
                try
                {
                    string name = editor.Value.ToString();
                    // A disabled name editor skips the identifier check.
                    if (editor.Enabled && !IsValidName(name))
                    {
                        userMessage = new UserMessage(MessageKind.Error, string.Format(ResourcesSmartPanels.InvalidGeneralGroupName, name), editor);
                        // Only an invalid identifier cancels validation; the uniqueness failure
                        // below changes the message but leaves e.Cancel untouched.
                        e.Cancel = true;
                    }
                    ValidateGroupEventArgs eventArgs = null;
                    if (GroupValidating != null)
                    {
                        eventArgs = new ValidateGroupEventArgs();
                        GroupValidating(sender, eventArgs);
                        if (!eventArgs.Valid)
                        {
                            userMessage = new UserMessage(MessageKind.Error, ResourcesSmartPanels.InvalidTableGroupName, editor);
                        }
                    }
                }
                finally
                {
                    // Setting the message in finally means the outcome is reported even if reading
                    // the editor's value throws.
                    if (UserMessageProvider != null)
                    {
                        UserMessageProvider.SetMessage(userMessage);
                    }
                }
            }

            private static bool IsValidName(string name)
            {
                // Names must be valid CLR identifiers, as decided by DesignerUtilities.
                return DesignerUtilities.IsValidCLRIdentifier(name);
            }

            public void SetFocus()
            {
                // Each guard simply returns: when the editor is hidden, when the grid has no
                // columns, when the first column is not the combo box column, or when there are no
                // rows.
                if (!Visible)
                {
                    return;
                }
                if (_gridGroupExpressions.Columns.Count == 0)
                {
                    return;
                }
                if (!(_gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx))
                {
                    return;
                }
                if (_gridGroupExpressions.Rows.Count == 0)
                {
                    return;
                }
                _gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
                // Opens the first expression cell for editing without selecting its existing text.
                _gridGroupExpressions.BeginEdit(false);
            }

            private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
            {
                // Any add, remove or edit in the bound expression list counts as a grouping
                // change.
                OnGroupingChanged();
            }
        }
    }
}
