/*
 * Builds a settings page that edits the general properties of the report parameter selected in an
 * owning list page, with one editor bound to each property of that parameter. The page subscribes
 * to the owner's selection-changed event, and UpdateUI rebinds every editor on each change. A
 * missing or read-only selection disables the editors and binds them to a throwaway parameter
 * instead. Name and prompt edits are checked while the editors validate: a failed check cancels
 * validation, posts an error through the message provider if there is one, and calls the owner's
 * SetStateOfNonactiveTabs with false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services;
using System.Windows.Forms.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using ReportParameter = GrapeCity.ActiveReports.PageReportModel.ReportParameter;
using ReportParameterDataType = GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class ReportParameterGeneralPage : ReportPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _typedValueName;
        private TypedValueEditor _typedValueDataType;
        private TypedValueEditor _typedValuePrompt;
        private TypedValueEditor _typedValueSelectAllValue;
        private TypedValueEditor _typedValueMultiValue;
        private TypedValueEditor _typedValueAllowNull;
        private TypedValueEditor _typedValueHidden;
        private TypedValueEditor _typedValueAllowBlank;
        private TypedValueEditor _typedValueMultiline;
        private TypedValueEditor _typedValueFormat;
        /// <summary>
        /// The selection captured by UpdateUI. It can be null, and SetEnabledState reads it only
        /// when the page is enabled.
        /// </summary>
        private DesignReportParameter _activeReportParameter;
        /// <summary>
        /// Set by a service lookup that can yield null, so both validators check it before posting.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;
        private readonly ReportParametersListPage _listOwner;
        /// <summary>
        /// The single stacked container that holds every editor; it is the only child added to the
        /// page.
        /// </summary>
        private Control _layout;
        private Size _cachedLayoutSize = Size.Empty;

        /// <summary>
        /// The owner is stored before InitializeComponent runs, because that method subscribes to
        /// the owner's event. UpdateUI then shows whatever the owner has already selected.
        /// </summary>
        public ReportParameterGeneralPage(ReportParametersListPage owner, ReportDesigner designer) : base(designer, false)
        {
            _listOwner = owner;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponent();
            UpdateUI();
        }

        /// <summary>
        /// Each editor starts bound to its own new DesignReportParameter, so every control has a
        /// property to display before a real selection exists. The checkbox grid has three rows of
        /// two cells, with an empty last cell.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            Controls.Clear();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            _typedValueName = Editor(new DesignReportParameter(), "Name", CommonSmartPanel.Name);
            _typedValueDataType = Editor(new DesignReportParameter(), "DataType", CommonSmartPanel.DataType);
            _typedValuePrompt = Editor(new DesignReportParameter(), "Prompt", CommonSmartPanel.Prompt);
            _typedValueSelectAllValue = Editor(new DesignReportParameter(), "SelectAllValue", CommonSmartPanel.SelectAllValue);

            _typedValueAllowNull = CheckBox(new DesignReportParameter(), "Nullable", CommonSmartPanel.AllowNullValue);
            _typedValueHidden = CheckBox(new DesignReportParameter(), "Hidden", CommonSmartPanel.HiddenParameter);
            _typedValueAllowBlank = CheckBox(new DesignReportParameter(), "AllowBlank", CommonSmartPanel.AllowBlankValue);
            _typedValueMultiValue = CheckBox(new DesignReportParameter(), "MultiValue", CommonSmartPanel.Multivalue);
            _typedValueMultiline = CheckBox(new DesignReportParameter(), "Multiline", CommonSmartPanel.Multiline);

            _typedValueFormat = Editor(new DesignReportParameter(), "DisplayFormat", CommonSmartPanel.DisplayFormatLabel);

            _layout = Stack(
                _headingLabel,
                _typedValueName,
                _typedValueDataType,
                _typedValuePrompt,
                _typedValueSelectAllValue,
                Grid(
                    new Control[,]
                    {
                        { _typedValueAllowNull, _typedValueHidden },
                        { _typedValueAllowBlank, _typedValueMultiline },
                        { _typedValueMultiValue, null }
                    }, true),
                _typedValueFormat);

            using (new SuspendLayoutTransaction(this))
            {
                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;

                _typedValueName.EditControl.Control.Validating += OnNameChanged;
                _typedValuePrompt.Validating += OnPromptChanged;

                Controls.Add(_layout);
                _listOwner.SelectedReportParameterChanged += OnSelectedReportParameterChanged;
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Every run first calls SetStateOfNonactiveTabs with true and marks the outcome as no
        /// message. An invalid identifier is reported before uniqueness is checked, and either
        /// failure cancels validation so focus stays in the name editor.
        /// </summary>
        private void OnNameChanged(object sender, CancelEventArgs e)
        {
            _listOwner.SetStateOfNonactiveTabs(true);
            MessageKind messageKind = MessageKind.None;
            var message = string.Empty;
            var name = _typedValueName.Value.ToString();

            var contextReportParameter = _typedValueName.ComponentProperty.Component as DesignReportParameter;
            // If the name is unchanged, the method returns before either check and before any
            // message is posted. The tabs stay as reset at the start of the method.
            if (contextReportParameter != null && name == contextReportParameter.Name)
            {
                return;
            }
            
            if (!IsValidName(name))
            {
                _listOwner.SetStateOfNonactiveTabs(false);
                messageKind = MessageKind.Error;
                message = CommonSmartPanel.InvalidReportParameterNameMessage;
                e.Cancel = true;
            }
            else if (!_listOwner.IsUniqueName(name))
            {
                _listOwner.SetStateOfNonactiveTabs(false);
                messageKind = MessageKind.Error;
                message = CommonSmartPanel.NonUniqueReportParameterNameMessage;
                e.Cancel = true;
            }

            // A passing name still posts a message, with kind None and empty text. This replaces
            // any earlier error shown for the name editor.
            if (_userMessageProvider != null)
            {
                var userMessage = new UserMessage(messageKind, message, _typedValueName);
                _userMessageProvider.SetMessage(userMessage);
            }
        }

        /// <summary>
        /// Validity is decided entirely by the identifier rule in ReportDesignHelpers.
        /// </summary>
        private static bool IsValidName(string name)
        {
            return ReportDesignHelpers.IsValidCLRIdentifier(name);
        }

        /// <summary>
        /// Follows the same pattern as the name check. A null or empty prompt cancels validation
        /// and reports an error; otherwise an empty None message clears any earlier error.
        /// </summary>
        private void OnPromptChanged(object sender, CancelEventArgs e)
        {
            _listOwner.SetStateOfNonactiveTabs(true);
            MessageKind messageKind = MessageKind.None;
            var message = string.Empty;
            if (string.IsNullOrEmpty(_typedValuePrompt.Value.ToString()))
            {
                _listOwner.SetStateOfNonactiveTabs(false);
                e.Cancel = true;
                messageKind = MessageKind.Error;
                message = CommonSmartPanel.EmptyParameterPromptMessage;
            }
            var userMessage = new UserMessage(messageKind, message, _typedValuePrompt);
            // As in the name check, the constructor lookup can yield no message provider.
            _userMessageProvider?.SetMessage(userMessage);
        }

        private void OnSelectedReportParameterChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Rebinds all ten editors to the current selection. SetEnabledState runs before the
        /// editors are rebound, so the enabled flags reflect the new parameter.
        /// </summary>
        private void UpdateUI()
        {
            _activeReportParameter = _listOwner.SelectedReportParameter;

            //Deactivate the warning status in other tabs while reloading 
            _listOwner.SetStateOfNonactiveTabs(true);
            // A read-only parameter is treated like no selection: its values are not shown, and
            // the editors stay disabled.
            if (_activeReportParameter == null || _activeReportParameter.IsReadonly)
            {
                SetEnabledState(false);
                ClearControls();
                return;
            }
            SetEnabledState(true);

            // Suspending layout batches the rebinding. ResumeLayout(false) restores layout without
            // forcing an immediate layout pass.
            SuspendLayout();
            _typedValueDataType.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "DataType");
            _typedValueName.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "Name");
            _typedValuePrompt.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "Prompt");
            _typedValueSelectAllValue.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "SelectAllValue");
            _typedValueAllowBlank.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "AllowBlank");
            _typedValueAllowNull.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "Nullable");
            _typedValueHidden.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "Hidden");
            _typedValueMultiValue.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "MultiValue");
            _typedValueMultiline.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "Multiline");
            _typedValueFormat.ComponentProperty =
                ComponentProperty.Create(_activeReportParameter, "DisplayFormat");
            ResumeLayout(false);
        }

        /// <summary>
        /// Every &amp;&amp; test short-circuits on false, so the possibly null selection is never
        /// read when the page is disabled. For example, a multi-value String parameter enables
        /// SelectAllValue but disables AllowNull, Multiline and AllowBlank. The format editor is
        /// enabled only for Date and DateTime.
        /// </summary>
        private void SetEnabledState(bool parameterNotReadonly)
        {
            // The String data type is converted to the designer's type representation before
            // comparing, because DataType is held in that representation.
            bool isString = parameterNotReadonly && _activeReportParameter.DataType == DesignReportParameter.ConvertFromParameterDataType(ReportParameterDataType.String, false);
            _typedValueDataType.Enabled = parameterNotReadonly;
            _typedValueName.Enabled = parameterNotReadonly;
            _typedValuePrompt.Enabled = parameterNotReadonly;
            _typedValueSelectAllValue.Enabled = parameterNotReadonly && _activeReportParameter.MultiValue;
            _typedValueAllowNull.Enabled = parameterNotReadonly && !_activeReportParameter.MultiValue;
            _typedValueHidden.Enabled = parameterNotReadonly;
            _typedValueMultiValue.Enabled = parameterNotReadonly;
            _typedValueMultiline.Enabled = isString && !_activeReportParameter.MultiValue;
            _typedValueAllowBlank.Enabled = isString && !_activeReportParameter.MultiValue;
            _typedValueFormat.Enabled = parameterNotReadonly &&
                (_activeReportParameter.DataType == ReportParameterDesignDataType.Date
                || _activeReportParameter.DataType == ReportParameterDesignDataType.DateTime);
        }
        /// <summary>
        /// Binds every editor to a single fresh parameter, so the editors show its default values.
        /// Any edits made now land on that throwaway object rather than on a report parameter.
        /// </summary>
        private void ClearControls()
        {
            SuspendLayout();

            // Temporary parameter for clearing properties
            DesignReportParameter dummyParameter = new DesignReportParameter();

            _typedValueDataType.ComponentProperty = ComponentProperty.Create(dummyParameter, "DataType");
            _typedValueName.ComponentProperty = ComponentProperty.Create(dummyParameter, "Name");
            _typedValuePrompt.ComponentProperty = ComponentProperty.Create(dummyParameter, "Prompt");
            _typedValueSelectAllValue.ComponentProperty = ComponentProperty.Create(dummyParameter, "SelectAllValue");
            _typedValueAllowBlank.ComponentProperty = ComponentProperty.Create(dummyParameter, "AllowBlank");
            _typedValueAllowNull.ComponentProperty = ComponentProperty.Create(dummyParameter, "Nullable");
            _typedValueHidden.ComponentProperty = ComponentProperty.Create(dummyParameter, "Hidden");
            _typedValueMultiValue.ComponentProperty = ComponentProperty.Create(dummyParameter, "MultiValue");
            _typedValueMultiline.ComponentProperty = ComponentProperty.Create(dummyParameter, "Multiline");
            _typedValueFormat.ComponentProperty = ComponentProperty.Create(dummyParameter, "DisplayFormat");

            ResumeLayout(false);
        }
    }
}
