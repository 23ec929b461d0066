/*
 * Edits the general settings of the group that the owner page has selected: its name, group-on
 * expressions, document map label, parent group and enabled flag. The outer page listens for the
 * owner's selection change and rebinds the nested editor to the selected group. When nothing is
 * selected, it binds a blank wrapper and disables the editor. Editor events flow back up: name
 * edits are checked for uniqueness through the owner, and any change makes the banded list
 * component update and notify. Validation results go to a user message provider as error or empty
 * messages, and layout size is cached until the next layout pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed partial class BandedListGroupsGeneralPage : BandedListPageBase, ILayoutElement
    {
        /// <summary>
        /// _owner must be assigned before InitializeComponent runs, because InitializeComponent
        /// subscribes to the owner and calls UpdateUI, which reads the owner's selected group.
        /// </summary>
        public BandedListGroupsGeneralPage(BandedListDesigner designer, BandedListGroupsPageBase owner)
            : base(designer, "GroupGeneral_Panel")
        {
            _cachedLayoutSize = Size.Empty;
            _currentName = string.Empty;
            _owner = owner;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            this.InitializeComponent();
        }

        /// <summary>
        /// The editor is checked first so that a failed check has already set e.Cancel when the
        /// base class raises Validating.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            if (_groupsGeneralEditor != null)
            {
                _groupsGeneralEditor.ValidateEditor(e);
            }
            base.OnValidating(e);
        }

        /// <summary>
        /// _isInitialized stays false while controls are added, so any layout pass triggered
        /// meanwhile makes DoLayout return the cached empty size instead of positioning half-built
        /// controls. UpdateUI runs last to bind whatever group is already selected.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            //Create and add editor
            _headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
            _groupsGeneralEditor = new GeneralGroupsEditor(this.BandedListComponent, this.ServiceProvider);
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
        /// The name checked is _currentName, which OnGroupNameChanged and UpdateUI keep in step,
        /// not the editor's live value. The result is valid unless the owner reports a clash.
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
        /// Every edit in the nested editor, including grid list changes, ends up here and refreshes
        /// the component.
        /// </summary>
        private void OnGroupChanged(object sender, EventArgs e)
        {
            this.BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// The editor is nulled after disposal so that the null checks in OnValidating and
        /// ValidatePage skip it. The owner subscription is removed so the owner no longer calls
        /// into a disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_groupsGeneralEditor != null)
                {
                    _groupsGeneralEditor.Dispose();
                    _groupsGeneralEditor = null;
                }
                _owner.SelectedBandedListGroupChanged -= OnSelectedBandedListGroupChanged;
            }
            base.Dispose(disposing);
        }


        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.BandedListGroupsSPGeneralContext;
            }
        }

        /// <summary>
        /// Events raised while UpdateUI rebinds the editor are ignored, as are repeats of the same
        /// name. Every other change posts a message, empty when the name is unique and an error
        /// otherwise. The owner's UpdateGroupName is then called even when the name is not unique.
        /// For example, renaming to a name another group already uses shows the formatted error but
        /// still updates the owner.
        /// </summary>
        private void OnGroupNameChanged(object sender, EventArgs e)
        {
            TypedValueEditor downTypedControl = (TypedValueEditor)sender;
            string currentName = downTypedControl.Value.ToString();
            if (_suspendEvents || _currentName == currentName)
            {
                return;
            }
            _currentName = currentName;
            UserMessage name = new UserMessage(MessageKind.None, string.Empty, downTypedControl);
            if (!_owner.IsUniqueName(_currentName))
            {
                name = new UserMessage(MessageKind.Error, string.Format(CommonSmartPanel.InvalidGeneralGroupName, _currentName), downTypedControl);
            }
            _userMessageProvider.SetMessage(name);
            _owner.UpdateGroupName();
        }

        /// <summary>
        /// The editor is rebound first so that the notification reflects the newly selected group.
        /// </summary>
        private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
            this.BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// _suspendEvents is raised while ResetGroup swaps the editor's bindings, because those
        /// swaps fire name-change events that would otherwise be treated as user edits. The finally
        /// block clears the flag on the early return too. With no selection, the editor is disabled
        /// and shows a fresh empty GroupWrapper.
        /// </summary>
        private void UpdateUI()
        {
            _activeGroup = _owner.SelectedBandedListGroup;
            _suspendEvents = true;
            try
            {
                bool bActiveGroupIsSelected = ((_activeGroup != null) ? true : false);
                SetEnabledState(bActiveGroupIsSelected);
                if (!bActiveGroupIsSelected)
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
            _groupsGeneralEditor.ResetGroup(new GroupWrapper(this.BandedListComponent));
        }

        /// <summary>
        /// A null-conditional call is used because Dispose sets the editor to null.
        /// </summary>
        public override void ValidatePage(CancelEventArgs e)
        {
            _groupsGeneralEditor?.ValidateEditor(e);
        }

        /// <summary>
        /// Clearing the cache forces DoLayout to recompute the positions for the new client size.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// The heading keeps its own position. The editor is placed below it after a
        /// rendering-dependent gap, indented, and as wide as the client area minus that indent. Its
        /// height is left to the editor itself, since BoundsSpecified omits Height. Example:
        /// heading bottom 20 and gap 6 put the editor at top 26; if the editor is 200 high, the
        /// cached size is (Width, 226).
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int indention = LayoutUtils.GetIndention(this.ControlRendering, _groupsGeneralEditor);
                        int width = base.ClientSize.Width - indention;
                        int gap = LayoutUtils.GetGap(this.ControlRendering, _headingLabel, _groupsGeneralEditor);
                        int height = _headingLabel.Bottom + gap;
                        _groupsGeneralEditor.SetBounds(indention, height, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);
                        height = _groupsGeneralEditor.Bottom;
                        _cachedLayoutSize = new Size(base.Width, height);
                    }
                }
            }
            return _cachedLayoutSize;
        }

        /// <summary>
        /// proposedSize is ignored; the desired size is whatever DoLayout cached.
        /// </summary>
        public Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }

        /// <summary>
        /// Handlers report their verdict through Valid, which defaults to false. A handler that is
        /// subscribed but never sets it therefore makes the check fail.
        /// </summary>
        internal sealed class ValidateGroupEventArgs
        {
            public ValidateGroupEventArgs()
            {
            }

            public bool Valid { get; set; }
        }

        private sealed partial class GeneralGroupsEditor : DesignerActionContainer
        {
            /// <summary>
            /// Declared with new, so these events hide base members of the same name; subscribers
            /// must hold a GeneralGroupsEditor reference to receive them.
            /// </summary>
            public new event EventHandler GroupNameChanged;

            public new event EventHandler GroupChanged;

            /// <summary>
            /// Raised by Validate and OnNameChanging. With no subscriber, the name check it stands
            /// for is skipped.
            /// </summary>
            public event BandedListGroupsGeneralPage.ValidatingEventHandler GroupValidating;

            /// <summary>
            /// Rows whose expression is null or empty, such as a blank new grid row, do not count
            /// as a group expression.
            /// </summary>
            private bool HasGroupExpression
            {
                get
                {
                    foreach (ExpressionInfoWrapper eiw in _group.GroupExpressions)
                    {
                        if (!string.IsNullOrEmpty(eiw.Expression))
                            return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Passing a null group makes the private constructor create an empty wrapper for the
            /// component.
            /// </summary>
            public GeneralGroupsEditor(BandedListComponent bandedListComponent, IServiceProvider serviceProvider)
                : this(bandedListComponent, serviceProvider, null, CommonSmartPanel.DocumentMapLabel)
            {
            }

            /// <summary>
            /// The order matters: list events are attached first, then controls are built and bound
            /// to _group, and only then is the grid bound to the group's expression list.
            /// </summary>
            private GeneralGroupsEditor(BandedListComponent bandedListComponent, IServiceProvider serviceProvider, GroupWrapper group, string docmentMapLabel)
              : base(serviceProvider)
            {
                this._initialGroupName = string.Empty;
                this._group = group ?? new GroupWrapper(bandedListComponent);
                this.AttachedGroupExpressionsEvents();
                this.InitializeComponent(docmentMapLabel);
                this.BindExpressionGrid();
            }

            /// <summary>
            /// The message is always posted, so a passing check clears any earlier error.
            /// cancelValidate is false when called from the grid, so focus may leave the grid while
            /// the error stays visible.
            /// </summary>
            public void ValidateEditor(CancelEventArgs eventArgument, bool cancelValidate = true)
            {
                UserMessage message = Validate();
                UserMessageProvider.SetMessage(message);
                if (message.Kind == MessageKind.None)
                {
                    return;
                }
                if (cancelValidate)
                {
                    eventArgument.Cancel = true;
                }
            }

            /// <summary>
            /// The old expression list is detached before the swap so its changes stop raising
            /// GroupChanged. _initialGroupName records the name that OnExpressionValidating
            /// restores if the user clears it. Each editor is then pointed at the same property on
            /// the new group.
            /// </summary>
            public void ResetGroup(GroupWrapper group)
            {
                this.DetachGroupExpressionsEvents();
                this._group = group;
                this.AttachedGroupExpressionsEvents();
                this._initialGroupName = this._group.Name;
                this._typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(this._group, "Label");
                this._typedValueParentGroup.ComponentProperty = ComponentProperty.Create(this._group, "Parent");
                this._typedValueName.ComponentProperty = ComponentProperty.Create(this._group, "Name");
                this._enabledEditor.ComponentProperty = ComponentProperty.Create(this._group, "Enabled");
                this.BindExpressionGrid();

            }

            /// <summary>
            /// Guards allow a group or an expression list that is null.
            /// </summary>
            private void AttachedGroupExpressionsEvents()
            {
                if (this._group != null)
                {
                    if (this._group.GroupExpressions != null)
                    {
                        this._group.GroupExpressions.ListChanged += this.OnGroupExpressionsChanged;
                    }
                }
            }

            private void DetachGroupExpressionsEvents()
            {
                if (this._group != null)
                {
                    if (this._group.GroupExpressions != null)
                    {
                        this._group.GroupExpressions.ListChanged -= this.OnGroupExpressionsChanged;
                    }
                }
            }

            /// <summary>
            /// The grid has a single combo column bound to each row's Expression property;
            /// BindExpressionGrid and SetFocus assume it is column 0. Rows are three pixels taller
            /// than a default ComboBox so the in-cell combo fits.
            /// </summary>
            private void InitializeComponent(string docmentMapLabel)
            {
                _typedValueName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, _group, "Name");
                _labelGroupOn = new LabelEx(this.ServiceProvider, null);
                _gridGroupExpressions = DataGridEx.SmartPanelGrid(this.ServiceProvider);
                _typedValueDocumentMapLabel = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, docmentMapLabel, this._group, "Label");
                _typedValueParentGroup = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ParentGroup, this._group, "Parent");
                _enabledEditor = Editor(this._group, "Enabled", CommonSmartPanel.GroupEnabled);
                _enabledEditor.ValueChanged += OnValueChanged;
                using (new SuspendLayoutTransaction(this, true))
                {

                    Controls.Clear();
                    _typedValueName.ValueChanged += TypedValueName_ValueChanged;
                    _typedValueName.Validating += this.OnNameChanging;
                    //Configuring controls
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
                    _gridGroupExpressions.Validating += this.OnExpressionValidating;
                    DataGridViewComboboxColumnEx column = new DataGridViewComboboxColumnEx(ServiceProvider)
                    {
                        DataPropertyName = "Expression",
                        HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
                        Width = _gridGroupExpressions.Width,
                        DropDownStyle = ComboBoxStyle.DropDown,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    };
                    _gridGroupExpressions.RowTemplate.Height = new ComboBox().Height + 3;
                    _gridGroupExpressions.Columns.Add(column);

                    this.Controls.Add(this._typedValueName);
                    this.Controls.Add(this._labelGroupOn);
                    this.Controls.Add(this._gridGroupExpressions);
                    this.Controls.Add(this._typedValueDocumentMapLabel);
                    this.Controls.Add(this._typedValueParentGroup);
                    this.Controls.Add(this._enabledEditor);
                }
            }

            /// <summary>
            /// The name editor is passed on as sender because the page's OnGroupNameChanged casts
            /// sender to TypedValueEditor.
            /// </summary>
            private void TypedValueName_ValueChanged(object sender, EventArgs e)
            {
                if (GroupNameChanged != null)
                {
                    GroupNameChanged(sender, e);
                }
                OnGroupingChanged();
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                OnGroupingChanged();
            }

            private void OnGroupingChanged()
            {
                if (GroupChanged != null)
                {
                    GroupChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// SetFocus runs in finally, so the grid still tries to enter edit mode on its first
            /// row even if binding throws.
            /// </summary>
            private void BindExpressionGrid()
            {
                try
                {
                    //Only for GroupExpressions currently
                    _gridGroupExpressions.DataSource = this._group.GroupExpressions;
                    ((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems = DropDownItems().Cast<object>().ToArray();
                }
                finally
                {
                    SetFocus();
                }
            }

            /// <summary>
            /// Items are produced lazily: first the resource string for each key in
            /// ValueExpression, then the field names of the selected component's dataset. Only the
            /// resource strings appear when no field list is available.
            /// </summary>
            private IEnumerable<string> DropDownItems()
            {
                foreach (string item in ValueExpression)
                {
                    yield return Resources.Ddr.Resources.ResourceManager.GetString(item);
                }
                StringCollection fields = DesignerHelper.GetFieldsForSelectedComponentsDataSet(this.ServiceProvider);
                if (fields == null)
                {
                    yield break;
                }
                foreach (string item2 in fields)
                {
                    yield return item2;
                }
            }

            /// <summary>
            /// If expressions exist but the user has emptied the name, the name recorded by
            /// ResetGroup is put back in both the editor and the group. This avoids the
            /// invalid-grouping error. Validation then runs without cancelling, so focus can still
            /// leave the grid.
            /// </summary>
            private void OnExpressionValidating(object sender, CancelEventArgs e)
            {
                if (HasGroupExpression && _group.Name.Length == 0 && _initialGroupName.Length > 0)
                {
                    _typedValueName.Value = _initialGroupName;  //_initialGroupName: we may delete the group name manually so the name is empty in the grid, must reset initialize name
                    _group.Name = _initialGroupName;
                }
                OnGroupingChanged();
                this.ValidateEditor(e, false);
            }

            /// <summary>
            /// An open cell edit is cancelled and its control hidden before the data source is
            /// removed, so no pending edit is pushed to the list being unbound.
            /// </summary>
            protected override void Dispose(bool disposing)
            {

                if (this._gridGroupExpressions != null)
                {
                    this._gridGroupExpressions.Validating -= this.OnExpressionValidating;
                    if (this._gridGroupExpressions.IsCurrentCellInEditMode)
                    {
                        this._gridGroupExpressions.CancelEdit();
                        this._gridGroupExpressions.EditingControl.Hide();
                    }
                    _gridGroupExpressions.DataSource = null;
                }

                if (this._typedValueName != null)
                {
                    this._typedValueName.ValueChanged -= TypedValueName_ValueChanged;
                    this._typedValueName.Validating -= this.OnNameChanging;
                }

                if (this._typedValueDocumentMapLabel != null)
                {
                    _typedValueDocumentMapLabel.ValueChanged -= OnValueChanged;
                }

                if (this._typedValueParentGroup != null)
                {
                    _typedValueParentGroup.ValueChanged -= OnValueChanged;
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// When the grid is enabled, name and expressions must be both present or both absent.
            /// For example, a name of "G" with no expression is an error, an empty name with an
            /// expression is an error, and both empty passes. The uniqueness check through
            /// GroupValidating runs only after the grouping check passes.
            /// </summary>
            private UserMessage Validate()
            {
                if (_gridGroupExpressions != null && _gridGroupExpressions.Enabled)
                {
                    if ((HasGroupExpression && _group.Name.Length == 0) || (_group.Name.Length > 0 && !HasGroupExpression))
                    {
                        return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping, _gridGroupExpressions);
                    }
                }
                ValidateGroupEventArgs e = null;
                if (this.GroupValidating != null)
                {
                    e = new ValidateGroupEventArgs();
                    this.GroupValidating(this, e);
                }
                if (e != null && !e.Valid)
                {
                    return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, this._typedValueName);
                }
                return new UserMessage(MessageKind.None, string.Empty, this._gridGroupExpressions);
            }

            /// <summary>
            /// Only an invalid identifier cancels validation; a duplicate name sets an error
            /// message but lets focus move on. If both fail, the duplicate-name message replaces
            /// the identifier message. Posting happens in finally, so a message is set even if a
            /// check throws.
            /// </summary>
            private void OnNameChanging(object sender, CancelEventArgs e)
            {
                TypedValueEditor downTypedControl = (TypedValueEditor)sender;
                UserMessage name = new UserMessage(MessageKind.None, string.Empty, downTypedControl);
                try
                {
                    string text = downTypedControl.Value.ToString();
                    if (downTypedControl.Enabled && !IsValidName(text))
                    {
                        name = new UserMessage(MessageKind.Error, string.Format(CommonSmartPanel.InvalidGeneralGroupName, text), downTypedControl);
                        e.Cancel = true;
                    }

                    ValidateGroupEventArgs e1 = null;
                    if (this.GroupValidating != null)
                    {
                        e1 = new ValidateGroupEventArgs();
                        this.GroupValidating(sender, e1);
                        if (!e1.Valid)
                        {
                            name = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, downTypedControl);
                        }
                    }

                }
                finally
                {
                    if (UserMessageProvider != null)
                    {
                        UserMessageProvider.SetMessage(name);
                    }
                }
            }

            /// <summary>
            /// A name is accepted only if it is a valid CLR identifier.
            /// </summary>
            private static bool IsValidName(string text)
            {
                return DesignerHelper.IsValidCLRIdentifier(text); 
            }

            /// <summary>
            /// Each guard returns silently when the grid is hidden, lacks the combo column or has
            /// no rows. Otherwise the first cell becomes current and opens for editing without
            /// selecting its text.
            /// </summary>
            public void SetFocus()
            {
                if (!this.Visible)
                {
                    return;
                }
                if (this._gridGroupExpressions.Columns.Count == 0)
                {
                    return;
                }
                if (!(this._gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx))
                {
                    return;
                }
                if (this._gridGroupExpressions.Rows.Count == 0)
                {
                    return;
                }
                this._gridGroupExpressions.CurrentCell = this._gridGroupExpressions.Rows[0].Cells[0];
                this._gridGroupExpressions.BeginEdit(false);
            }

            /// <summary>
            /// Adding, removing or editing expression rows counts as a grouping change.
            /// </summary>
            private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
            {
                OnGroupingChanged();
            }
        }

    }
}
