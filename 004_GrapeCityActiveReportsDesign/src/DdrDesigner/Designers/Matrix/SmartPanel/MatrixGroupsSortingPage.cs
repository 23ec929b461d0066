/*
 * Shows and edits the sort settings of whichever matrix grouping is selected on the owning groups
 * page. The editor starts bound to an empty sort collection and is rebound each time the owner
 * raises SelectedGroupingChanged. The owner raises it when it becomes active and when its
 * selection changes. The editor is enabled only while the owner has a selected grouping. The
 * owner's runtime type decides whether column or row help context is reported.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Represents a wizard panel to show grouping Sorting.
	/// </summary>
	internal sealed class MatrixGroupsSortingPage : MatrixPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private SortingEditor _sortingEditor;
		/// <summary>
		/// Supplies the selected grouping and its sort collection, and raises the event that drives
		/// UpdateUI.
		/// </summary>
		private readonly MatrixGroupsPageBase _owner;

		/// <summary>
		/// Initializes a new instance of <see cref="MatrixGroupsSortingPage"/> class.
		/// </summary>
		/// <param name="matrixDesigner">Matrix designer.</param>
		/// <param name="owner">Owner.</param>
		public MatrixGroupsSortingPage (MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner) : base (matrixDesigner, "Sorting_Panel")
		{
			_owner = owner;
			InitializeComponent ();
		}

		private void InitializeComponent ()
		{
			_headingLabel = new ChildPanelHeadingLabel (ServiceProvider);
			// A new empty SortByCollection lets the editor be built before any grouping is known.
			// UpdateUI later swaps in the real collection.
			_sortingEditor = new SortingEditor (ServiceProvider, new SortingPropertyProvider
			{
				Owner = Matrix,
				Sorting = new SortByCollection (),
				PropertyDescriptor = TypeDescriptor.GetProperties (Matrix.GetType ())["ColumnGroupings"],
			});

			using (new SuspendLayoutTransaction (this))
			{
				Controls.Clear ();
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Common.Sorting;

				Controls.Add (_headingLabel);
				Controls.Add (_sortingEditor);
				// Until the owner first raises this event, the editor stays bound to the empty
				// placeholder collection.
				_owner.SelectedGroupingChanged += new EventHandler (OnSelectedGroupingChanged);
				_sortingEditor.BringToFront ();
			}
		}

		#region Event handers

		private void OnSelectedGroupingChanged (object sender, EventArgs e)
		{
			UpdateUI ();
		}

		#endregion

		private void UpdateUI ()
		{
			// HasActiveGrouping is false when the owner's list page has no selected grouping, for
			// example when it holds no groupings.
			bool hasActiveGrouping = _owner.HasActiveGrouping ();
			if (hasActiveGrouping)
				_sortingEditor.SetSortingPropertyProvider (new SortingPropertyProvider
				{
					Owner = Matrix,
					Sorting = _owner.GetSortByCollection (),
					PropertyDescriptor = TypeDescriptor.GetProperties (Matrix.GetType ())["ColumnGroupings"],
				});
			// With no grouping, the provider is not replaced and the editor is only disabled, so
			// it keeps showing the last grouping's sorting.
			_sortingEditor.Enabled = hasActiveGrouping;
		}

		#region Public

		public override Guid UserContext
		{
			get
			{
				// Any owner that is not a column groups page, such as a row groups page, gets the
				// row sorting context.
				if (_owner is MatrixColumnGroupsListPage)
					return SmartPanelContexts.MatrixColumnGroupsSPSortingContext;
				else
					return SmartPanelContexts.MatrixRowGroupsSPSortingContext;
			}
		}

		#endregion
	}

}
