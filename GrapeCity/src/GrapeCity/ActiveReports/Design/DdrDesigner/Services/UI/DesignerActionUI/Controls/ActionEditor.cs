/*
 * Edits one DesignAction through a combo box of action types above a tab control without tab
 * headers that holds one page per type. Choosing a type writes it to the action and shows the
 * matching page. InitializeComponent builds every control bound to the current action, and
 * SetAction rebuilds them when another action is given. The combo selection is set from the action
 * after construction and again whenever the binding context changes. The Slice page exists only
 * when the report designer has slicers enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class ActionEditor : DesignerActionContainer
	{
		private TabControlEx _actionTabControl;
		private ControlGroupHeadingLabel _heading;
		private DesignAction _action;
		private bool _showHeading;
		private TabPage _drillthroughTabPage;
		private TabPage _bookmarkTabPage;
		private TypedValueEditor _bookmarkEditor;
		private TypedValueEditor _reportName;
		private TypedValueEditor _hyperlinkUrl;
		private TabPage _sliceTabPage;
		private TabPage _applyParametersTabPage;
		private TabPage _hyperlinkTabPage;
		private TabPage _noneTabPage;
		private ComboBoxEx _actionTypeComboBox;

		static ActionEditor()
		{
			//Needed to avoid missing string constants use in initializer
			EmbeddedResourceManager.InjectTo(
				new[] {typeof(CommonResources), typeof(CommonSmartPanel)});
		}

		public ActionEditor(IServiceProvider serviceProvider, DesignAction action) : this(serviceProvider, action, true)
		{
		}

		public ActionEditor(IServiceProvider serviceProvider, DesignAction action, bool showHeading) : base(serviceProvider)
		{
			// Every editor built below binds to this action, so a null action is rejected here.
			_action = action ?? throw new ArgumentNullException(nameof(action));
			_showHeading = showHeading;
			// Controls must exist before UpdateUI sets the combo selection, so this order is
			// required.
			InitializeComponent();
			UpdateUI();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_heading = new ControlGroupHeadingLabel(ServiceProvider) {Dock = DockStyle.Top, Text = ChartDataSmartPanel.ActionTitle,};
				if (_showHeading)
					Controls.Add(_heading);


				Controls.Add(new LabelEx(ServiceProvider, null) {Text = CommonSmartPanel.ActionEditor_ActionTypeLabel});
				var converter = new List<object>()
				{
					new {Title = CommonResources.ActionRootConverter_None, Type = DesignActionType.None},
					new {Title = CommonResources.ActionRootConverter_Drillthrough, Type = DesignActionType.Drillthrough},
					new {Title = CommonResources.ActionRootConverter_Bookmark, Type = DesignActionType.Bookmark},
					new {Title = CommonResources.ActionRootConverter_Hyperlink, Type = DesignActionType.Hyperlink}
				};

				_actionTypeComboBox = new ComboBoxEx(ServiceProvider, null)
				{
					DataSource = converter, ValueMember = "Type", DisplayMember = "Title",
					DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(0), Padding = new Padding(0)
				};
				_actionTypeComboBox.SelectedValueChanged += ActionTypeComboBoxOnSelectedValueChanged;
				Controls.Add(_actionTypeComboBox);
				_actionTabControl = new TabControlEx(ServiceProvider) {TabAppearance = TabAppearanceEx.None};
				_noneTabPage = _actionTabControl.AddTabPage(CommonSmartPanel.JumpToReport);
				_reportName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					CommonSmartPanel.ActionEditor_ReportLabel, _action, nameof(_action.ReportName));
				var editor = new ParameterEditor(ServiceProvider) { Height = 200 };
				editor.Initialize(_action.Parameters);
				_drillthroughTabPage = _actionTabControl.AddTabPage(CommonSmartPanel.JumpToReport, _reportName, editor);
				_bookmarkEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					CommonSmartPanel.ActionEditor_BookmarkLabel, _action, nameof(_action.BookmarkLink));
				_bookmarkTabPage = _actionTabControl.AddTabPage(CommonSmartPanel.JumpToBookmark, _bookmarkEditor);
				_hyperlinkUrl = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					CommonSmartPanel.ActionEditor_HyperlinkLabel, _action, nameof(_action.Hyperlink));
				_hyperlinkTabPage = _actionTabControl.AddTabPage(CommonSmartPanel.JumpToUrl, _hyperlinkUrl);
				var enableSlicers = GetReportDesigner()?.SlicersEnabled ?? false;
				if (enableSlicers)
				{
					var sliceEditor = new SliceActionEditor(ServiceProvider, _action.Slice) { Height = 200 };
					_sliceTabPage = _actionTabControl.AddTabPage(CommonSmartPanel.SliceAction, sliceEditor);
					converter.Add(new {Title = CommonResources.ActionRootConverter_Slice, Type = DesignActionType.Slice});
				}
				var applyParametersEditor = new ApplyParametersActionEditor(ServiceProvider,_action.ApplyParameters) { Height = 200}; 
				_applyParametersTabPage=_actionTabControl.AddTabPage(CommonSmartPanel.ApplyParametersAction,applyParametersEditor);
				converter.Add(new {Title=CommonResources.ActionRootConverter_ApplyParameters,Type = DesignActionType.ApplyParameters});

				Controls.Add(_actionTabControl);
			}
		}

		/// <summary>
		/// Returns null when the root component is not a PageReport or has no Report, so slicers
		/// stay off in that case.
		/// </summary>
		private ReportDesigner GetReportDesigner()
		{
			var designerHost = (IDesignerHost) ServiceProvider.GetService(typeof(IDesignerHost));
			var report = (designerHost.RootComponent as PageReport)?.Report;
			if (report == null)
				return null;
			return (ReportDesigner)designerHost.GetDesigner(report);
		}

		/// <summary>
		/// Sets the action's type on the combo again whenever the binding context changes, so the
		/// shown type matches the action.
		/// </summary>
		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			_actionTypeComboBox.SelectedValue = _action.ActionType;
		}

		/// <summary>
		/// A null selection is ignored. The type is written to the action before the page switches,
		/// and an unknown type throws.
		/// </summary>
		private void ActionTypeComboBoxOnSelectedValueChanged(object sender, EventArgs eventArgs)
		{
			var selection = _actionTypeComboBox.SelectedValue;
			if (selection is null) return;
			var selectedValue = (DesignActionType)selection;
			_action.ActionType = selectedValue;
			switch (selectedValue)
			{
				case DesignActionType.None:
					_actionTabControl.SelectTab(_noneTabPage);
					break;
				case DesignActionType.Bookmark:
					// The bookmark, drillthrough and hyperlink editors refresh their values from
					// the action before their page is shown.
					_bookmarkEditor.UpdateValue();
					_actionTabControl.SelectTab(_bookmarkTabPage);
					break;
				case DesignActionType.Drillthrough:
					_reportName.UpdateValue();
					_actionTabControl.SelectTab(_drillthroughTabPage);
					break;
				case DesignActionType.Hyperlink:
					_hyperlinkUrl.UpdateValue();
					_actionTabControl.SelectTab(_hyperlinkTabPage);
					break;
				case DesignActionType.Slice:
					_actionTabControl.SelectTab(_sliceTabPage);
					break;
				case DesignActionType.ApplyParameters:
					_actionTabControl.SelectTab(_applyParametersTabPage);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The same instance returns at once. Otherwise every control is rebuilt, because the old
		/// editors are still bound to the previous action.
		/// </summary>
		public void SetAction(DesignAction newAction)
		{
			if (ReferenceEquals(newAction, _action)) return;
			_action = newAction;
			InitializeComponent();
			UpdateUI();
		}

		/// <summary>
		/// Setting SelectedValue raises the combo's change handler, which writes the same type back
		/// and selects its page.
		/// </summary>
		private void UpdateUI()
		{
			var actionType = _action.ActionType;
			this._actionTypeComboBox.SelectedValue = actionType;
		}
	}
}
