/*
 * Builds the "General" page of the report parameter designer: a heading, then editors and check
 * boxes stacked vertically, with six flags in a two-column grid. Every editor is bound to one
 * property of the parameter currently selected in the owning list page. When that selection
 * changes, UpdateUI rebinds all editors, or disables them and binds them to a blank parameter when
 * nothing is selected or the parameter is read-only. Name and prompt are checked on Validating; a
 * failure cancels the focus change, calls SetStateOfNonactiveTabs(false) on the list page and
 * posts an error when a message provider exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <include file='PBDDoc.xml' path='Documentation/Class[@name="ReportParameterGeneralPage"]/*'/>
	internal partial class ReportParameterGeneralPage: ReportPageBase
	{
		/// <include file='PBDDoc.xml' path='Documentation/Constructor[@name="ctor(ReportDesigner,ReportParametersListPage)"]/*'/>
		public ReportParameterGeneralPage(ReportParametersListPage tabHeader, ReportDesigner reportDesigner)
			: base(reportDesigner, false)
		{
			_cachedLayoutSize = Size.Empty;
			_listOwner = tabHeader;
			// The provider may be missing, so the cast can give null and both validation handlers
			// check for it before posting.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			// Must run before UpdateUI, which writes to the editor fields created here.
			InitializeComponent();
			UpdateUI();
		}

		/// <summary>
		/// Each editor starts bound to its own throwaway parameter so it has a property to show
		/// until UpdateUI rebinds it to the selected one.
		/// </summary>
		private void InitializeComponent()
		{
			AutoScroll = true;
			Controls.Clear();
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_typedValueName = Editor(
				new DesignReportParameter(),
				nameof(DesignReportParameter.Name),
				Resources.CommonSmartPanel.Name);
			_typedValueDataType = Editor(
				new DesignReportParameter(),
				nameof(DesignReportParameter.DataType),
				Resources.CommonSmartPanel.DataType);
			_typedValuePrompt = Editor(
				new DesignReportParameter(),
				nameof(DesignReportParameter.Prompt),
				Resources.CommonSmartPanel.Prompt);
			_typedValueSelectAllValue = Editor(
				new DesignReportParameter(),
				nameof(DesignReportParameter.SelectAllValue),
				Resources.CommonSmartPanel.SelectAllValue);
			_typedValueAllowNull = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.Nullable),
				Resources.CommonSmartPanel.AllowNullValue);
			_typedValueHidden = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.Hidden),
				Resources.CommonSmartPanel.HiddenParameter);
			_typedValueAllowBlank = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.AllowBlank),
				Resources.CommonSmartPanel.AllowBlankValue);
			_typedValueMultiValue = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.MultiValue),
				Resources.CommonSmartPanel.Multivalue);
			_typedValueMultiline = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.Multiline),
				Resources.CommonSmartPanel.Multiline);
			_typedValueFormat = Editor(
				new DesignReportParameter(),
				nameof(DesignReportParameter.DisplayFormat),
				Resources.CommonSmartPanel.DisplayFormatLabel);
			_enableEmptyArray = CheckBox(
				new DesignReportParameter(),
				nameof(DesignReportParameter.EnableEmptyArray),
				Resources.CommonSmartPanel.ReportParameter_EnableEmptyArray_DisplayName
			);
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
								 { _typedValueMultiValue, _enableEmptyArray },
							 },
							 true),
						 _typedValueFormat);
			using (new SuspendLayoutTransaction(this))
			{
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Resources.CommonSmartPanel.General;
				_typedValueName.EditControl.Control.Validating += OnNameChanged;
				_typedValuePrompt.Validating += OnPromptChanged;
				Controls.Add(_layout);
				_listOwner.SelectedReportParameterChanged += OnSelectedReportParameterChanged;
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		private void OnNameChanged(object sender, CancelEventArgs e)
		{
			// Tabs are re-enabled first and only switched off again on a failed check, so a valid
			// or unchanged name leaves them enabled.
			_listOwner.SetStateOfNonactiveTabs(true);
			var messageKind = MessageKind.None;
			var message = string.Empty;
			var testedName = _typedValueName.Value.ToString();
			var designReportParam = _typedValueName.ComponentProperty.Component as DesignReportParameter;
			// If the name hasnt change, dont show the warning
			if (designReportParam != null && testedName == designReportParam.Name)
			{
				// An unchanged name returns before any message is posted, so no warning appears
				// for a name equal to the parameter's own.
				return;
			}

			// Identifier syntax is tested before uniqueness, so a name that fails both reports
			// only the invalid-name message.
			if (!IsValidName(testedName))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				messageKind = MessageKind.Error;
				message = Resources.CommonSmartPanel.InvalidReportParameterNameMessage;
				e.Cancel = true;
			}
			else if (!_listOwner.IsUniqueName(testedName))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				messageKind = MessageKind.Error;
				message = Resources.CommonSmartPanel.NonUniqueReportParameterNameMessage;
				e.Cancel = true;
			}
			// On success this posts a None message with empty text for the name editor.
			if (_userMessageProvider != null)
			{
				var msg = new UserMessage(messageKind, message, _typedValueName);
				_userMessageProvider.SetMessage(msg);
			}
		}

		private static bool IsValidName(string name)
		{
			return DesignerHelper.IsValidCLRIdentifier(name);
		}

		private void OnPromptChanged(object sender, CancelEventArgs e)
		{
			_listOwner.SetStateOfNonactiveTabs(true);
			MessageKind messageKind = MessageKind.None;
			var message = string.Empty;
			// Both a null and an empty prompt count as missing and block leaving the field.
			if (string.IsNullOrEmpty(_typedValuePrompt.Value.ToString()))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				e.Cancel = true;
				messageKind = MessageKind.Error;
				message = Resources.CommonSmartPanel.EmptyParameterPromptMessage;
			}
			UserMessage msg = new UserMessage(messageKind, message, _typedValuePrompt);
			_userMessageProvider?.SetMessage(msg);
		}

		private void OnSelectedReportParameterChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void UpdateUI()
		{
			_activeReportParameter = _listOwner.SelectedReportParameter;
			_listOwner.SetStateOfNonactiveTabs(true);
			// A read-only parameter is handled like no selection: disabled editors showing blank
			// values.
			if (_activeReportParameter == null || _activeReportParameter.IsReadonly)
			{
				SetEnabledState(false);
				ClearControls();
				return;
			}
			SetEnabledState(true);
			// Layout is suspended while all eleven bindings change and resumed without an
			// immediate layout pass.
			SuspendLayout();
			_typedValueDataType.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.DataType));
			_typedValueName.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Name));
			_typedValuePrompt.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Prompt));
			_typedValueSelectAllValue.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.SelectAllValue));
			_typedValueAllowBlank.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.AllowBlank));
			_typedValueAllowNull.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Nullable));
			_typedValueHidden.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Hidden));
			_typedValueMultiValue.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.MultiValue));
			_typedValueMultiline.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.Multiline));
			_typedValueFormat.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.DisplayFormat));
			_enableEmptyArray.ComponentProperty = ComponentProperty.Create(_activeReportParameter, nameof(DesignReportParameter.EnableEmptyArray));
			ResumeLayout(performLayout: false);
		}

		private void SetEnabledState(bool isSelected)
		{
			// The short-circuit on isSelected keeps _activeReportParameter from being read when it
			// is null; every later line guards on isSelected or isText for the same reason.
			// Example: for a multi-value String parameter, SelectAllValue and EnableEmptyArray are
			// enabled, while AllowNull, Multiline and AllowBlank are disabled.
			bool isText = isSelected && _activeReportParameter.DataType == DesignReportParameter.ConvertFromParameterDataType(ReportParameterDataType.String, false);
			_typedValueDataType.Enabled = isSelected;
			_typedValueName.Enabled = isSelected;
			_typedValuePrompt.Enabled = isSelected;
			_typedValueSelectAllValue.Enabled = isSelected && _activeReportParameter.MultiValue;
			_typedValueAllowNull.Enabled = isSelected && !_activeReportParameter.MultiValue;
			_typedValueHidden.Enabled = isSelected;
			_typedValueMultiValue.Enabled = isSelected;
			_typedValueMultiline.Enabled = isText && !_activeReportParameter.MultiValue;
			_typedValueAllowBlank.Enabled = isText && !_activeReportParameter.MultiValue;
			// Display format is editable only for Date and DateTime parameters.
			_typedValueFormat.Enabled =
				isSelected && (_activeReportParameter.DataType == ReportParameterDesignDataType.Date ||
							   _activeReportParameter.DataType == ReportParameterDesignDataType.DateTime);
			_enableEmptyArray.Enabled = isSelected && _activeReportParameter.MultiValue;
		}

		private void ClearControls()
		{
			SuspendLayout();
			// A fresh parameter makes the disabled editors show default values instead of those of
			// the previously selected parameter.
			var reportParameter = new DesignReportParameter();
			_typedValueDataType.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.DataType));
			_typedValueName.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.Name));
			_typedValuePrompt.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.Prompt));
			_typedValueSelectAllValue.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.SelectAllValue));
			_typedValueAllowBlank.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.AllowBlank));
			_typedValueAllowNull.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.Nullable));
			_typedValueHidden.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.Hidden));
			_typedValueMultiValue.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.MultiValue));
			_typedValueMultiline.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.Multiline));
			_typedValueFormat.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.DisplayFormat));
			_enableEmptyArray.ComponentProperty = ComponentProperty.Create(reportParameter, nameof(DesignReportParameter.EnableEmptyArray));
			ResumeLayout(performLayout: false);
		}
	}
}
