/*
 * Shows a heading and a general-settings editor for the grouping selected on the owner page, and
 * checks renames against the owner. UpdateUI runs at construction and on each
 * SelectedGroupingChanged. It loads the owner's grouping wrapper into the editor, records its name
 * in _currentName, and enables the editor only while a grouping is active. While it loads,
 * _suspendEvents is raised so that the name check is skipped. OnGroupingNameChanging asks the
 * owner whether the new name is unique, reports the result through the owner's message provider,
 * and then either cancels the change or passes the name to the owner.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class MatrixGroupsGeneralPage : MatrixPageBase
    {
        #region Private Fields

        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor2 _generalGroupsEditor;
        private readonly MatrixGroupsPageBase _owner;
        /// <summary>
        /// True only inside UpdateUI's try block, so any name-changing event raised while a
        /// grouping loads is ignored.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// The last name seen, taken from the loaded grouping or from the editor. An event
        /// repeating it skips validation.
        /// </summary>
        private string _currentName;
        private GroupingWrapper _groupingWrapper;
        #endregion Private Fields

        #region Public Constructor

        public MatrixGroupsGeneralPage(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, false, "General_Panel")
        {
            _owner = owner;
            InitializeComponent();
            // Runs once here so the editor reflects the owner's current selection before any
            // change event arrives.
            UpdateUI();
        }

        #endregion Public Constructor

        #region Private Finctions

        /// <summary>
        /// Both controls dock to the top. WinForms docks the last-added control first, so adding
        /// the heading after the editor places it above.
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _generalGroupsEditor = new GeneralGroupsEditor2(ServiceProvider, Common.Label);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = Common.General;
                _headingLabel.Dock = DockStyle.Top;

                _generalGroupsEditor.GroupingNameChanging += OnGroupingNameChanging;
                _generalGroupsEditor.Dock = DockStyle.Top;
                _generalGroupsEditor.AutoSize = true;
                Controls.Add(_generalGroupsEditor);
                Controls.Add(_headingLabel);

                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        private void OnGroupingNameChanging(object sender, CancelEventArgs e)
        {
            var bSetError = false;
            var descriptorEditor = (TypedValueEditor)sender;
            string newValue = descriptorEditor.Value.ToString();
            // For example, loading a grouping named Group1 sets _currentName to Group1, so an
            // event carrying Group1 returns without sending any message.
            if (_suspendEvents || _currentName == newValue)
                return;

            // _currentName is updated before validation, so a rejected name is remembered too, and
            // entering that same value again returns at the check above.
            _currentName = newValue;
            // Starts as a MessageKind.None message, so a valid name is still reported to the
            // provider for this editor.
            UserMessage msg = new UserMessage(MessageKind.None, string.Empty, descriptorEditor);
            if (!_owner.IsUniqueName(_currentName))
            {
                msg = new UserMessage(MessageKind.Error, string.Format(Common.InvalidGeneralGroupName, _currentName), descriptorEditor);
                bSetError = true;

            }
            _owner.UserMessageProvider.SetMessage(msg);
            e.Cancel = bSetError;
            // The name is passed to the owner only when it is unique; otherwise the change in the
            // editor is cancelled.
            if (!bSetError)
                _owner.SetGroupingName(_currentName);
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            // The finally block clears the flag even if the owner or the editor throws during
            // loading.
            _suspendEvents = true;

            try
            {
                var hasActiveGrouping = _owner.HasActiveGrouping();
                if (hasActiveGrouping)
                {
                    _groupingWrapper = _owner.GetGroupingWrapper();
                    _generalGroupsEditor.ResetGrouping(_groupingWrapper);
                    _currentName = _groupingWrapper.Name;
                }
                _generalGroupsEditor.Enabled = hasActiveGrouping;
            }
            finally
            {
                _suspendEvents = false;
            }
            // Focus is requested after the flag is cleared, on every refresh.
            _generalGroupsEditor.SetFocus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check and reset let Dispose run more than once without touching a
                // disposed editor.
                if (_generalGroupsEditor != null)
                {
                    _generalGroupsEditor.Dispose();
                    _generalGroupsEditor = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion Private Finctions

        #region Overrides

        public override Guid UserContext
        {
            get
            {
                // Any owner other than the column-groups list page gets the row-groups context.
                if (_owner is MatrixColumnGroupsListPage)
                {
                    return Win.Internal.SmartPanelContexts.MatrixColumnGroupsSPGeneralContext;
                }
                return Win.Internal.SmartPanelContexts.MatrixRowGroupsSPGeneralContext;
            }
        }

        #endregion Overrides
    }
}
