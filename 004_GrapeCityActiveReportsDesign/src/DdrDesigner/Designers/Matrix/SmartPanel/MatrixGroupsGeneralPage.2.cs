/*
 * Lets the user view and rename the matrix grouping selected on the owner page. UpdateUI runs from
 * the constructor and on each SelectedGroupingChanged event. It loads the owner's grouping wrapper
 * into the editor, remembers its name and enables the editor only when a grouping is active,
 * raising _suspendEvents so the load does not count as a rename. OnGroupingNameChanging checks
 * each new label value for uniqueness through the owner and reports the result through the owner's
 * message provider. It writes an accepted name back with SetGroupingName.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixGroupsGeneralPage : MatrixPageBase
    {
        public MatrixGroupsGeneralPage(Matrix.MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, false, "General_Panel")
        {
            _owner = owner;
            InitializeComponent();
            UpdateUI();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _generalGroupsEditor = new GeneralGroupsEditor2(ServiceProvider, CommonSmartPanel.Label);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;
                _headingLabel.Dock = System.Windows.Forms.DockStyle.Top;
                _generalGroupsEditor.GroupingNameChanging += OnGroupingNameChanging;
                _generalGroupsEditor.Dock = System.Windows.Forms.DockStyle.Top;
                _generalGroupsEditor.AutoSize = true;
                Controls.Add(_generalGroupsEditor);
                Controls.Add(_headingLabel);
                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        private void OnGroupingNameChanging(object sender, CancelEventArgs e)
        {
            var valid = false;
            var labelEditor = (TypedValueEditor)sender;
            var value = labelEditor.Value.ToString();
            // Repeated events for an unchanged value are ignored, as are events raised while
            // UpdateUI is loading a grouping.
            if (_suspendEvents || _currentName == value)
            {
                return;
            }
            _currentName = value;
            // A unique name sends a MessageKind.None message, and a name that is already taken
            // sends an error message in its place.
            var message = new UserMessage(MessageKind.None, string.Empty, labelEditor);
            if (!_owner.IsUniqueName(_currentName))
            {
                message = new UserMessage(MessageKind.Error,
                    string.Format(CommonSmartPanel.InvalidGeneralGroupName, _currentName), labelEditor);
                valid = true;
            }
            _owner.UserMessageProvider.SetMessage(message);
            // A duplicate name sets the flag, so the change is cancelled and SetGroupingName is
            // not called for it.
            e.Cancel = valid;
            // The name is passed to the owner only when the change was not cancelled.
            if (!valid)
            {
                _owner.SetGroupingName(_currentName);
            }
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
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
                // The flag is cleared in finally so that an exception during the reload cannot
                // leave rename handling switched off.
                _suspendEvents = false;
            }
            // Focus moves to the editor after every reload, including when it has just been
            // disabled.
            _generalGroupsEditor.SetFocus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_generalGroupsEditor != null)
                {
                    _generalGroupsEditor.Dispose();
                    _generalGroupsEditor = null;
                }
            }
            base.Dispose(disposing);
        }

        public override Guid UserContext
        {
            get
            {
                return _owner is MatrixColumnGroupsListPage ? SmartPanelContexts.MatrixColumnGroupsSPGeneralContext : SmartPanelContexts.MatrixRowGroupsSPGeneralContext;
            }
        }
    }
}
