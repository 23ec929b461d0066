/*
 * Shared logic for the chart's category and series grouping pages, where the kind of page is
 * decided only by whether this object's runtime type is ChartCategoryGroupingListPage or
 * ChartSeriesGroupingListPage. The two Get…ListControl methods return this object cast to that
 * type, or null, and every other member branches on that result. Label, sorting and name changes
 * are written to the selected grouping's DynamicCategories or DynamicSeries, mostly through their
 * "Label" and "Sorting" shadow property descriptors. Most members assume a grouping is selected,
 * which HasActiveGrouping reports. Each time the page becomes active, it raises
 * SelectedGroupingChanged.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Base class for grouping based pages
	/// </summary>
	internal partial class ChartGroupingPageBase : ChartPageBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ChartGroupingPageBase(ChartDesigner designer, string name = "")
			: base(designer, name)
		{
			// Fetched once here; the "as" cast leaves it null if the service is absent or of
			// another type.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
		}

		/// <summary>
		/// Raised when a user changes their current selection on the chart tree
		/// </summary>
		public event EventHandler SelectedGroupingChanged;

		/// <summary>
		/// IServiceProvider
		/// </summary>
		public new IServiceProvider ServiceProvider
		{
			get
			{
				return base.ServiceProvider;
			}
		}

		/// <summary>
		/// IUserMessageProvider
		/// </summary>
		public IUserMessageProvider UserMessageProvider
		{
			get
			{
				return _userMessageProvider;
			}
		}

		/// <summary>
		/// GetComponentsToDispose
		/// </summary>
		public new Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		/// <summary>
		/// Checks to see if the name being passed in is unique
		/// </summary>
		/// <param name="name">Name of the grouping to check</param>
		public bool IsUniqueName(string name)
		{
			// Uniqueness is checked by whichever list page this object is.
			if (this.IsCategoryGrouping)
			{
				return this.GetCategoryGroupingListControl().CheckForUniqueGroupingName(name);
			}
			return this.GetSeriesGroupingListControl().CheckForUniqueGroupingName(name);
		}

		/// <summary>
		/// Refreshes the currently selected grouping (tree label)
		/// </summary>
		public void UpdateGroupingName()
		{
			// At most one of these casts succeeds, so only the matching list page refreshes its
			// grouping name.
			if (this.GetCategoryGroupingListControl() != null)
			{
				this.GetCategoryGroupingListControl().RefreshGroupingName();
			}
			if (this.GetSeriesGroupingListControl() != null)
			{
				this.GetSeriesGroupingListControl().RefreshGroupingName();
			}
		}

		/// <summary>
		/// Event accessor method for the SelectedGroupingChanged event
		/// </summary>
		protected virtual void OnSelectedGroupingChanged()
		{
			if (SelectedGroupingChanged != null)
			{
				SelectedGroupingChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Used to update the grouping label when grouping preview data changes
		/// </summary>
		/// <param name="grouping">PageReportModel.Grouping</param>
		public void UpdateGrouping(PageReportModel.Grouping grouping)
		{
			// Both are checked because only one of them can be non-null for a given page. Without
			// a selection there is nothing to relabel.
			if ((this.SelectedCategoryGrouping == null) && (this.SelectedSeriesGrouping == null))
			{
				return;
			}
			if (this.IsCategoryGrouping)
			{
				// The label goes through the shadow descriptor rather than being assigned directly
				// to the grouping.
				this.SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Label"].SetValue(this.SelectedCategoryGrouping.DynamicCategories, GetGroupingLabel(grouping));
			}
			else
			{
				this.SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Label"].SetValue(this.SelectedSeriesGrouping.DynamicSeries, GetGroupingLabel(grouping));
			}
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo GetGroupingLabel(PageReportModel.Grouping grouping)
		{
			// An empty label falls back to the first group expression. For example, an empty Label
			// with expressions [=Fields!Region.Value] yields =Fields!Region.Value. An empty label
			// with no expressions returns the empty label itself.
			if (DesignerHelper.IsEmptyExpression(grouping.Label))
			{
				if (grouping.GroupExpressions.Count >0)
				{
					return grouping.GroupExpressions[0];
				}
			}
			
			return grouping.Label;
		}

		/// <summary>
		/// SynchronizeSorting
		/// </summary>
		/// <param name="sorting">Sorting collection</param>
		public void SynchronizeSorting(SortByCollection sorting)
		{
			// Wraps the incoming collection in a SortingShadowProperty bound to the selected
			// dynamic element, then stores it through the "Sorting" descriptor. Expects a selected
			// grouping, because there is no null check.
			if (this.IsCategoryGrouping)
			{
				var sortingDescriptor = this.SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Sorting"];
				var value = new SortingShadowProperty(sorting, "Sorting", this.SelectedCategoryGrouping.DynamicCategories);
				sortingDescriptor.SetValue(
					this.SelectedCategoryGrouping.DynamicCategories,
					value);
			}
			else
			{
				var sortingDescriptor = this.SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Sorting"];
				var value = new SortingShadowProperty(sorting, "Sorting", this.SelectedSeriesGrouping.DynamicSeries);
				sortingDescriptor.SetValue(
					this.SelectedSeriesGrouping.DynamicSeries,
					value);
			}
		}
		
		/// <summary>
		/// Check to see if a current tree node is selected
		/// </summary>
		public bool HasActiveGrouping()
		{
			if (this.IsCategoryGrouping)
			{
				return (this.SelectedCategoryGrouping != null);
			}
			return (this.SelectedSeriesGrouping != null);
		}

		/// <summary>
		/// GetGroupingWrapper
		/// </summary>
		public GroupingWrapper GetGroupingWrapper()
		{
			// The selected grouping is paired with the chart, and both are explicitly cast to the
			// page report model types.
			if (this.IsCategoryGrouping)
			{
				return new GroupingWrapper((PageReportModel.Grouping)this.SelectedCategoryGrouping.DynamicCategories.Grouping, (PageReportModel.ReportItem)this.Chart);
			}
			return new GroupingWrapper((PageReportModel.Grouping)this.SelectedSeriesGrouping.DynamicSeries.Grouping, (PageReportModel.ReportItem)this.Chart);
		}

		/// <summary>
		/// GetSortByCollection
		/// </summary>
		public SortByCollection GetSortByCollection()
		{
			// Returns the selected grouping's own sort collection, cast to SortByCollection.
			if (this.IsCategoryGrouping)
			{
				return (SortByCollection)this.SelectedCategoryGrouping.DynamicCategories.Sorting;
			}
			return (SortByCollection)this.SelectedSeriesGrouping.DynamicSeries.Sorting;
		}

		/// <summary>
		/// SetGroupingName
		/// </summary>
		/// <param name="groupingName">Grouping Name</param>
		public void SetGroupingName(string groupingName)
		{
			if (this.IsCategoryGrouping)
			{
				// Only the series path re-runs SetInitialValues after renaming. Renaming a
				// category grouping does not refresh the list.
				this.SelectedCategoryGrouping.Name = groupingName;
			}
			else
			{
				this.SelectedSeriesGrouping.Name = groupingName;
				this.GetSeriesGroupingListControl().SetInitialValues();
			}
		}

		/// <summary>
		/// IsCategoryGrouping
		/// </summary>
		public bool IsCategoryGrouping
		{
			get
			{
				// True only for category list pages. Any other page type, including the series
				// page, takes the series branches.
				if (this is ChartCategoryGroupingListPage)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// SelectedCategoryGrouping
		/// </summary>
		public DesignCategoryGrouping SelectedCategoryGrouping
		{
			// Null on series pages, and null when the list page has no category grouping.
			get
			{
				if (this.GetCategoryGroupingListControl() != null)
				{
					return this.GetCategoryGroupingListControl().CategoryGrouping;
				}
				return null;
			}
		}

		/// <summary>
		/// SelectedSeriesGrouping
		/// </summary>
		public DesignSeriesGrouping SelectedSeriesGrouping
		{
			get
			{
				if (this.GetSeriesGroupingListControl() != null)
				{
					return this.GetSeriesGroupingListControl().SeriesGrouping;
				}
				return null;
			}
		}

		/// <summary>
		/// OnIsActiveChanged
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Listeners are notified only on activation, so they can resync with the current
			// selection. Deactivation raises nothing.
			if (this.IsActive)
			{
				OnSelectedGroupingChanged();
			}
		}

		/// <summary>
		/// GetCategoryGroupingListControl
		/// </summary>
		public ChartCategoryGroupingListPage GetCategoryGroupingListControl()
		{
			// Returns this object when it is a category list page, otherwise null.
			ChartCategoryGroupingListPage chartCategoryGrouping = null;
			if (this is ChartCategoryGroupingListPage)
			{
				chartCategoryGrouping = (ChartCategoryGroupingListPage)this;
			}
			return chartCategoryGrouping;
		}

		/// <summary>
		/// GetSeriesGroupingListControl
		/// </summary>
		public ChartSeriesGroupingListPage GetSeriesGroupingListControl()
		{
			ChartSeriesGroupingListPage chartSeriesGrouping = null;
			if (this is ChartSeriesGroupingListPage)
			{
				chartSeriesGrouping = (ChartSeriesGroupingListPage)this;
			}
			return chartSeriesGrouping;
		}
	}
}
