/*
 * Holds the category-grouping choices for a chart: the candidate fields with a None entry in
 * front, the chosen group-by field and a sort option. The constructor preselects the group-by
 * field through CategoryGroupingResolver and the option whose SortingType is None.
 * CreateCategoriesSettings turns the current selection into a CategoriesGrouping, or into null
 * when None is selected.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CategoriesViewModel : GroupingViewModelBase
	{
		#region Properties

		public List<ISchemaField> Fields { get; }
		public SortingOption[] SortingValues => SortingOptions.Values;

		public SortingOption SortingValue
		{
			get => _sortingValue;
			set => SetProperty( ref _sortingValue, value );
		}

		public ISchemaField GroupBy
		{
			get => _groupBy;
			set => SetProperty( ref _groupBy, value );
		}

		#endregion

		#region Constructors

		public CategoriesViewModel( ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> assignedFields )
		{
			Fields = new List<ISchemaField>( fields );
			// Index 0 holds the shared None sentinel, so the pickable list always offers "no
			// grouping"; the caller's array is not modified.
			Fields.Insert( 0, NoneSchemaField.None );
			GroupBy = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart.CategoryGroupingResolver.ResolveGrouping( assignedFields, fields, plotType );
			// If no option has SortingType.None, this yields null and CreateCategoriesSettings
			// cannot read SortingType.
			SortingValue = SortingValues.FirstOrDefault( option => option.SortingType == SortingType.None );
		}

		#endregion

		#region Methods

		public CategoriesGrouping CreateCategoriesSettings()
		{
			// This is a reference comparison against the single None instance, so only that
			// sentinel counts as "no grouping".
			if ( GroupBy != NoneSchemaField.None )
			{
				return new CategoriesGrouping
				{
					GroupBy = GroupBy,
					Sorting = SortingValue.SortingType
				};
			}

			return null;
		}

		#endregion

		#region Fields

		private SortingOption _sortingValue;

		private ISchemaField _groupBy;

		#endregion
	}
}
