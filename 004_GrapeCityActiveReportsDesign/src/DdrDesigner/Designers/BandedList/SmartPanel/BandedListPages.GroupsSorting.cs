using System;
using System.ComponentModel;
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
	/// Page, displaying sort expression for the currently selected group.
	/// </summary>
	internal sealed partial class BandedListGroupsSortingPage : BandedListPageBase
	{
		/// <summary>
		/// Creates an instance of <see cref="BandedListGroupsSortingPage"/>.
		/// </summary>
		/// <param name="designer">
		/// Designer object.
		/// </param>
		/// <param name="page">
		/// Groups page.
		/// </param>
		public BandedListGroupsSortingPage(BandedListDesigner designer, BandedListGroupsPageBase page)
			: base(designer, "GroupSorting_Panel")
		{
			// The owner must be set before InitializeComponent, which subscribes to its selection
			// event and reads the active group.
			_owner = page;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_sortingEditor = new SortingEditor(ServiceProvider, CreateSortingPropertyProvider());

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Sorting;

				Controls.Add(_headingLabel);
				Controls.Add(_sortingEditor);

				_owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
				_sortingEditor.BringToFront();
			}
		}

		/// <summary>
		/// Rebuilds the sorting provider for each selection so the editor edits the newly selected
		/// group's sort list.
		/// </summary>
		private void OnSelectedGroupChanged(object sender, EventArgs e)
		{
			_activeGroup = _owner.SelectedBandedListGroup;

			var enable = _activeGroup != null;
			_sortingEditor.Enabled = enable;

			// With no group selected the provider gets a new empty SortByCollection, so edits in
			// the disabled editor touch no group.
			var sortingPropertyProvider = CreateSortingPropertyProvider();
			_sortingEditor.SetSortingPropertyProvider(sortingPropertyProvider);
			// Tells the designer the report item changed after the selection switch.
			BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		/// <summary>
		/// Edits are reported through the component's CustomData property, and UpdateAction pushes
		/// each change back to the report item.
		/// </summary>
		private SortingPropertyProvider CreateSortingPropertyProvider() =>
			new(){
				Owner = BandedListDesigner.Component,
				Sorting = _activeGroup != null ? _activeGroup.Sorting : new SortByCollection(),
				PropertyDescriptor = TypeDescriptor.GetProperties(BandedListDesigner.Component.GetType())["CustomData"],
				UpdateAction = () => BandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify()
			};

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
				// Unsubscribes because the owner page can outlive this page and would otherwise
				// keep it alive and call into a disposed editor.
				_owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the guid for this page's context
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.BandedListGroupsSPSortingContext; }
		}
	}
}
