/*
 * Shared base for the matrix row-group and column-group list pages. It decides which kind it is by
 * testing its own runtime type, and reads the selected grouping from that subclass. Child pages
 * subscribe to SelectedGroupingChanged, call HasActiveGrouping, and only then read the grouping,
 * sorting or dynamic rows through the accessors below. The event is raised whenever the page
 * becomes active, so attached child pages rebind to the current selection each time the page is
 * shown.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.DesignHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal partial class MatrixGroupsPageBase : MatrixPageBase
	{
		#region Construction
		public MatrixGroupsPageBase(MatrixDesigner designer, string guid) : base(designer, guid)
		{
			// Resolved once from the service provider; the 'as' cast leaves the field null if no
			// provider is registered.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
		}
		#endregion

		#region Properties
		public IUserMessageProvider UserMessageProvider
		{
			get { return _userMessageProvider; }
		}
		#endregion
		#region Events
		public event EventHandler SelectedGroupingChanged;
		#endregion
		#region Methods

		public Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		/// <summary>
		/// Delegates to the subclass's own duplicate check; for a row page a name counts as unique
		/// unless two or more groupings already carry it.
		/// </summary>
		public bool IsUniqueName(string name)
		{
			if (IsColumnGrouping)
				return GetMatrixColumnGroupingListControl().CheckForUniqueGroupingName(name);
			return GetMatrixRowGroupingListControl().CheckForUniqueGroupingName(name);
		}

		/// <summary>
		/// At most one of the two casts is non-null, since a page is either a row page or a column
		/// page, so only that list's display is refreshed.
		/// </summary>
		public void UpdateGroupingName()
		{
			if (GetMatrixRowGroupingListControl() != null)
				GetMatrixRowGroupingListControl().RefreshGroupingName();

			if (GetMatrixColumnGroupingListControl() != null)
				GetMatrixColumnGroupingListControl().RefreshGroupingName();
		}

		/// <summary>
		/// Subclasses may override this to defer raising the event; the row page holds it back
		/// while an update block is open.
		/// </summary>
		protected virtual void OnSelectedGroupingChanged()
		{
			if (SelectedGroupingChanged != null)
				SelectedGroupingChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Callers must check this first, because the accessors below dereference the selected
		/// grouping without a null test.
		/// </summary>
		public bool HasActiveGrouping()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping != null;
			return SelectedRowGrouping != null;
		}

		/// <summary>
		/// Precondition: HasActiveGrouping returned true, otherwise this throws on the null
		/// selection.
		/// </summary>
		public GroupingWrapper GetGroupingWrapper()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Grouping;
			return SelectedRowGrouping.DynamicColumnsRows.Grouping;
		}

		public SortByCollection GetSortByCollection()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Sorting;
			return SelectedRowGrouping.DynamicColumnsRows.Sorting;
		}

		public DesignDynamicColumnsRows GetDynamicColumnsRows()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows;
			return SelectedRowGrouping.DynamicColumnsRows;
		}

		#endregion
		#region Properties
		/// <summary>
		/// Derived from the runtime type rather than stored, so a row page always reports false.
		/// </summary>
		public bool IsColumnGrouping
		{
			get
			{
				if (this is MatrixColumnGroupsListPage)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Renames the model object only; the list text is refreshed separately by
		/// UpdateGroupingName.
		/// </summary>
		public void SetGroupingName(string name)
		{
			if (IsColumnGrouping)
				SelectedColumnGrouping.Name = name;
			else
				SelectedRowGrouping.Name = name;
		}

		/// <summary>
		/// Null on a row page, because the column cast yields null.
		/// </summary>
		public DesignColumnGrouping SelectedColumnGrouping
		{
			get { return GetMatrixColumnGroupingListControl() != null ? GetMatrixColumnGroupingListControl().ColumnGrouping : null; }
		}

		public DesignRowGrouping SelectedRowGrouping
		{
			get { return GetMatrixRowGroupingListControl() != null ? GetMatrixRowGroupingListControl().RowGrouping : null; }
		}
		#endregion
		#region Overrides

		/// <summary>
		/// Re-announcing the selection on activation lets sibling pages pick up changes made while
		/// this page was hidden.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
		
			if (IsActive)
				OnSelectedGroupingChanged();
		}

		#endregion

		/// <summary>
		/// Returns this page itself when it is a row page, otherwise null; callers use the null
		/// result to tell the two kinds apart.
		/// </summary>
		public MatrixRowGroupsListPage GetMatrixRowGroupingListControl()
		{
			MatrixRowGroupsListPage listControl = null;
			if (this is MatrixRowGroupsListPage)
				listControl = (MatrixRowGroupsListPage) this;
			return listControl;
		}

		public MatrixColumnGroupsListPage GetMatrixColumnGroupingListControl()
		{
			MatrixColumnGroupsListPage listControl = null;
			if (this is MatrixColumnGroupsListPage)
				listControl = (MatrixColumnGroupsListPage) this;
			return listControl;
		}
	}
}
