/*
 * Shows the data output settings for whichever group is selected on the owning groups page. It
 * subscribes to the owner's SelectedBandedListGroupChanged in InitializeComponent and unsubscribes
 * in Dispose. Each change rebinds the GroupingDataOutputEditor and refreshes the banded list.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal sealed class BandedListGroupsDataOutputPage : BandedListPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private DesignBandedListGroup _activeGroup;
		private GroupingDataOutputEditor _dataOutputEditor;
		private BandedListGroupsPageBase _owner;

		public BandedListGroupsDataOutputPage(BandedListDesigner designer, BandedListGroupsPageBase owner)
			: base(designer, "GroupDataOutput_Panel")
		{
			_owner = owner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupWrapper(BandedListComponent));
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = ChartDataSmartPanel.DataOutput;
				Controls.Add(_headingLabel);
				Controls.Add(_dataOutputEditor);

				_owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
			}
		}

		/// <summary>
		/// With a selected group, the editor is enabled and bound to that group's wrapper. With
		/// none, it is disabled and bound to a fresh GroupWrapper, so it does not keep showing the
		/// previous group.
		/// </summary>
		private void OnSelectedGroupChanged(object sender, EventArgs e)
		{
			_activeGroup = _owner.SelectedBandedListGroup;

			bool isSelection = _activeGroup != null;
			_dataOutputEditor.Enabled = isSelection;
			if (isSelection)
			{
				_dataOutputEditor.RebindComponent(_activeGroup.Group);
			}
			else
			{
				_dataOutputEditor.RebindComponent(new GroupWrapper(BandedListComponent));
			}
			BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;
			base.Dispose(disposing);
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.BandedListGroupsSPDataOutputContext;
			}
		}
	}
}
