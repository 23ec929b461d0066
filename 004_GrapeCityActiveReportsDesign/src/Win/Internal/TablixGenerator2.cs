/*
 * Builds a complete tablix from the data-binding wizard model held in _model: Build places and
 * sizes the tablix, adds body columns, column and row group hierarchies, value cells, corner
 * cells, then data properties and styles. Row grouping mode (stepped gives Sequential, otherwise
 * Hierarchical) drives the column-width, row-count and corner calculations. Every element is
 * created through one TablixFactory, which uses the existing TablixDesigner when the report sits
 * in an IDesignerHost. SetSize must run before the hierarchy calls because it produces the cell
 * height they use.
 */
using GroupsHierarchy = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.GroupValue;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Tablix builder.
	/// </summary>
	internal class TablixGenerator2 : TablixGeneratorBase
	{
		private TablixSettingsModel _model;
		private INameCreationService2 _nameCreationService;

		/// <summary>
		/// Initializes a new instance of <see cref="TablixGenerator2"/> class.
		/// </summary>
		/// <param name="model">Model from data-binding wizard.</param>
		/// <param name="nameCreationService"></param>
		public TablixGenerator2(TablixSettingsModel model, INameCreationService2 nameCreationService)
		{
			_model = model;
			_nameCreationService = nameCreationService;
		}

		/// <summary>
		/// A null StylesRootNode leaves the tablix unstyled here; value-cell styles are still
		/// applied later in Build.
		/// </summary>
		private void ApplyStyleToTablix(Tablix tablix)
		{
			var stylesModel = _model.StylesRootNode;
			stylesModel?.ApplyStyle(tablix);
		}

		/// <summary>
		/// Set data propeties to tablix: dataset name, repeat settings.
		/// </summary>
		/// <param name="tablix"></param>
		private void SetDataProperties(Tablix tablix)
		{
			tablix.DataSetName = _model.FieldsSettings.DataSetName;
			tablix.RepeatColumnHeaders = true;
			tablix.RepeatRowHeaders = true;
		}

		private void SetSize(Report report, Tablix tablix, int rowsCount, Length maxWidth, Length tablixHeight, Length columnWidth, out DesignSize cellSize)
		{
			// The height calculation gets at least one column-group level, even when no column
			// groupings are set.
			var columnGroupsCount = _model.ColumnGroupingsSettings.Groupings.Count();

			if (columnGroupsCount == 0)
			{
				columnGroupsCount = 1;
			}

			// The tablix width is the report workspace width, capped at maxWidth (the total width
			// of all columns).
			var workspaceWidth = ReportLayoutCalculator.CalculateReportWorkspaceWidth(report);
			if (workspaceWidth > maxWidth)
			{
				workspaceWidth = maxWidth;
			}

			tablix.Width = GlobalUnitConverter.ConvertToGlobalUnits(workspaceWidth);

			Length tablixItemHeight = TablixHeightCalculator.CalculateTablixHeight(report, tablix, columnGroupsCount, rowsCount, _model.ReportType, _model.PageSettings, tablixHeight, out Length minRowHeight);
			tablix.Height = GlobalUnitConverter.ConvertToGlobalUnits(tablixItemHeight);
			// Cell size pairs the per-column width with the minimum row height returned by the
			// height calculator, not with the full tablix height.
			cellSize = new DesignSize(GlobalUnitConverter.ConvertToGlobalUnits(columnWidth), GlobalUnitConverter.ConvertToGlobalUnits(minRowHeight));
		}

		private void SetLocation(Tablix tablix, DesignPoint? location)
		{
			// Without an explicit location the tablix goes to the default offsets for the report
			// type and page settings.
			if (!location.HasValue)
			{
				SetDefaultLocation(tablix);
				return;
			}

			tablix.Top = GlobalUnitConverter.ConvertToGlobalUnits(location.Value.Top);
			tablix.Left = GlobalUnitConverter.ConvertToGlobalUnits(location.Value.Left);
		}

		private void SetDefaultLocation(Tablix tablix)
		{
			tablix.Top = GlobalUnitConverter.ConvertToGlobalUnits(ReportLayoutCalculator.CalculateTopOffset(_model.ReportType, _model.PageSettings));
			tablix.Left = GlobalUnitConverter.ConvertToGlobalUnits(ReportLayoutCalculator.CalculateLeftOffset());
		}

		/// <summary>
		/// Hierarchical mode puts all row groups in one row, while Sequential gives each group its
		/// own row; totals are then added, e.g. Sequential with 3 groups and 1 total gives 3 + 1 =
		/// 4.
		/// </summary>
		private int GetRowsCount(int rowGroupsCount, int totalCounts, TypeOrderGroup typeOrderGroup) => (typeOrderGroup == TypeOrderGroup.Hierarchical ? 1 : rowGroupsCount) + totalCounts;

		private TypeOrderGroup GetTypeOrderGroup()
		{
			return _model.RowGroupingsSettings.SteppedRowGroups ? TypeOrderGroup.Sequential : TypeOrderGroup.Hierarchical;
		}

		private Length GetColumnWidth(TypeOrderGroup typeOrderGroup, int rowGroupsCount, int columnsCount, Tablix tablix, Report report, Length initialWidth, bool limitColumnMaxSize = false)
		{
			// Stepped layout with more than one row group uses a single header column; otherwise
			// there is one header column per row group.
			int rowGroupsToColumnMultiplier = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupsCount > 1
				? 1
				: rowGroupsCount;
			return ColumnWidthCalculator.CalculateColumnWidth(report, tablix.Left, columnsCount + rowGroupsToColumnMultiplier, initialWidth, limitColumnMaxSize);
		}

		private IStyleApplicable SetValues(GroupsHierarchy rowGroupsHierarchy, GroupsHierarchy columnGroupsHierarchy, Tablix tablix, TypeOrderGroup typeOrderGroup, Length rowHeight, TablixFactory factory)
		{
			// The value-cell styles returned here are applied only after the whole-tablix style in
			// Build.
			var tablixValues = TablixValueConverter.Convert(_model.ValuesSettings.TablixValuesSettings).ToList();
			return TablixBuilder.SetValues(tablix, rowGroupsHierarchy, columnGroupsHierarchy, tablixValues, typeOrderGroup, rowHeight, factory);
		}

		private int GetRowsCount(int rowGroupsCount, TypeOrderGroup typeOrderGroup)
		{
			// Sequential mode counts one total row at most, taken from the first grouping;
			// Hierarchical mode counts every grouping with IncludeTotalRow, e.g. 3 groups with 2
			// totals give 1 + 2 = 3 rows.
			int rowGroupsToTotalMultiplier = 0;
			if (typeOrderGroup == TypeOrderGroup.Sequential)
			{
				// in sequential row groups mode total is the same for whole row group.
				var firstGroup = _model.RowGroupingsSettings.Groupings.FirstOrDefault();
				if (firstGroup != null)
				{
					if (firstGroup.IncludeTotalRow)
					{
						rowGroupsToTotalMultiplier++;
					}
				}
			}
			else
			{
				rowGroupsToTotalMultiplier = _model.RowGroupingsSettings.Groupings.Where(x => x.IncludeTotalRow).Count();
			}

			// Zero row groups count as one, so the detail row is always included.
			return GetRowsCount(rowGroupsCount <= 0 ? 1 : rowGroupsCount, rowGroupsToTotalMultiplier, typeOrderGroup);
		}

		private void SetCorners(IEnumerable<GroupsHierarchy> rowGroups, TypeOrderGroup typeOrderGroup, Tablix tablix, IEnumerable<GroupsHierarchy> columnGroups, TablixFactory factory)
		{
			if (rowGroups.Count() > 0)
			{
				// In Sequential mode only the first row group takes part in the corner size.
				var cornerRowGroups = typeOrderGroup == TypeOrderGroup.Sequential
				? rowGroups.Take(1)
				: rowGroups;
				TablixCornerHelper.AddTablixCorner(tablix, cornerRowGroups.Count(), columnGroups.Count(), _model.FieldsSettings.DataSetName, factory);
			}
		}

		/// <summary>
		/// Builds a tablix.
		/// </summary>
		/// <param name="report">Report to build.</param>
		/// <param name="settings">Builder setting.</param>
		public override ReportItem Build(Report report, WizardItemContext settings = null)
		{
			IDesignerHost designerHost = report?.Container as IDesignerHost;
			Tablix tablix = settings?.Item as Tablix;
			// With a designer host the factory is bound to the tablix's designer, so text boxes
			// come from that designer; otherwise the factory creates styled default components.
			TablixFactory factory = designerHost == null
				? TablixFactory.GetDefault(_nameCreationService)
				: new TablixFactory(designerHost.GetDesigner(tablix) as TablixDesigner, _nameCreationService);
			// An existing tablix passed in settings is reused; otherwise a new one is created.
			tablix = tablix ?? factory.CreateTablix();

			SetLocation(tablix, settings?.Location);
			// An empty width lets the width calculator choose its own column width.
			Length columnWidth = settings != null ? settings.Size.Width : Length.Empty;

			var typeOrderGroup = GetTypeOrderGroup();
			var rowGroupsCount = _model.RowGroupingsSettings.Groupings.Count();
			var rowsToColumnMultiplier = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupsCount > 1
				? 1
				: rowGroupsCount;

			var valuesCount = _model.ValuesSettings.TablixValuesSettings.Count();
			// Each value gets one column, repeated for every column grouping with a total, e.g. 2
			// values and 1 total grouping give 2 * (1 + 1) = 4.
			var columnsCount = valuesCount * (_model.ColumnGroupingsSettings.Groupings.Count(x => x.IncludeTotalRow) + 1);

			// Column width is limited to its maximum only when settings exist but their size is
			// empty.
			Length width = GetColumnWidth(typeOrderGroup, rowGroupsCount, columnsCount, tablix, report, columnWidth, settings != null && IsEmpty(settings.Size));
			int rowsCount = GetRowsCount(rowGroupsCount, typeOrderGroup);
			// The passed maximum width is one column width times the body columns plus the
			// row-header columns; the height comes from settings only when their size is not
			// empty.
			SetSize(report, tablix, rowsCount, Length.Multiply(width, columnsCount + rowsToColumnMultiplier), settings == null || IsEmpty(settings.Size) ? Length.Empty : settings.Size.Height, width, out DesignSize size);

			TablixHierarchyPopulator.SetColumns(width, columnsCount, tablix, factory);

			var columnGroups = GroupingConverter.Convert(_model.ColumnGroupingsSettings.Groupings).ToList();
			var columnTablixBandRowsGroup = TablixHierarchyPopulator.SetColumnGroups(tablix, columnGroups, valuesCount, size.Height, factory);
			var rowGroups = GroupingConverter.Convert(_model.RowGroupingsSettings.Groupings).ToList();
			var rowTablixBandRowsGroup = TablixHierarchyPopulator.SetRowGroups(tablix, rowGroups, typeOrderGroup, width, factory);
			// Values are placed using the group trees returned by both hierarchy calls, so those
			// calls must come first.
			var ds = SetValues(rowTablixBandRowsGroup, columnTablixBandRowsGroup, tablix, typeOrderGroup, size.Height, factory);

			// Corners are added only when row groupings exist.
			if (_model.RowGroupingsSettings.Groupings.Any())
			{
				SetCorners(rowGroups, typeOrderGroup, tablix, columnGroups, factory);
			}

			SetDataProperties(tablix);

			ApplyStyleToTablix(tablix);

			// Value styles are applied after the tablix style.
			ds.ApplyStyle();

			return tablix;
		}

		private bool IsEmpty(DesignSize size)
		{
			// A size counts as empty only when both width and height are zero or undefined.
			return (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
		}
	}
}
