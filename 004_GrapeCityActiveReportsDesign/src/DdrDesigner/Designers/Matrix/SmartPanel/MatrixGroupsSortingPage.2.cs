/*
 * Child panel that edits the sort expressions of whichever group is selected on the owning row or
 * column group page. It builds a heading and a sorting editor, then listens to the owner's
 * SelectedGroupingChanged. On each change it rebinds the editor to the selected grouping's sorting
 * collection, or disables the editor when nothing is selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed partial class MatrixGroupsSortingPage : MatrixPageBase
	{
		#region Construction
		/// <summary>
		/// The owner must already exist, because InitializeComponent subscribes to its event.
		/// </summary>
		public MatrixGroupsSortingPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer, "Sorting_Panel")
		{
			_owner = owner;
			InitializeComponent();
		}

		#endregion
		#region Methods

		/// <summary>
		/// The editor starts on an empty SortByCollection, so it has a valid provider before any
		/// grouping is selected.
		/// </summary>
		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_sortingEditor = new SortingEditor(

				ServiceProvider, 

				new SortingPropertyProvider { Owner = Matrix, Sorting = new SortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(Matrix.GetType())["ColumnGroupings"]});

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// headingLabel
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Sorting;
				Controls.Add(_headingLabel);

				// sortingEditor
				Controls.Add(_sortingEditor);

				// event wiring
				_owner.SelectedGroupingChanged += OnSelectedGroupingChanged;

				_sortingEditor.BringToFront();
			}
		}

		#endregion
		#region Events

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		#endregion
		/// <summary>
		/// When no grouping is active, the previous provider stays bound and is only disabled. In
		/// both cases the property descriptor is the matrix's ColumnGroupings.
		/// </summary>
		private void UpdateUI()
		{
			bool bindUI = _owner.HasActiveGrouping();
			if (bindUI)
				_sortingEditor.SetSortingPropertyProvider(new SortingPropertyProvider { Owner = Matrix, Sorting = _owner.GetSortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(Matrix.GetType())["ColumnGroupings"] });
			_sortingEditor.Enabled = bindUI;
		}

		/// <summary>
		/// Picks the help context from the owner's type: column pages get the column context, and
		/// every other owner gets the row context.
		/// </summary>
		public override Guid UserContext
		{
			get
			{ 
				if (_owner is MatrixColumnGroupsListPage )
					return SmartPanelContexts.MatrixColumnGroupsSPSortingContext; 
				return SmartPanelContexts.MatrixRowGroupsSPSortingContext; 
			}
		}
	}



}
