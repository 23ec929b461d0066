/*
 * Shows a sorting editor under a heading and keeps it bound to whichever grouping is selected on
 * the owning groups page. Initialization subscribes to the owner's SelectedGroupingChanged event.
 * Each time that event fires, the editor is rebound to the selected grouping's sort collection, or
 * disabled when no grouping is selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// MatrixGroups sorting page
	/// </summary>
	internal sealed class MatrixGroupsSortingPage : MatrixPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private SortingEditor _sortingEditor;
		private readonly MatrixGroupsPageBase _owner;

		/// <summary>
		/// Constructor
		/// </summary>
		public MatrixGroupsSortingPage(MatrixDesigner matrixdesigner, MatrixGroupsPageBase owner)
			: base(matrixdesigner, "Sorting_Panel")
		{
			// The owner must be stored before InitializeComponent runs, because that method
			// subscribes to the owner's event; a null owner would throw there.
			_owner = owner;
			InitializeComponent();
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _sortingEditor = new SortingEditor(ServiceProvider, new Services.UI.DesignerActionUI.Controls.SortingPropertyProvider() { Owner = Matrix, Sorting = new SortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(Matrix.GetType())["ColumnGroupings"] });

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.Sorting;
                Controls.Add(_headingLabel);

                Controls.Add(_sortingEditor);
                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;

                _sortingEditor.BringToFront();
            }
        }

		///<summary>
		///SelectedGroupingChanged
		/// </summary>
		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		///<summary>
		/// UpdateUI
		/// </summary>
		private void UpdateUI()
		{
			// HasActiveGrouping checks the row or column selection according to the owner's type.
			// GetSortByCollection would dereference a null grouping, so the editor is rebound only
			// when enabled is true.
			bool enabled = _owner.HasActiveGrouping();

			// Enable control if needed
			if (enabled)
                _sortingEditor.SetSortingPropertyProvider(new Services.UI.DesignerActionUI.Controls.SortingPropertyProvider() { Owner = Matrix, Sorting = _owner.GetSortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(Matrix.GetType())["ColumnGroupings"] });

			//  Grouping not selected - disable the control
			_sortingEditor.Enabled = enabled;
		}

		/// <summary>
		/// public override Guid UserContext
		/// </summary>
		public override Guid UserContext
		{
			get
			{
				// A column list page owner gives the column sorting context, and any other owner
				// gives the row context.
				if (_owner is MatrixColumnGroupsListPage)
					return SmartPanelContexts.MatrixColumnGroupsSPSortingContext;
				else
					return SmartPanelContexts.MatrixRowGroupsSPSortingContext;
			}
		}
	}
}
