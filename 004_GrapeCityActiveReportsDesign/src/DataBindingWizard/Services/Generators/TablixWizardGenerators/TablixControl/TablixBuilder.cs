/*
 * Builds a tablix report item from the wizard model's groupings, values, page settings and theme.
 * Build creates the tablix or reuses the one in the settings and positions it. It then works out
 * the column width, row count and size, and creates the columns, column groups, row groups, value
 * cells and corner. Data properties and styles come last. The order of these steps matters: column
 * width feeds the size and the groups, and value cells need both group hierarchies. The theme is
 * applied before the style patch that value creation returns.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Converters.GroupConverters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.TablixControl
{
    internal class TablixBuilder : ReportItemBuilderBase
    {
        /// <summary>
        /// Both fields are set once in the constructor and only read afterwards; every sizing and
        /// grouping decision reads the model.
        /// </summary>
        private TablixWizardModel _model;
        private IReportWizardNameCreationService _nameCreationService;
        public TablixBuilder(TablixWizardModel model, IReportWizardNameCreationService nameCreationService)
        {
            _model = model;
            _nameCreationService = nameCreationService;
        }

        /// <summary>
        /// A model without a styles root node leaves the tablix with the factory's default styling.
        /// </summary>
        private void ApplyStyleToTablix(Tablix tablix)
        {
            IStyleNode reportTheme = _model.StylesRootNode;
            reportTheme?.ApplyStyle(tablix);
        }

        private void SetDataProperties(Tablix tablix)
        {
            tablix.DataSetName = _model.FieldsSettings.DataSetName;
            tablix.RepeatColumnHeaders = true;
            tablix.RepeatRowHeaders = true;
        }

        /// <summary>
        /// Column groupings with zero entries count as one for the height calculation. The width is
        /// the report workspace width capped at maxWidth: a 7in workspace with a 5in cap gives a
        /// 5in tablix. The out cell size pairs the caller's column width with the cell height
        /// returned by the height helper.
        /// </summary>
        private void SetSize(Report report, Tablix tablix, int rowsCount, Length maxWidth, Length tablixHeight, Length columnWidth, out DesignSize cellSize)
        {
            var groupsCount = _model.ColumnGroupingsSettings.Groupings.Count();
            if (groupsCount == 0)
            {
                groupsCount = 1;
            }

            var width = ReportHelpers.CalculateReportWorkspaceWidth(report);
            if (width > maxWidth)
            {
                width = maxWidth;
            }

            tablix.Width = UnitConverter.ConvertToGlobalUnits(width);

            var height = Services.TablixGenerator.Tools.TablixHelper.CalculateTablixHeight(report, tablix, groupsCount, rowsCount, _model.ReportType, _model.PageSettings, tablixHeight, out var cellHeight);
            tablix.Height = UnitConverter.ConvertToGlobalUnits(height);

            cellSize = new DesignSize(UnitConverter.ConvertToGlobalUnits(columnWidth), UnitConverter.ConvertToGlobalUnits(cellHeight));
        }

        private void SetLocation(Tablix tablix, DesignPoint? location)
        {
            if (location == null)
            {
                SetDefaultLocation(tablix);
                return;
            }

            tablix.Top = UnitConverter.ConvertToGlobalUnits(location.Value.Top);
            tablix.Left = UnitConverter.ConvertToGlobalUnits(location.Value.Left);
        }

        private void SetDefaultLocation(Tablix tablix)
        {
            tablix.Top = UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateTopOffset(_model.ReportType, _model.PageSettings));
            tablix.Left = UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateLeftOffset());
        }

        /// <summary>
        /// In hierarchical order only one row holds the detail data, so group count is ignored.
        /// Sequential order needs a row per group. With 3 groups and 1 total row, sequential gives
        /// 4 rows and hierarchical gives 2.
        /// </summary>
        private int GetRowsCount(int rowGroupsCount, int totalCounts, TypeOrderGroup typeOrderGroup)
        {
            return (typeOrderGroup == TypeOrderGroup.Hierarchical ? 1 : rowGroupsCount) + totalCounts;
        }

        /// <summary>
        /// Stepped row groups map to Sequential and all other cases map to Hierarchical.
        /// </summary>
        private TypeOrderGroup GetTypeOrderGroup()
        {
            return _model.RowGroupingsSettings.SteppedRowGroups ? TypeOrderGroup.Sequential : TypeOrderGroup.Hierarchical;
        }

        /// <summary>
        /// In sequential order with more than one row group, all groups share one header column.
        /// For example, 3 row groups and 4 data columns split the width over 5 columns when
        /// sequential and over 7 when hierarchical.
        /// </summary>
        private Length GetColumnWidth(TypeOrderGroup typeOrderGroup, int rowGroupsCount, int columnsCount, Tablix tablix, Report report, Length initialWidth, bool limitColumnMaxSize = false)
        {
            int countCols = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupsCount > 1 ? 1 : rowGroupsCount;
            return ColumnTools.CalculateColumnWidth(report, tablix.Left, columnsCount + countCols, initialWidth, limitColumnMaxSize);
        }

        /// <summary>
        /// Value settings are converted to a list before being passed on. The returned style patch
        /// is applied by Build only after the theme.
        /// </summary>
        private IStylePatch SetValues(GroupValue rowGroupsHierarchy, GroupValue columnGroupsHierarchy, Tablix tablix, TypeOrderGroup typeOrderGroup, Length rowHeight, TablixElementsFactory factory)
        {
            List<TablixValue> tablixValuesAggregation = TablixValueConverter.Convert(_model.ValuesSettings.TablixValuesSettings).ToList();
            return TablixValues.SetValues(tablix, rowGroupsHierarchy, columnGroupsHierarchy, tablixValuesAggregation, typeOrderGroup, rowHeight, factory);
        }

        /// <summary>
        /// In sequential order only the first grouping's IncludeTotalRow counts. In hierarchical
        /// order every grouping with IncludeTotalRow adds a row. With no row groups the count is
        /// raised to 1, so the tablix still gets a detail row.
        /// </summary>
        private int GetRowsCount(int rowGroupsCount, TypeOrderGroup typeOrderGroup)
        {
            int totalRows = 0;
            if (typeOrderGroup == TypeOrderGroup.Sequential)
            {
                var groupSettings = _model.RowGroupingsSettings.Groupings.FirstOrDefault();
                if (groupSettings != null && groupSettings.IncludeTotalRow)
                {
                    totalRows += 1;
                }
            }
            else
            {
                totalRows = _model.RowGroupingsSettings.Groupings.Where(x => x.IncludeTotalRow).Count();
            }

            rowGroupsCount = rowGroupsCount > 0 ? rowGroupsCount : 1;
            return GetRowsCount(rowGroupsCount, totalRows, typeOrderGroup);
        }

        /// <summary>
        /// In sequential order the corner spans only the first row group, matching the single
        /// shared header column used for widths.
        /// </summary>
        private void SetCorners(IEnumerable<GroupValue> rowGroups, TypeOrderGroup typeOrderGroup, Tablix tablix, IEnumerable<GroupValue> columnGroups, TablixElementsFactory factory)
        {
            if(rowGroups.Count() <= 0)
            {
                return;
            }

            IEnumerable<GroupValue> rowGroupsToCorners = typeOrderGroup == TypeOrderGroup.Sequential ? new List<GroupValue>() { rowGroups.First() } : rowGroups;
            TablixCorners.AddTablixCorner(tablix, rowGroupsToCorners.Count(), columnGroups.Count(), _model.FieldsSettings.DataSetName, factory);
        }

        public override ReportItem Build(Report report, ReportItemWizardSettings settings = null)
        {
            // Designer-hosted reports with an existing tablix use the tablix designer so new text
            // boxes match its defaults; otherwise the designer-less factory is used.
            var designHost = (report as Component)?.Container as IDesignerHost;
            var tablix = settings?.Item as Tablix;
            var tablixElementsFactory = designHost == null || tablix == null ?
                TablixElementsFactory.GetDefault(_nameCreationService) :
                new TablixElementsFactory(designHost.GetDesigner(tablix) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.TablixDesigner, _nameCreationService);

            // Only a tablix not supplied through the settings is created here; a supplied one is
            // filled in place.
            if (tablix == null)
            {
                tablix = tablixElementsFactory.CreateTablix();
            }

            SetLocation(tablix, settings?.Location);

            // Without settings the initial width is Empty, leaving the column width to the column
            // tools.
            Length initialWidth = settings != null ? settings.Size.Width : Length.Empty;

            var typeOrderGroup = GetTypeOrderGroup();
            var rowGroupsCount = _model.RowGroupingsSettings.Groupings.Count();
            // This mirrors GetColumnWidth: it is the number of header columns the row groups take,
            // not the number of groups.
            int countRowGroupsCount = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupsCount > 1 ? 1 : rowGroupsCount;
            var columnsCount = _model.ValuesSettings.TablixValuesSettings.Count();
            // Each value gets one data column, plus one more per column grouping that includes a
            // total. For example, 2 values and one column grouping with a total give 2 * (1 + 1) =
            // 4 data columns.
            var columnGroupsCount = (columnsCount * (_model.ColumnGroupingsSettings.Groupings.Count(x => x.IncludeTotalRow) + 1));
            // The column size limit is requested only when settings exist but give an empty size.
            var columnWidth = GetColumnWidth(typeOrderGroup, rowGroupsCount, columnGroupsCount, tablix, report, initialWidth, settings != null && IsEmpty(settings.Size));

            var rowsCount = GetRowsCount(rowGroupsCount, typeOrderGroup);

            // The maximum width is the column width times all data and header columns, and SetSize
            // also caps it at the workspace width. The requested height is Empty unless the
            // settings carry a non-empty size.
            SetSize(report, tablix, rowsCount, Length.Multiply(columnWidth, columnGroupsCount + countRowGroupsCount), settings == null || IsEmpty(settings.Size) ? Length.Empty : settings.Size.Height, columnWidth, out var defRowHeight);

            // Columns are created before any group so the later group and value steps run on a
            // tablix that already has them.
            TablixGroups.SetColumns(columnWidth, columnGroupsCount, tablix, tablixElementsFactory);

            var columnGroups = TablixGroupConverter.Convert(_model.ColumnGroupingsSettings.Groupings).ToList();
            var columnGroupsHierarchy = TablixGroups.SetColumnGroups(tablix, columnGroups, columnsCount, defRowHeight.Height, tablixElementsFactory);

            var rowGroups = TablixGroupConverter.Convert(_model.RowGroupingsSettings.Groupings).ToList();
            var rowGroupsHierarchy = TablixGroups.SetRowGroups(tablix, rowGroups, typeOrderGroup, columnWidth, tablixElementsFactory);

            // The value cells are placed using both hierarchies built above. The returned patch is
            // held back so the theme can be applied first.
            IStylePatch stylePatch = SetValues(rowGroupsHierarchy, columnGroupsHierarchy, tablix, typeOrderGroup, defRowHeight.Height, tablixElementsFactory);
            // A corner is added only when row groupings exist. SetCorners also returns early on an
            // empty list.
            if (_model.RowGroupingsSettings.Groupings.Any())
            {
                SetCorners(rowGroups, typeOrderGroup, tablix, columnGroups, tablixElementsFactory);
            }
            SetDataProperties(tablix);

            ApplyStyleToTablix(tablix);
            // The value style patch runs after the theme, so its settings are applied last.
            stylePatch.ApplyStyle();

            return tablix;
        }

        /// <summary>
        /// A size counts as empty only when both width and height are zero or undefined. A size
        /// with only a width set is not empty.
        /// </summary>
        private bool IsEmpty(DesignSize size)
        {
            return (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
        }
    }
}
