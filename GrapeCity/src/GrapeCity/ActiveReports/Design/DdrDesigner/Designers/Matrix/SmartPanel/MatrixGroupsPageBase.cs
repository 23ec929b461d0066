using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	using Container = System.ComponentModel.Container;
	/// <summary>
	/// Summary description for MatrixGroups page.
	/// </summary>
	internal class MatrixGroupsPageBase : MatrixPageBase
	{
		private Services.UI.DesignerActionUI.Controls.IUserMessageProvider _userMessageProvider;

		/// <summary>
		/// Event handler
		/// </summary>
		public event EventHandler SelectedGroupingChanged;

		/// <summary>
		/// MatrixGroups page consturctor
		/// </summary>
		public MatrixGroupsPageBase(MatrixDesigner matrixdesigner, string helpTopic)
			: base(matrixdesigner, helpTopic)
		{
			_userMessageProvider = ServiceProvider.GetService(typeof(Services.UI.DesignerActionUI.Controls.IUserMessageProvider)) as Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
		}

		/// <summary>
		/// User message provider
		/// </summary>
		public Services.UI.DesignerActionUI.Controls.IUserMessageProvider UserMessageProvider
		{
			get { return _userMessageProvider; }
		}

		/// <summary>
		///  returns the components to dispose
		/// </summary>
		public Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		/// <summary>
		/// Checks whether the grouping name is unique
		/// </summary>
		public bool IsUniqueName(string objectName)
		{
			// Only the list page that owns this instance answers; the other accessor returns null
			// here, so the check runs against this page's own groupings.
			if (IsColumnGrouping)
				return GetMatrixColumnGroupingListControl().CheckForUniqueGroupingName(objectName);
			// True unless the name occurs more than once, so the grouping being renamed may
			// already carry the name it is checked under.
			return GetMatrixRowGroupingListControl().CheckForUniqueGroupingName(objectName);
		}

		/// <summary>
		/// Update grouping name
		/// </summary>
		public void UpdateGroupingName()
		{
			// Each accessor returns non-null only when this page is that kind of list page, so at
			// most one branch runs.
			if (GetMatrixRowGroupingListControl() != null)
				GetMatrixRowGroupingListControl().RefreshGroupingName();
			if (GetMatrixColumnGroupingListControl() != null)
				GetMatrixColumnGroupingListControl().RefreshGroupingName();
		}

		protected virtual void OnSelectedGroupingChanged()
		{
			// Sorting and visibility child pages subscribe here to re-read the selected grouping
			// and set their enabled state.
			if (SelectedGroupingChanged != null)
				SelectedGroupingChanged(this, EventArgs.Empty);
		}

		/// <summary>
		///  returns true if the selected grouping list box item is associated with a grouping object
		/// </summary>
		public bool HasActiveGrouping()
		{
			if (IsColumnGrouping)
				return (SelectedColumnGrouping != null);
			return (SelectedRowGrouping != null);
		}

		/// <summary>
		/// returns GroupingWrapper
		/// </summary>
		public GroupingWrapper GetGroupingWrapper()
		{
			// Callers must check HasActiveGrouping first; with no selected grouping this
			// dereferences null.
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Grouping;
			return SelectedRowGrouping.DynamicColumnsRows.Grouping;
		}

		/// <summary>
		///  returns SortByCollection
		/// </summary>
		public SortByCollection GetSortByCollection()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Sorting;
			return SelectedRowGrouping.DynamicColumnsRows.Sorting;
		}

		/// <summary>
		///  returns DynamicColumnsRows
		/// </summary>
		public DesignDynamicColumnsRows GetDynamicColumnsRows()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows;
			return SelectedRowGrouping.DynamicColumnsRows;
		}

		public bool IsColumnGrouping
		{
			// Column or row is decided by the concrete page type alone, not by any stored flag.
			get { return (this is MatrixColumnGroupsListPage); }
		}

		/// <summary>
		///  Sets the selected grouping name
		/// </summary>
		public void SetGroupingName(string name)
		{
			if (IsColumnGrouping)
				SelectedColumnGrouping.Name = name;
			else
				SelectedRowGrouping.Name = name;
		}

		/// <summary>
		/// Selected column grouping
		/// </summary>
		public DesignColumnGrouping SelectedColumnGrouping
		{
			get
			{
				if (GetMatrixColumnGroupingListControl() != null)
					return GetMatrixColumnGroupingListControl().ColumnGrouping;
				return null;
			}
		}

		/// <summary>
		/// Selected row grouping
		/// </summary>
		public DesignRowGrouping SelectedRowGrouping
		{
			get
			{
				if (GetMatrixRowGroupingListControl() != null)
					return GetMatrixRowGroupingListControl().RowGrouping;
				return null;
			}
		}

		/// <summary>
		/// IsActive event
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			// Becoming active re-raises the selection event so the child pages match the grouping
			// selected now.
			base.OnIsActiveChanged();
			// Make sure the enabled state matches the selected grouping
			if (IsActive)
				OnSelectedGroupingChanged();
		}

		/// <summary>
		/// MatrixRowGroups list page
		/// </summary>
		public MatrixRowGroupsListPage GetMatrixRowGroupingListControl()
		{
			MatrixRowGroupsListPage group = null;
			// Returns this page cast to the row list type, or null when this is a column list
			// page.
			if (this is MatrixRowGroupsListPage)
				group = (this as MatrixRowGroupsListPage);
			return group;
		}

		/// <summary>
		/// MatrixColumnGroups list page
		/// </summary>
		public MatrixColumnGroupsListPage GetMatrixColumnGroupingListControl()
		{
			MatrixColumnGroupsListPage group = null;
			if (this is MatrixColumnGroupsListPage)
				group = (this as MatrixColumnGroupsListPage);
			return group;
		}
	}
}
