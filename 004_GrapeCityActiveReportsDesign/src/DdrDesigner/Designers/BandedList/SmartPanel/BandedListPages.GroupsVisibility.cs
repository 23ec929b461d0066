using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	/// <summary>
	/// Page, displaying visibility for the currently selected group.
	/// </summary>
	internal sealed partial class BandedListGroupsVisibilityPage : BandedListPageBase
	{
		/// <summary>
		/// Creates an instance of <see cref="BandedListGroupsVisibilityPage"/>.
		/// </summary>
		/// <param name="designer"> Designer object. </param>
		/// <param name="page"> Groups page. </param>
		public BandedListGroupsVisibilityPage(BandedListDesigner designer, BandedListGroupsPageBase page)
			: base(designer, "GroupVisibility_Panel")
		{
			// The owner must be set before InitializeComponent, which subscribes to its selection
			// event.
			_owner = page;
			InitializeComponent();
		}

		/// <summary>
		/// The editor starts on a new Visibility that belongs to no group, until the first
		/// selection change binds it to a real group.
		/// </summary>
		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_visibilityEditor = new VisibilityEditor(ServiceProvider,
				new VisibilityWrapper(new Visibility(), ReportItem));

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Visibility;

				Controls.Add(_headingLabel);
				Controls.Add(_visibilityEditor);

				_owner.SelectedBandedListGroupChanged += OnSelectedBandedListGroupChanged;
			}
		}

		/// <summary>
		/// Handles the selection group being changed within the page.
		/// </summary>
		/// <param name="sender"> Sender page. </param>
		/// <param name="e"> Event arguments. </param>
		private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
		{
			_activeBandedListGroup = _owner.SelectedBandedListGroup;
			var hasGroup = _activeBandedListGroup != null;

			// Binds the editor to the selected group's own Visibility object, so edits change that
			// group directly.
			if (hasGroup)
			{
				_visibilityEditor.ResetComponent(new VisibilityWrapper(
					_activeBandedListGroup.Visibility, ReportItem));
			}
			else
			{
				// With no group selected the editor gets an empty wrapper and is then disabled.
				_visibilityEditor.ResetComponent(new VisibilityWrapper());
			}

			_visibilityEditor.Enabled = hasGroup;

			// Tells the designer the report item changed after the editor is rebound.
			BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		/// <summary>
		/// Clears the event handlers that was specified.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether to dispose managed resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes so the owner page holds no reference to this page after disposal.
				_owner.SelectedBandedListGroupChanged -= OnSelectedBandedListGroupChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the guid for this page's context
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.BandedListGroupsSPVisibilityContext; }
		}
	}
}
