/*
 * Builds the General page of the chart grouping smart panel. It holds a heading, a grouping editor
 * over the owner's grouping wrapper and, only when the owner is a category grouping list, a label
 * editor. Name edits are validated and passed to the owner. When the owner's selected grouping
 * changes, UpdateUI rebinds the editors to the new selection, or to placeholders if nothing is
 * selected. While it rebinds, it raises _suspendEvents so that editor events caused by the reset
 * are ignored.
 */
using GrapeCity.ActiveReports.Chart.Chart;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Model;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartGroupsGeneralPage : ChartPageBase
	{
		/// <summary>
		/// The owner must be stored before InitializeComponent runs, because that method reads the
		/// grouping wrapper and the selection from it.
		/// </summary>
		public ChartGroupsGeneralPage(DvChartDesigner designer, ChartGroupingPageBase owner)
			: base(designer, "General_Panel")
		{
			_listOwner = owner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_groupingWrapper = _listOwner.GetGroupingWrapper();
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			if (_listOwner is ChartCategoryGroupingListPage)
			{
				if (_listOwner.SelectedGrouping != null)
				{
					_categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Label, _listOwner.SelectedGrouping, "Label");
				}
				else
				{
					_categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Label, new StubDesigner(), "Label");
					_categoryLabel.Enabled = false;
				}
			}
			_generalGroupsEditor = new GeneralGroupsEditor(ServiceProvider, _groupingWrapper, false, true, true);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.General;
				_generalGroupsEditor.GroupingNameChanged += OnGroupingNameChanged;
				_generalGroupsEditor.GroupingChanged += OnGroupingChanged;

				this.Controls.Add(_headingLabel);
				this.Controls.Add(_generalGroupsEditor);
				if (_categoryLabel != null)
				{
					this.Controls.Add(_categoryLabel);
				}

				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnGroupingNameChanged(object sender, EventArgs e)
		{
			TypedValueEditor editor = (TypedValueEditor)sender;
			string name = editor.Value.ToString();
			// Blank or whitespace names are rejected with an error message before the suspend
			// check, so _currentName keeps the previous name.
			if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
			{
				UserMessage userMsg = new UserMessage(MessageKind.Error, CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, editor);
				_listOwner.UserMessageProvider.SetMessage(userMsg);
				return;
			}

			// Changes raised during UpdateUI are ignored, as are repeats of the current name:
			// typing "Group1" when _currentName is already "Group1" does nothing.
			if (_suspendEvents || _currentName == name)
			{
				return;
			}
			// The name is recorded before the uniqueness check, so raising the same duplicate name
			// again returns early at the check above.
			_currentName = name;
			if (!_listOwner.IsUniqueName(_currentName))
			{
				UserMessage userMessage = new UserMessage(MessageKind.Error, Design.Resources.Ddr.Resources.NotUniqueGroupingName, editor);
				_listOwner.UserMessageProvider.SetMessage(userMessage);
				return;
			}

			_listOwner.SetGroupingName(_currentName);
			UpdateUI();
		}

		private void OnGroupingChanged(object sender, EventArgs e)
		{
			if (_suspendEvents)
			{
				return;
			}
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void UpdateUI()
		{
			// The flag is cleared in finally even when no grouping is selected and the method
			// returns early. Focus moves to the grouping editor only when a grouping exists.
			_suspendEvents = true;
			try
			{
				GroupingWrapper wrapper = _listOwner.GetGroupingWrapper();
				bool enabled = wrapper != null;
				if (enabled)
				{
					_groupingWrapper = wrapper;
					_generalGroupsEditor.ResetGrouping(_groupingWrapper);
					if (_categoryLabel != null)
					{
						_categoryLabel.Enabled = true;
						_categoryLabel.ComponentProperty = ComponentProperty.Create(_listOwner.SelectedGrouping, "Label");
					}
					_currentName = _groupingWrapper.Name;
				}
				else
				{
					_generalGroupsEditor.ResetGrouping(new GroupingWrapper());
					_currentName = string.Empty;
					if (_categoryLabel != null)
					{
						_categoryLabel.ComponentProperty = ComponentProperty.Create(new StubDesigner(), "Label");
						_categoryLabel.Enabled = false;
					}
				}
				_generalGroupsEditor.Enabled = enabled;
				if (!enabled)
				{
					return;
				}
			}
			finally
			{
				_suspendEvents = false;
			}
			_generalGroupsEditor.Focus();
		}

		public override void ValidatePage(CancelEventArgs e)
		{
			_generalGroupsEditor?.ValidateEditor(e, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_generalGroupsEditor != null)
				{
					// Unsubscribing stops a disposed page from receiving selection changes. It
					// runs only while the editor is still set, so a second Dispose skips it.
					_listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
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
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPGeneralContext;
				}
				return Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPGeneralContext;
			}
		}

		private class StubDesigner : ItemDesignerBase
		{
		}
	}
}
