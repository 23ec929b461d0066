/*
 * Edits the name and multi-value flag of one report slicer inside the slicers smart panel. The
 * constructor builds a heading and two editors, first bound to a throwaway DesignReportParameter,
 * and hooks name validation. SetSlicer later rebinds both editors to the chosen slicer. Given
 * null, it disables them and binds them to a fresh placeholder instead. When a typed name fails
 * validation, the edit is cancelled, an error goes to the user message provider if there is one,
 * and EnableDisable receives false so the owner can lock the other tabs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class ReportSlicerGeneralPage : ReportPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _typedValueName;
        private TypedValueEditor _typedValueMultiValue;
        private bool _isInitialized;
        private Size _cachedLayoutSize = Size.Empty;
        private DesignReportSlicer _activeReportParameter;
        private readonly IUserMessageProvider _userMessageProvider;
        private System.Windows.Forms.Control _layout;

        public ReportSlicerGeneralPage(ReportDesigner parent)
            : base(parent, false)
        {
            // The "as" cast yields null when no such service is registered; OnNameChanged then
            // posts no messages but still cancels bad names.
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

            InitializeComponent();
        }

        /// <summary>
        /// Set by the owning panel; it receives false while the typed name is invalid, and true
        /// when validation starts again or a slicer is loaded.
        /// </summary>
        public Action<Boolean> EnableDisable;

        private void InitializeComponent()
        {
            AutoScroll = true;
            Controls.Clear();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            _typedValueName = Editor(new DesignReportParameter(), nameof(DesignReportParameter.Name), CommonSmartPanel.Name);

            _typedValueMultiValue = CheckBox(new DesignReportParameter(), nameof(DesignReportParameter.MultiValue), CommonSmartPanel.Multivalue);

            _layout = Stack(
                _headingLabel,
                _typedValueName,
                _typedValueMultiValue);

            using (new SuspendLayoutTransaction(this))
            {
                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;

                _typedValueName.EditControl.Control.Validating += OnNameChanged;

                Controls.Add(_layout);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));

            }
            _isInitialized = true;

        }

        private void OnNameChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Tabs are re-enabled first so that a previously rejected name no longer locks them;
            // the failure branches below disable them again.
            SetStateOfNonactiveTabs(true);

            MessageKind messageKind = MessageKind.None;
            string message = string.Empty;

            var newName = _typedValueName.Value.ToString();

            // The slicer being checked comes from the editor's current binding, which SetSlicer
            // establishes, not from _activeReportParameter.
            var activeReportParameter = (DesignReportSlicer)_typedValueName.ComponentProperty.Component;

            // An unchanged name needs no validation, so the method returns without posting any
            // message.
            if (activeReportParameter != null && newName == activeReportParameter.Component.Name)
            {
                return;
            }

            var validationResult = activeReportParameter.ValidateName(newName);

            if (validationResult == NameValidationResult.Invalid)
            {
                SetStateOfNonactiveTabs(false);
                messageKind = MessageKind.Error;
                message = CommonSmartPanel.InvalidReportSlicerNameMessage;
                // Cancelling Validating keeps focus in the name box until an acceptable name is
                // entered.
                e.Cancel = true;
            }
            else if (validationResult == NameValidationResult.NonUniq)
            {
                SetStateOfNonactiveTabs(false);
                messageKind = MessageKind.Error;
                message = CommonSmartPanel.NonUniqueReportSlicerNameMessage;
                e.Cancel = true;
            }

            // For a valid name messageKind is still None and the text empty, so the provider still
            // gets a message tied to this editor.
            if (_userMessageProvider != null)
            {
                UserMessage indicatorMessage = new UserMessage(messageKind, message, _typedValueName);
                _userMessageProvider.SetMessage(indicatorMessage);
            }
        }

        private void SetStateOfNonactiveTabs(bool value)
        {
            EnableDisable?.Invoke(value);
        }

        public void SetSlicer(DesignReportSlicer activeReportParameter)
        {
            _activeReportParameter = activeReportParameter;
            // A newly loaded slicer starts with the other tabs enabled, whatever state the last
            // name check left behind.
            SetStateOfNonactiveTabs(true);

            if (_activeReportParameter == null)
            {
                SetEnabledState(false);
                ClearControls();
                return;
            }

            SetEnabledState(true);

            SuspendLayout();

            _typedValueName.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Name));
            _typedValueMultiValue.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.MultiValue));

            ResumeLayout(false);
        }

        private void SetEnabledState(bool enabled)
        {
            _typedValueName.Enabled = enabled;
            _typedValueMultiValue.Enabled = enabled;
        }

        private void ClearControls()
        {
            SuspendLayout();
            // A fresh, unattached parameter gives the editors a target so they stop pointing at
            // the previously shown slicer.
            var designReportParameter = new DesignReportParameter();
            _typedValueName.ComponentProperty = ComponentProperty.Create(designReportParameter, nameof(DesignReportParameter.Name));
            _typedValueMultiValue.ComponentProperty = ComponentProperty.Create(designReportParameter, nameof(DesignReportParameter.MultiValue));

            ResumeLayout(false);
        }
    }
}
