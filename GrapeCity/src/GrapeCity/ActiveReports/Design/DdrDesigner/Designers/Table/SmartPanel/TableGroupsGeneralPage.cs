/*
 * Hosts the General editor for table groups: a heading and a GeneralGroupsEditor stacked on a
 * scrollable page. UpdateUI loads the editor from the owner's selected group. When the owner is a
 * detail grouping page, it loads from the table details' grouping instead. UpdateUI runs again on
 * every SelectedTableGroupChanged. Name edits are checked for uniqueness through the owner,
 * reported through an optional message provider, then handed to the owner's UpdateTableGroupName.
 * Other grouping edits make a list-page owner recheck its tabs.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

    internal class TableGroupsGeneralPage : TablePageBase
    {
        #region Fields
        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor _groupsGeneralEditor;
        private IUserMessageProvider _userMessageProvider;

        private bool _isInitialized;
        private DesignTableGroup _activeTableGroup;
        /// <summary>
        /// Set only while UpdateUI resets the editor, so change events raised by that reset are not
        /// handled as user edits.
        /// </summary>
        private bool _suspendEvents;

        /// <summary>
        /// The last name seen. Name events carrying this same text are dropped.
        /// </summary>
        private string _currentName = string.Empty;
        private TableGroupsPageBase _owner;
        #endregion Fields

        #region Constructor
        public TableGroupsGeneralPage(TableDesigner designer, TableGroupsPageBase owner, bool isDetailGrouping) : base(designer, @"GroupGeneral_Panel", false)
        {
            _owner = owner;
            // The message provider may be absent. The name handler skips the message then.
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponent(isDetailGrouping);
        }
        #endregion Constructor

        #region UI manipulation methods
        /// <summary>
        /// UpdateUI runs before the owner's event is subscribed, so the first load uses whatever
        /// the owner has selected at construction time.
        /// </summary>
        private void InitializeComponent(bool isDetailGrouping)
        {
            this._isInitialized = false;

            //panel heading label
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                Dock = DockStyle.Top,
                TabIndex = 0,
                Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.General
            };

            //grouping general editor
            _groupsGeneralEditor = new GeneralGroupsEditor(this.ServiceProvider, isDetailGrouping)
            {
                Dock = DockStyle.Top,
            };
            _groupsGeneralEditor.GroupingNameChanged += this.OnGroupinNameChanged;
            _groupsGeneralEditor.GroupingChanged += this.OnGroupingChanged;

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(this.Stack(true, _headingLabel, _groupsGeneralEditor));
                this.AutoScroll = true;
                this.UpdateUI();
            }

            _owner.SelectedTableGroupChanged += this.OnSelectedTableGroupChanged;
            _isInitialized = true;
        }

        /// <summary>
        /// Example: "Group1" is selected and the user types "Group1x". _currentName becomes
        /// "Group1x". If the owner reports the name is not unique, an error message is set;
        /// otherwise a MessageKind.None message is set. In both cases the owner's
        /// UpdateTableGroupName runs next, even for a duplicate name.
        /// </summary>
        private void OnGroupinNameChanged(System.Object sender, System.EventArgs e)
        {
            var groupingNameEditor = (TypedValueEditor)sender;
            var newValue = groupingNameEditor.Value.ToString();
            if (_suspendEvents || _currentName == newValue)
                return;
            _currentName = newValue;
            UserMessage userMessage = new UserMessage(MessageKind.None, string.Empty, groupingNameEditor);
            // A disabled editor skips the uniqueness check and keeps the None message.
            if (groupingNameEditor.Enabled)
            {
                if (!_owner.IsUniqueName(_currentName))
                {
                    userMessage = new UserMessage(MessageKind.Error, GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.InvalidTableGroupName, groupingNameEditor);
                }
            }

            _userMessageProvider?.SetMessage(userMessage);
            _owner.UpdateTableGroupName();
        }

        /// <summary>
        /// Only a TableGroupsListPage owner has tabs to re-evaluate; for other owners this does
        /// nothing.
        /// </summary>
        private void OnGroupingChanged(System.Object sender, System.EventArgs e)
        {
            if (_owner is TableGroupsListPage)
            {
                ((TableGroupsListPage)_owner).CheckStateOfTabs();
            }
        }

        private void OnSelectedTableGroupChanged(object sender, System.EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The try/finally clears _suspendEvents on every path, including both early returns.
        /// </summary>
        private void UpdateUI()
        {

            _activeTableGroup = _owner.SelectedTableGroup;

            this._suspendEvents = true;
            try
            {
                // The detail branch builds its own wrapper over Table.Details.Grouping and sets an
                // initial name such as "Table1_Detail_Group" for a table named Table1. It does not
                // change _currentName or the enabled state.
                if (_owner.IsDetailGrouping)
                {
                    GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper grpg = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper();
                    grpg.Initialize(Table.Details.Grouping, Table);
                    _groupsGeneralEditor.ResetGrouping(grpg);
                    _groupsGeneralEditor.SetInitialGroupName(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_Detail_Group", Table.Name));
                    return;
                }

                var hasActiveTableGroup = _activeTableGroup != null;
                //If there is no ActiveTableGroup we should set disabled state for all properties
                this.SetEnabledState(hasActiveTableGroup);

                // With no selection the editor is disabled and reset to an empty wrapper;
                // _currentName keeps its previous value.
                if (!hasActiveTableGroup)
                {
                    this.ClearControls();
                    return;
                }

                this._groupsGeneralEditor.ResetGrouping(_activeTableGroup.Grouping);
                // Syncing _currentName here means that a later name event carrying the same name
                // is ignored.
                this._currentName = _activeTableGroup.Grouping.Name;
            }
            finally
            {
                this._suspendEvents = false;
            }
        }

        private void SetEnabledState(bool isEnabled)
        {
            this._groupsGeneralEditor.Enabled = isEnabled;

        }

        private void ClearControls()
        {
            _groupsGeneralEditor.ResetGrouping(new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper());
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validates the editoring table row group name.
        /// </summary>
        public override void ValidatePage(System.ComponentModel.CancelEventArgs e)
        {
            // Null-conditional because Dispose sets the editor to null.
            _groupsGeneralEditor?.ValidateEditor(e, true);
        }
        #endregion
        /// <summary>
        /// Disposes the general editor and sets the field to null, so ValidatePage called
        /// afterwards does nothing.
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
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detail grouping owners get their own General context id.
        /// </summary>
        public override System.Guid UserContext
        {
            get
            {
                if (_owner is TableDetailGroupsPage)
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableDetailGroupingSPGeneralContext;
                }
                else
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableGroupsSPGeneralContext;
                }
            }
        }
    }
}
