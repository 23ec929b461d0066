using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Shared base for the category and series grouping list pages; the concrete type decides which
	/// grouping every member reads and writes.
	/// </summary>
	internal class ChartGroupingPageBase : ChartPageBase
	{
		private IUserMessageProvider _userMessageProvider;

		public IUserMessageProvider UserMessageProvider
		{
			get { return _userMessageProvider; }
		}

		/// <summary>
		/// The message provider is fetched once here and may be null if the service is not
		/// registered.
		/// </summary>
		public ChartGroupingPageBase(ChartDesigner designer, string contentName = "") : base(designer, contentName)
		{
			_userMessageProvider = (IUserMessageProvider)ServiceProvider.GetService(typeof(IUserMessageProvider));
		}

		public new IServiceProvider ServiceProvider
		{
			get { return base.ServiceProvider; }
		}

		public event EventHandler SelectedGroupingChanged;

		public System.ComponentModel.Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		/// <summary>
		/// Checks whether the grouping with specified <paramref name="groupingName"/> is unique.
		/// </summary>
		/// <param name="groupingName">The name of the grouping to check.</param>
		/// <returns>True, if the grouping name is unique, otherwise false.</returns>
		public bool IsUniqueName(string groupingName)
		{
			// Uniqueness is checked only against groupings of the same kind as this page.
			if (IsCategoryGrouping)
			{
				return GetCategoryGroupingListControl().CheckForUniqueGroupingName(groupingName);
			}
			return GetSeriesGroupingListControl().CheckForUniqueGroupingName(groupingName);
		}

		/// <summary>
		/// Updates all uses of the grouping name of the current grouping.
		/// </summary>
		public void UpdateGroupingName()
		{
			// Only one of the two getters returns non-null, so only the list matching this page's
			// type is refreshed.
			if (GetCategoryGroupingListControl() != null)
			{
				GetCategoryGroupingListControl().RefreshGroupingName();
			}
			if (GetSeriesGroupingListControl() != null)
			{
				GetSeriesGroupingListControl().RefreshGroupingName();
			}
		}

		protected virtual void OnSelectedGroupingChanged()
		{
			if (SelectedGroupingChanged != null)
			{
				SelectedGroupingChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Updates all uses of the grouping and keeps them synchronized.
		/// </summary>
		/// <param name="newGrouping">New values for the Grouping object.</param>
		public void UpdateGrouping(Grouping newGrouping)
		{
			// With nothing selected, the label is left untouched.
			if (SelectedCategoryGrouping == null && SelectedSeriesGrouping == null)
			{
				return;
			}
			// Writes go through the shadow property rather than the model directly, so the
			// designer sees the label change.
			if (IsCategoryGrouping)
			{
				SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Label"].SetValue(
					SelectedCategoryGrouping.DynamicCategories,
					GetGroupingLabel(newGrouping));
				return;
			}
			SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Label"].SetValue(
				SelectedSeriesGrouping.DynamicSeries,
				GetGroupingLabel(newGrouping));
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo GetGroupingLabel(Grouping newGrouping)
		{
			// An empty label falls back to the first group expression; with no group expressions
			// the empty label is kept.
			if (ReportDesignHelpers.IsEmptyExpression(newGrouping.Label))
			{
				if (newGrouping.GroupExpressions.Count > 0)
				{
					return newGrouping.GroupExpressions[0];
				}
			}
			return newGrouping.Label;
		}

		/// <summary>
		/// Synchronizes sorting instances in Grouping and SeriesDefinition.Dynamic(Categories | Series) object.
		/// </summary>
		/// <param name="sortingCollection">Instance of the <see cref="SortByCollection"/> object stored in the <see cref="Grouping"/> object.</param>
		public void SynchronizeSorting(SortByCollection sortingCollection)
		{
			// A new DesignSortByCollection wraps the given sorting and is set through the shadow
			// property so the dynamic categories or series take the same sort order as the
			// grouping.
			if (IsCategoryGrouping)
			{
				var currentCategoriesSorting = SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Sorting"];
				var categoriesSorting = new DesignSortByCollection(sortingCollection,
					"Sorting",
					SelectedCategoryGrouping.DynamicCategories);
				currentCategoriesSorting.SetValue(SelectedCategoryGrouping.DynamicCategories, categoriesSorting);
				return;
			}
			var currentSeriesSorting = SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Sorting"];
			var seriesSorting = new DesignSortByCollection(sortingCollection,
				"Sorting",
				SelectedSeriesGrouping.DynamicSeries);
			currentSeriesSorting.SetValue(SelectedSeriesGrouping.DynamicSeries, seriesSorting);
		}


		/// <summary>
		/// Checks whether there is an active grouping. Depending on given value, this destermines whether categories or series grouping should be checked.
		/// </summary>
		public bool HasActiveGrouping()
		{
			// Only the selection of this page's own kind counts; the other kind is always null
			// here.
			if (IsCategoryGrouping)
			{
				return SelectedCategoryGrouping != null;
			}
			return SelectedSeriesGrouping != null;
		}

		/// <summary>
		/// Builds a <see cref="GroupingWrapper"/> containing all settings from the given <see cref="Grouping"/>.
		/// </summary>
		/// <returns>Instance of the <see cref="GroupingWrapper"/> with data from the given Grouping instance or with empty data.</returns>
		public GroupingWrapper GetGroupingWrapper()
		{
			// Callers must first confirm HasActiveGrouping, otherwise the selected grouping is
			// null and this throws.
			if (IsCategoryGrouping)
			{
				return new GroupingWrapper((Grouping)SelectedCategoryGrouping.DynamicCategories.Grouping, Chart);
			}
			return new GroupingWrapper((Grouping)SelectedSeriesGrouping.DynamicSeries.Grouping, Chart);
		}

		/// <summary>
		/// Gets the <see cref="SortByCollection"/> object associated with this <see cref="Grouping"/> instance.
		/// </summary>
		public SortByCollection GetSortByCollection()
		{
			// Requires an active grouping, as GetGroupingWrapper does.
			if (IsCategoryGrouping)
			{
				return (SortByCollection)SelectedCategoryGrouping.DynamicCategories.Sorting;
			}
			return (SortByCollection)SelectedSeriesGrouping.DynamicSeries.Sorting;
		}

		/// <summary>
		/// Sets the name for the current grouping and updates any informations which depends on that name.
		/// </summary>
		public void SetGroupingName(string newGroupingName)
		{
			// Only the series branch reinitialises the list control after renaming.
			if (IsCategoryGrouping)
			{
				SelectedCategoryGrouping.Name = newGroupingName;
			}
			else
			{
				SelectedSeriesGrouping.Name = newGroupingName;
				GetSeriesGroupingListControl().SetInitialValues();
			}
		}

		/// <summary>
		/// True only when this instance is the category list page; every other subclass is treated
		/// as series.
		/// </summary>
		public bool IsCategoryGrouping
		{
			get
			{
				if (this is ChartCategoryGroupingListPage)
				{
					return true;
				}
				return false;
			}
		}

		public DesignCategoryGrouping SelectedCategoryGrouping
		{
			get
			{
				if (GetCategoryGroupingListControl() != null)
				{
					return GetCategoryGroupingListControl().CategoryGrouping;
				}
				return null;
			}
		}

		public DesignSeriesGrouping SelectedSeriesGrouping
		{
			get
			{
				if (GetSeriesGroupingListControl() != null)
				{
					return GetSeriesGroupingListControl().SeriesGrouping;
				}
				return null;
			}
		}

		/// <summary>
		/// Activating the page raises SelectedGroupingChanged so the child pages reload from the
		/// current selection.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			if (IsActive)
			{
				OnSelectedGroupingChanged();
			}
		}

		/// <summary>
		/// Returns this page cast to the category list type, or null when it is a series page.
		/// </summary>
		public ChartCategoryGroupingListPage GetCategoryGroupingListControl()
		{
			ChartCategoryGroupingListPage page = null;
			if (this is ChartCategoryGroupingListPage)
			{
				page = (ChartCategoryGroupingListPage)this;
			}
			return page;
		}

		public ChartSeriesGroupingListPage GetSeriesGroupingListControl()
		{
			ChartSeriesGroupingListPage page = null;
			if (this is ChartSeriesGroupingListPage)
			{
				page = (ChartSeriesGroupingListPage)this;
			}
			return page;
		}
	}
}
