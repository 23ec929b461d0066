/*
 * Shows and edits the General settings of whichever report parameter is selected in a
 * ReportParametersListPage. The constructor builds the editors against placeholder parameters and
 * stacks them with a two-column checkbox grid, then binds them through UpdateUI. Each
 * SelectedReportParameterChanged event from the list page rebinds every editor to the new
 * selection, or disables them and binds a blank parameter when nothing editable is selected.
 * Validating handlers on the name and prompt cancel the focus change on bad input, post an error
 * through the message provider and call SetStateOfNonactiveTabs(false) on the list page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Code Smell", "S3247:Duplicate casts should not be made", Justification = "<Pending>")]
	internal class ReportParameterGeneralPage : ReportPageBase
	{
		ChildPanelHeadingLabel _headingLabel;
		TypedValueEditor _typedValueName;
		TypedValueEditor _typedValueDataType;
		TypedValueEditor _typedValuePrompt;
		TypedValueEditor _typedValueSelectAllValue;
		TypedValueEditor _typedValueMultiValue;
		TypedValueEditor _typedValueAllowNull;
		TypedValueEditor _typedValueHidden;
		TypedValueEditor _typedValueAllowBlank;
		TypedValueEditor _typedValueMultiline;
		TypedValueEditor _typedValueFormat;
		TypedValueEditor _enableEmptyArray;
		/// <summary>
		/// The parameter the editors are currently bound to; null when the list has no selection,
		/// and read again by SetEnabledState.
		/// </summary>
		DesignReportParameter _activeReportParameter;
		/// <summary>
		/// Stays null when the service provider has no IUserMessageProvider, so both validation
		/// handlers guard every use of it.
		/// </summary>
		readonly IUserMessageProvider _userMessageProvider;
		readonly ReportParametersListPage _listOwner;

		public ReportParameterGeneralPage(ReportParametersListPage reportParameters, ReportDesigner reportDesigner)
			: base(reportDesigner, false)
		{
			_listOwner = reportParameters;
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			// UpdateUI assigns properties on the editors, so they must exist before it runs.
			InitializeComponent();
			UpdateUI();
		}

		/// <summary>
		/// Every editor starts bound to its own throwaway parameter, so each control exists and
		/// lays out before any real parameter is selected.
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
			_enableEmptyArray = CheckBox(new DesignReportParameter(), "EnableEmptyArray", CommonSmartPanel.ReportParameter_EnableEmptyArray_DisplayName);

			_layout = Stack(
				_headingLabel,
				_typedValueName,
				_typedValueDataType,
				_typedValuePrompt,
				_typedValueSelectAllValue,
				Grid(
				new Control[,]
				{
					{_typedValueAllowNull, _typedValueHidden },
					{_typedValueAllowBlank, _typedValueMultiline },
					{_typedValueMultiValue, _enableEmptyArray }
				}, true),
				_typedValueFormat);

			using (new SuspendLayoutTransaction(this))
			{
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.General;

				// CancelEventHandler handles editor.EditControl.Control.Validating

				_typedValueName.EditControl.Control.Validating += OnNameChanged;
				_typedValuePrompt.Validating += OnPromptChanged;

				Controls.Add(_layout);
				_listOwner.SelectedReportParameterChanged += OnSelectedReportParameterChanged;
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		/// <summary>
		/// Runs on Validating of the name's edit control, before the new value is accepted. The
		/// tabs are switched back on first, so a name that passes undoes an earlier failure.
		/// </summary>
		private void OnNameChanged(object sender, CancelEventArgs e)
		{
			_listOwner.SetStateOfNonactiveTabs(true);
			MessageKind messageKind = MessageKind.None;
			var message = string.Empty;
			string newName = _typedValueName.Value.ToString();

			// Keeping the current name returns at once; otherwise the uniqueness check would
			// compare the name against the parameter that already owns it.
			if (_typedValueName.ComponentProperty.Component is DesignReportParameter dp && newName == dp.Name)
			{
				return;
			}

			if (!IsValidName(newName))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				messageKind = MessageKind.Error;
				message = CommonSmartPanel.InvalidReportParameterNameMessage;
				e.Cancel = true;
			}
			else if (!_listOwner.IsUniqueName(newName))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				messageKind = MessageKind.Error;
				message = CommonSmartPanel.NonUniqueReportParameterNameMessage;
				e.Cancel = true;
			}

			// A name that passes sends a None message with empty text.
			if (_userMessageProvider != null)
			{
				var userMessage = new UserMessage(messageKind, message, _typedValueName);
				_userMessageProvider.SetMessage(userMessage);
			}
		}

		private static bool IsValidName(string newName)
		{
			return Win.Internal.DesignerUtilities.IsValidCLRIdentifier(newName);
		}

		private void OnPromptChanged(object sender, CancelEventArgs e)
		{
			_listOwner.SetStateOfNonactiveTabs(true);
			MessageKind messageKind = MessageKind.None;
			var message = string.Empty;

			// Only null or empty text fails here; the value is converted with ToString, so a
			// prompt of spaces passes.
			if (string.IsNullOrEmpty(_typedValuePrompt.Value.ToString()))
			{
				_listOwner.SetStateOfNonactiveTabs(false);
				e.Cancel = true;
				messageKind = MessageKind.Error;
				message = CommonSmartPanel.EmptyParameterPromptMessage;
			}

			var userMessage = new UserMessage(messageKind, message, _typedValuePrompt);
			// Like the name handler, this checks the message provider for null before
			// use.
			_userMessageProvider?.SetMessage(userMessage);
		}

		void OnSelectedReportParameterChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// The list page is read again on every call, so this method serves both the constructor
		/// and the selection event.
		/// </summary>
		void UpdateUI()
		{
			_activeReportParameter = _listOwner.SelectedReportParameter;
			_listOwner.SetStateOfNonactiveTabs(true);

			// Read-only parameters get the same treatment as no selection: disabled editors
			// showing blank defaults.
			if (_activeReportParameter == null || _activeReportParameter.IsReadonly)
			{
				SetEnabledState(false);
				ClearControls();
				return;
			}

			SetEnabledState(true);
			// Layout is suspended while all eleven editors are rebound, so the panel lays out once
			// when it resumes.
			SuspendLayout();
			_typedValueDataType.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "DataType");
			_typedValueName.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "Name");
			_typedValuePrompt.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "Prompt");
			_typedValueSelectAllValue.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "SelectAllValue");
			_typedValueAllowBlank.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "AllowBlank");
			_typedValueAllowNull.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "Nullable");
			_typedValueHidden.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "Hidden");
			_typedValueMultiValue.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "MultiValue");
			_typedValueMultiline.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "Multiline");
			_typedValueFormat.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "DisplayFormat");
			_enableEmptyArray.ComponentProperty = ComponentProperty.Create(_activeReportParameter, "EnableEmptyArray");
			ResumeLayout(false);
		}

		/// <summary>
		/// Every condition starts with enable, so a false argument short-circuits before
		/// _activeReportParameter, which may be null, is read. Example: a String parameter with
		/// MultiValue set enables SelectAllValue and EnableEmptyArray but disables AllowNull,
		/// Multiline and AllowBlank.
		/// </summary>
		void SetEnabledState(bool enable)
		{
			bool stringType = enable && (_activeReportParameter.DataType == DesignReportParameter.ConvertFromParameterDataType(
				ReportParameterDataType.String, false));
			_typedValueDataType.Enabled = enable;
			_typedValueName.Enabled = enable;
			_typedValuePrompt.Enabled = enable;
			_typedValueSelectAllValue.Enabled = enable && _activeReportParameter.MultiValue;
			_typedValueAllowNull.Enabled = enable && !_activeReportParameter.MultiValue;
			_typedValueHidden.Enabled = enable;
			_typedValueMultiValue.Enabled = enable;
			// stringType already includes enable, so these two lines are also safe to evaluate
			// with no parameter selected.
			_typedValueMultiline.Enabled = stringType && !_activeReportParameter.MultiValue;
			_typedValueAllowBlank.Enabled = stringType && !_activeReportParameter.MultiValue;
			// The display format applies only to the Date and DateTime types.
			_typedValueFormat.Enabled = enable && (_activeReportParameter.DataType == ReportParameterDesignDataType.Date
				|| _activeReportParameter.DataType == ReportParameterDesignDataType.DateTime);
			_enableEmptyArray.Enabled = enable && _activeReportParameter.MultiValue;
		}

		/// <summary>
		/// Binding to a new parameter rather than the last selection keeps edits from reaching a
		/// parameter that is no longer shown.
		/// </summary>
		void ClearControls()
		{
			SuspendLayout();
			var parameter = new DesignReportParameter();
			_typedValueDataType.ComponentProperty = ComponentProperty.Create(parameter, "DataType");
			_typedValueName.ComponentProperty = ComponentProperty.Create(parameter, "Name");
			_typedValuePrompt.ComponentProperty = ComponentProperty.Create(parameter, "Prompt");
			_typedValueSelectAllValue.ComponentProperty = ComponentProperty.Create(parameter, "SelectAllValue");
			_typedValueAllowBlank.ComponentProperty = ComponentProperty.Create(parameter, "AllowBlank");
			_typedValueAllowNull.ComponentProperty = ComponentProperty.Create(parameter, "Nullable");
			_typedValueHidden.ComponentProperty = ComponentProperty.Create(parameter, "Hidden");
			_typedValueMultiValue.ComponentProperty = ComponentProperty.Create(parameter, "MultiValue");
			_typedValueMultiline.ComponentProperty = ComponentProperty.Create(parameter, "Multiline");
			_typedValueFormat.ComponentProperty = ComponentProperty.Create(parameter, "DisplayFormat");
			_enableEmptyArray.ComponentProperty = ComponentProperty.Create(parameter, "EnableEmptyArray");
			ResumeLayout(false);
		}

		/// <summary>
		/// Root control built by Stack in InitializeComponent; it is the only control this page
		/// adds directly.
		/// </summary>
		private System.Windows.Forms.Control _layout;

		private System.Drawing.Size _cachedLayoutSize = System.Drawing.Size.Empty;
	}
}
