using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Shared base for the row and column group list pages. Each selection accessor resolves to
	/// null when this instance is not the matching page type.
	/// </summary>
	internal partial class MatrixGroupsPageBase : MatrixPageBase
	{
		private IUserMessageProvider _userMessageProvider;
		public MatrixGroupsPageBase(MatrixDesigner matrixDesigner, string panelName) : base(matrixDesigner, panelName)
		{
			// Null when the service provider has no IUserMessageProvider registered.
			_userMessageProvider = ServiceProvider.GetService (typeof (IUserMessageProvider)) as IUserMessageProvider;
		}

		/// <summary>
		/// User messages provider.
		/// </summary>
		public IUserMessageProvider UserMessageProvider
		{
			get { return _userMessageProvider; }
		}

		/// <summary>
		/// Occurs when selected grouping has changed.
		/// </summary>
		public event EventHandler SelectedGroupingChanged;

		/// <summary>
		/// Gets the associated components.
		/// </summary>
		/// <returns>The System.ComponentModel.Container that represents all of the components used by this member instance.</returns>
		public Container GetComponentsToDispose ()
		{
			return ComponentsToDispose;
		}

		/// <summary>
		/// Determines whether the specified name is unique across parent groups.
		/// </summary>
		/// <param name="name">Name to test for uniqueness.</param>
		/// <returns>true if the specified name is unique; otherwise, false.</returns>
		public bool IsUniqueName (string name)
		{
			// This throws when this is neither a row nor a column list page, because the row
			// accessor then returns null.
			if (IsColumnGrouping)
				return GetMatrixColumnGroupingListControl ().CheckForUniqueGroupingName (name);
			else
				return GetMatrixRowGroupingListControl ().CheckForUniqueGroupingName (name);
		}

		/// <summary>
		/// Only the getter for this instance's own page type returns non-null, so exactly one of
		/// the two refreshes runs.
		/// </summary>
		public void UpdateGroupingName ()
		{
			if (GetMatrixRowGroupingListControl () != null)
			{
				GetMatrixRowGroupingListControl ().RefreshGroupingName ();
			}
			if (GetMatrixColumnGroupingListControl () != null)
			{
				GetMatrixColumnGroupingListControl ().RefreshGroupingName ();
			}
		}

		/// <summary>
		/// Overridden by the row list page so that it can defer this event during batched updates.
		/// </summary>
		protected virtual void OnSelectedGroupingChanged ()
		{
			if (SelectedGroupingChanged != null)
				SelectedGroupingChanged (this, EventArgs.Empty);
		}

		/// <summary>
		/// Indicates whether this instance has active grouping.
		/// </summary>
		/// <returns>True if this instance has active grouping; otherwise, false.</returns>
		public bool HasActiveGrouping ()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping != null;
			else
				return SelectedRowGrouping != null;
		}

		/// <summary>
		/// Gets grouping wrapper.
		/// </summary>
		public Tools.GroupingWrapper GetGroupingWrapper ()
		{
			// These accessors dereference the selection without a null check. Callers check
			// HasActiveGrouping first, as the sorting and visibility pages do.
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Grouping;
			else
				return SelectedRowGrouping.DynamicColumnsRows.Grouping;
		}

		/// <summary>
		/// Gets sort by collection.
		/// </summary>
		public SortByCollection GetSortByCollection ()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows.Sorting;
			else
				return SelectedRowGrouping.DynamicColumnsRows.Sorting;
		}

		/// <summary>
		/// Gets dynamic columns and rows.
		/// </summary>
		public DesignDynamicColumnsRows GetDynamicColumnsRows ()
		{
			if (IsColumnGrouping)
				return SelectedColumnGrouping.DynamicColumnsRows;
			else
				return SelectedRowGrouping.DynamicColumnsRows;
		}

		/// <summary>
		/// Indicates whether this instance contains column grouping wizard panel.
		/// </summary>
		public bool IsColumnGrouping
		{
			get
			{
				// The answer depends only on the runtime type, so every other subclass counts as
				// row grouping.
				if (this is MatrixColumnGroupsListPage)
					return true;
				else
					return false;
			}
		}

		public void SetGroupingName (string name)
		{
			if (IsColumnGrouping)
				SelectedColumnGrouping.Name = name;
			else
				SelectedRowGrouping.Name = name;
		}

		public DesignColumnGrouping SelectedColumnGrouping
		{
			get
			{
				if (GetMatrixColumnGroupingListControl () != null)
					return GetMatrixColumnGroupingListControl ().ColumnGrouping;

				return null;
			}
		}

		public DesignRowGrouping SelectedRowGrouping
		{
			get
			{
				if (GetMatrixRowGroupingListControl () != null)
					return GetMatrixRowGroupingListControl ().RowGrouping;
				return null;
			}
		}

		/// <summary>
		/// Activating the page raises a selection change so that the sub-pages reload from the
		/// current group.
		/// </summary>
		protected override void OnIsActiveChanged ()
		{
			base.OnIsActiveChanged ();
			if (IsActive)
				OnSelectedGroupingChanged ();
		}

		/// <summary>
		/// Tries to get the MatrixRowGroupsListPage object.
		/// </summary>
		/// <returns>The MatrixRowGroupsListPage object.</returns>
		public MatrixRowGroupsListPage GetMatrixRowGroupingListControl ()
		{
			MatrixRowGroupsListPage result = null;
			if (this is MatrixRowGroupsListPage)
				result = this as MatrixRowGroupsListPage;

			return result;
		}

		/// <summary>
		/// Tries to get the MatrixColumnGroupsListPage object.
		/// </summary>
		/// <returns>The MatrixColumnGroupsListPage object.</returns>
		public MatrixColumnGroupsListPage GetMatrixColumnGroupingListControl ()
		{
			MatrixColumnGroupsListPage result = null;
			if (this is MatrixColumnGroupsListPage)
				result = this as MatrixColumnGroupsListPage;

			return result;
		}
	}
}
